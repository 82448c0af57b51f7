/*
 * Helper for template-editing screens. It checks whether a template is referenced anywhere in the
 * model and returns fixed English message texts. The constructor gets the DictionaryReader
 * instance and sets its Module. Each message method sets the reader's NodeIterator to "Message"
 * before returning its text, but the text itself is not read from the dictionary.
 */
using System;
using System.Windows;
using ModelLibrary;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Template;
using LanguageManager;

namespace IDEcontrolsLibrary
{
    public class ElementDefineUImanager
    {
        private DictionaryReader dict;
        public ElementDefineUImanager()
        {
            this.dict = DictionaryReader.GetInstance();
            this.dict.Module = "ElementDefineUI";
        }
        /// <summary>
        /// Uses the non-short-circuit | so every operation's check runs even after one has already
        /// found a use. The result is true if any check returns true. Quad and Restraint are
        /// checked without the model collections. Since c starts false, the c |= step yields the
        /// same value as the plain OR.
        /// </summary>
        public Boolean CatchIfTemplateIsUsed(TemplateBase t, Model m)
        {
            Boolean c = false;
            return (c |=
                FrameSectionOperations.CatchIfTemplateIsUsed(t, m.Collections, false)
                | GeometryPanelOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | ArchOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | BarrelVaultOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | DomicalVaultOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | CrossVaultOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | SpecchioVaultOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | CloisterVaultOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | DomeOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | DrumOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | GeometryFrameOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | Quad.CatchIfTemplateIsUsedAll(t)
                | VertexOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | SolidOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | Restraint.CatchIfTemplateIsUsed(t)
                | FrameOperations.CatchIfTemplateIsUsed(t, m.Collections)
                | BridgeOperations.CatchIfTemplateIsUsed(t, m.Collections)
                );
        }
        public String MessageUnableCopy()
        {
            dict.NodeIterator = "Message";
            return "Select an item to copy";
        }
        public String MessageUnableDeleteTemplate2(String name)
        {
            dict.NodeIterator = "Message";
            // For example, the name Beam1 produces "Unable to delete Beam1 because is already used
            // by an other template/element".
            return "Unable to delete " + name + " because is already used by an other template/element";
        }
        public String MessageUnableDeleteTemplate1(String name)
        {
            dict.NodeIterator = "Message";
            return "Unable to delete " + name + " because there must be at least one template";
        }
        public String MessageColorJustUsed()
        {
            dict.NodeIterator = "Message";
            return "Color is used: select an other color.";
        }
        public String MessageNameJustUsed(String name)
        {
            dict.NodeIterator = "Message";
            // The name is wrapped in escaped double quotes. For example, Beam1 gives: Name "Beam1"
            // is just used by an other item. Please change it.
            return "Name \"" + name + "\" is just used by an other item. Please change it.";
        }
    }
}
