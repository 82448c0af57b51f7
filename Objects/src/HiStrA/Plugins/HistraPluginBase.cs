/*
 * Discovers plugins at startup and exposes them to the application. The static constructor of
 * Manager loads every "*Plugin.dll" beside the executable, creates each PluginBase subclass it
 * finds, and lets plugins replace the types used by the Interface and Quad factories. It then
 * applies per-plugin settings read from an XML file in the user's application data folder, keyed
 * by each plugin's guid; Save writes them back. SetPluginMenu turns each plugin's MenuItemBase
 * list into WPF submenus, and Serializer stores plugin state inside another serialized document.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Win32;
using Microsoft.Xna.Framework;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace HiStrA.Plugins
{
    public static class Manager
    {
        static Manager()
        {
            // Defaults are set before scanning so the factories still work when no plugin supplies
            // its own types.
            plugins = new List<PluginBase>();
            interfaceType = typeof(Objects.Interface);
            quadType = typeof(Objects.Quad);
            var root = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            // GetFiles without a search option looks only in the top-level application folder.
            foreach (var dllname in Directory.GetFiles(root, "*Plugin.dll"))
            {
                // A file that fails to load, or whose types cannot be listed, is skipped silently
                // along with all its plugins.
                try
                {
                    var asm = System.Reflection.Assembly.LoadFile(dllname);
                    var types = asm.GetTypes().Where(t => t.IsSubclassOf(typeof(PluginBase)));
                    foreach (var type in types)
                    {
                        try
                        {
                            // If creation fails or yields something that is not a PluginBase, "as"
                            // gives null and the next line throws, so the inner catch drops just
                            // that type.
                            var plugin = (ReflectUti.Create(type)) as PluginBase;
                            // A later plugin overrides an earlier one: if two plugins both set
                            // quadType, the one found last, by file then type order, wins.
                            interfaceType = plugin.interfaceType != null ? plugin.interfaceType : interfaceType;
                            quadType = plugin.quadType != null ? plugin.quadType : quadType;
                            plugins.Add(plugin);
                        }
                        catch {}
                    }
                }
                catch {}
            }
            // Runs after discovery so stored settings can be applied to the plugin instances just
            // created.
            Load();
        }

        internal static List<PluginBase> plugins;
        private static Dictionary<string, string> configs;
        public static Type interfaceType;
        public static Type quadType;

        private static string configFilename
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Studio Esempio\Histra\Plugins.xml";
            }
        }

        private static void Load()
        {
            if (!File.Exists(configFilename))
            {
                configs = new Dictionary<string, string>();
                return;
            }
            try
            {
                // The file maps a plugin guid to that plugin's XML text; if reading throws,
                // configs stays null and Save creates a new dictionary.
                configs = SerializeXmlReader.ReadFromFile<Dictionary<string, string>>(configFilename, "Plugins");
                foreach (var plugin in plugins)
                {
                    // Plugins with no stored entry keep their defaults.
                    if (configs.ContainsKey(plugin.guid))
                        SerializeXmlReader.ReadFromString(configs[plugin.guid], "Plugin", plugin);
                }
            }
            catch {}
        }

        public static void Save()
        {
            try
            {
                if (configs == null)
                    configs = new Dictionary<string, string>();
                // Only entries of loaded plugins are overwritten, so entries for plugins absent
                // this run are written back unchanged.
                foreach (var plugin in plugins)
                    configs[plugin.guid] = SerializeXmlWriter.WriteToString("Plugin", plugin, false, false);
                // Creates the settings folder on first save so WriteToFile has a target.
                Directory.CreateDirectory(Path.GetDirectoryName(configFilename));
                SerializeXmlWriter.WriteToFile(configFilename, "Plugins", configs, false, false);
            }
            catch {}
        }

        public static void SetPluginMenu(MenuItem pluginSubItem)
        {
            foreach (var plugin in plugins)
            {
                // The default GenMenu yields an empty sequence, not null, so such a plugin still
                // gets an empty submenu with its title; only a null result skips it.
                List<MenuItemBase> body = plugin.GenMenu()?.ToList();
                if (body != null)
                {
                    var subMenu = new MenuItem { Header = plugin.title };
                    foreach (var elem in body)
                    {
                        // Generate builds a new MenuItem and rebinds the item's menu field to it,
                        // so calling this again makes the item track the newest menu.
                        subMenu.Items.Add(elem.Generate());
                    }

                    pluginSubItem.Items.Add(subMenu);
                }
            }
        }

        public static Objects.Interface Interface()
        {
            // Returns null when the created object is not an Objects.Interface.
            return ReflectUti.Create(interfaceType) as Objects.Interface;
        }

        public static Objects.Quad Quad()
        {
            return ReflectUti.Create(quadType) as Objects.Quad;
        }

        public static Objects.Quad Quad(Objects.Element parent, int materialKey, int chiave1, int chiave2, int chiave3, int chiave4, Vector3 normale1, Vector3 normale2, Vector3 normale3, Vector3 normale4, float thickness1, float thickness2, float thickness3, float thickness4)
        {
            // Each overload creates through the chosen quadType and then fills it with Set, so a
            // plugin's Quad subclass receives the same data.
            var quad = Quad();
            quad.Set(parent, materialKey, chiave1, chiave2, chiave3, chiave4, normale1, normale2, normale3, normale4, thickness1, thickness2, thickness3, thickness4);
            return quad;
        }

        public static Objects.Quad Quad(int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int chiave1, int chiave2, int chiave3, int chiave4, Vector3 normale1, Vector3 normale2, Vector3 normale3, Vector3 normale4, float thickness1, float thickness2, float thickness3, float thickness4)
        {
            var quad = Quad();
            quad.Set(parentKey, parentTypeElem, keyGroup, materialKey, chiave1, chiave2, chiave3, chiave4, normale1, normale2, normale3, normale4, thickness1, thickness2, thickness3, thickness4);
            return quad;
        }

        public static Objects.Quad Quad(int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int[] nodeKeys, Vector3[] normals, float[] thickness)
        {
            var quad = Quad();
            quad.Set(parentKey, parentTypeElem, keyGroup, materialKey, nodeKeys, normals, thickness);
            return quad;
        }

        internal class Serializer : ISerializable
        {
            public void Write(ISerializerWriter writer)
            {
                // Each plugin is written under its guid converted with ToFilename, the same name
                // Read matches on.
                foreach (var plugin in plugins)
                    writer.Write(plugin.guid.ToFilename(), plugin, false);
            }

            public void Read(ISerializerReader reader)
            {
                foreach (var child in reader.Children)
                {
                    var guid = child.Name;
                    // Children with no matching loaded plugin are ignored.
                    var plugin = plugins.Find(p => p.guid.ToFilename() == guid);
                    if (plugin != null)
                        child.Read(plugin);
                }
            }

            public Serializer() {}
        }
    }

    public abstract class MenuItemBase
    {
        public string title { get; set; }
        protected MenuItem menu;
        /// <summary>
        /// With an internal constructor, classes outside this assembly cannot derive from
        /// MenuItemBase directly and use MenuItemClick or MenuItemCheck.
        /// </summary>
        internal MenuItemBase() {}
        internal abstract MenuItem Generate();
    }

    public class MenuItemClick : MenuItemBase
    {
        public Action onClick;

        internal override MenuItem Generate()
        {
            menu = new MenuItem { Header = title, IsCheckable = false };
            // onClick is read when the click happens, so assigning it after Generate still takes
            // effect.
            menu.Click += (s, e) => { onClick?.Invoke(); };
            return menu;
        }
    }

    public class MenuItemCheck : MenuItemBase
    {
        private bool _isChecked;

        public Action<bool> onChange;

        public bool isChecked
        {
            get { return _isChecked; }
            // Before Generate only the field changes and becomes the initial IsChecked; afterwards
            // the menu is updated too.
            set
            {
                _isChecked = value;
                if (menu != null)
                    menu.IsChecked = value;
            }
        }

        internal override MenuItem Generate()
        {
            menu = new MenuItem { Header = title, IsCheckable = true, IsChecked = _isChecked };
            menu.Click += (s, e) =>
            {
                // Writes the field, not the property, so the menu's own state is read back without
                // being pushed to it again.
                _isChecked = menu.IsChecked;
                onChange?.Invoke(_isChecked);
            };
            return menu;
        }
    }

    /// <summary>
    /// guid keys both the settings dictionary and the serialized child name; title is the submenu
    /// header.
    /// </summary>
    public abstract class PluginBase
    {
        /// <summary>
        /// unique identifier
        /// </summary>
        public abstract string guid { get; }

        /// <summary>
        /// name of plugin, displayed in menu
        /// </summary>
        public abstract string title { get; }

        /// <summary>
        /// generate menu items
        /// </summary>
        public virtual IEnumerable<MenuItemBase> GenMenu()
        {
            yield break;
        }

        /// <summary>
        /// Left null, the Manager keeps its current type; a non-null value replaces it at startup.
        /// </summary>
        public virtual Type interfaceType { get; set; }

        public virtual Type quadType { get; set; }
    }
}
