/*
 * Area load element that extends LoadElement with an array of points. It overrides five inherited
 * keys only to attach serialization and dbo.AreaLoadElement storage attributes to them; each
 * override reads and writes straight through to the base. The two info methods hand back the
 * template name they receive, and the two type methods return fixed text.
 */
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects.Loads
{
    [TeltaZo.Serialize("HiStrA.Objects.AreaLoadElement")]
    public class AreaLoadElement : LoadElement
    {
        /// <summary>
        /// Key is the only property here marked IndexDb(true). Its getter and setter add no logic
        /// beyond base.Key.
        /// </summary>
        [Serialize("Key")]
        [IndexDb(true)]
        [SavedToDb("dbo.AreaLoadElement")]
        public override int Key { 
            get {
                    return base.Key;
                 } 
            set { base.Key = value; } 
        }

        [Serialize("ParentKey")]
        [SavedToDb("dbo.AreaLoadElement")]
        public override int ParentKey { 
            get { 
                return base.ParentKey; 
                } 
            set { base.ParentKey = value; } 
        }

        [Serialize("ElementKey")]
        [SavedToDb("dbo.AreaLoadElement")]
        public override int ElementKey { 
            get { 
                    return base.ElementKey; 
                 } 
            set { base.ElementKey = value; } 
        }

        [Serialize("ElementType")]
        [SavedToDb("dbo.AreaLoadElement")]
        public override ElementTypeEnum ElementType { 
            get { 
                    return base.ElementType; 
                 } 
            set { base.ElementType = value; } 
        }

        [Serialize("IdLoadTemplate")]
        [SavedToDb("dbo.AreaLoadElement")]
        public override int IdLoadTemplate { 
            get { 
                    return base.IdLoadTemplate; 
                } 
            set { base.IdLoadTemplate = value; } 
        }

        /// <summary>
        /// Both info methods return the argument unchanged, so a null name comes back as null.
        /// </summary>
        public override string GetInfoCarico(string nameTemplate)
        {
            return nameTemplate;
        }

        public override string GetInfoCaricoDescrizione(string nameTemplate)
        {
            return nameTemplate;
        }

        public override string GetTipoCarico()
        {
            return "AreaLoad";
        }
        public override string GetTipoCaricoDescrizione()
        {
            return "Area load applied";
        }
        

        /// <summary>
        /// Unlike the keys above, Points has no serialization or storage attribute.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3[] Points { get; set; }

        /// <summary>
        /// Returns the same array reference that Points holds, not a copy, so a caller that changes
        /// the array changes this element. It returns null if Points was never set.
        /// </summary>
        public override Microsoft.Xna.Framework.Vector3[] GetPoints()
        {
            return this.Points;
        }
    }
}
