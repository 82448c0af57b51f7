/*
 * Defines the stored model of a bridge pier as a BridgeElement subclass. Most members re-declare
 * inherited geometry, material, soil, spring and restraint values only to tag them with SavedToDb
 * and TeltaZo.Serialize attributes, and forward every get and set to the base. Pier keeps its own
 * storage for Key, beta1, beta2, Tr1, Tr2, the Ischk and IsCheckBox flags and
 * PierRimpimentoCriterion. There are three ways to set up a pier: the parameterless constructor,
 * which only creates a ReferenceSystem; Inizializza, which calls Init and then writes a full set
 * of default values; and the copy constructor, which copies a source pier member by member or
 * falls back to Inizializza when the source is null.
 */
using System;
using UtilityLibrary.Tipi;
using MatrixManager;
using TeltaZo;
using ZipLibrary;
using System.Windows.Media.Media3D;
using System.Resources;
using Objects;
using Microsoft.Xna.Framework;
using ModelLibrary.Wizard.Bridge;

namespace ModelLibrary.Wizard.Bridge
{
    /// <summary>
    /// Pier is marked Serializable, and each stored member carries a SavedToDb table name: dbo.Pile
    /// for the pier values and dbo.Abutment for the flag group further down. Since most overrides
    /// add nothing to the get and set, changing or removing an attribute changes how a member is
    /// tagged even when its behaviour stays the same.
    /// </summary>
    [Serializable]

    public class Pier : BridgeElement
    {

    #region classe default geometria
        /// <summary>
        /// Key is the only member tagged IndexDb(true), and it uses TeltaZo.Name rather than
        /// TeltaZo.Serialize. Neither Inizializza nor the copy constructor assigns it, so a copied
        /// pier starts with the int default of 0 rather than the source's key.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [IndexDb(true)]
        [TeltaZo.Name("Key")]
        public int Key { get; set; }

        /// <summary>
        /// Like the other overrides that follow, this property forwards get and set straight to the
        /// BridgeElement member, so the value is held by the base; the override's only addition is
        /// the pair of attributes. Inizializza sets it to 17 and the copy constructor copies it.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("MaterialKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialKey
        {
            get
            {
                return base.MaterialKey; ;
            }

            set
            {
                base.MaterialKey = value;
            }
        }

        /// <summary>
        /// Inizializza gives the foundation material key 1, a different value from MaterialKey, so
        /// the two keys are stored and copied independently.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("MaterialFoundationKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialFoundationKey
        {
            get
            {
                return base.MaterialFoundationKey; ;
            }

            set
            {
                base.MaterialFoundationKey = value;
            }
        }

        /// <summary>
        /// MaterialGeo1Key and MaterialGeo2Key both start at 60 in Inizializza and are copied
        /// together with the other material keys.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("MaterialGeo1Key", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialGeo1Key
        {
            get
            {
                return base.MaterialGeo1Key; ;
            }

            set
            {
                base.MaterialGeo1Key = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("MaterialGeo2Key", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialGeo2Key
        {
            get
            {
                return base.MaterialGeo2Key; ;
            }

            set
            {
                base.MaterialGeo2Key = value;
            }
        }


        /// <summary>
        /// H and the three b and three w values make up the pier body geometry. Inizializza sets H
        /// = 500, b1/b2/b3 = 0/250/0 and w1/w2/w3 = 0/width/0, where width comes from the first
        /// bridge definition. With a bridge width of 1200, a fresh pier has w2 = 1200 and every
        /// outer b and w at 0.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("H", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float H
        {
            get
            {
                return base.H; ;
            }

            set
            {
                base.H = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("b1", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float b1
        {
            get
            {
                return base.b1; ;
            }

            set
            {
                base.b1 = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("b2", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float b2
        {
            get
            {
                return base.b2; ;
            }

            set
            {
                base.b2 = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("b3", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float b3
        {
            get
            {
                return base.b3; ;
            }

            set
            {
                base.b3 = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("w1", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float w1
        {
            get
            {
                return base.w1; ;
            }

            set
            {
                base.w1 = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("w2", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float w2
        {
            get
            {
                return base.w2; ;
            }

            set
            {
                base.w2 = value;
            }
        }


        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("w3", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float w3
        {
            get
            {
                return base.w3; ;
            }

            set
            {
                base.w3 = value;
            }
        }

        /// <summary>
        /// Inizializza sets the alignment to TopWest, and the copy constructor copies it. The
        /// serialized name keeps the same spelling as the property.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("VerticalAllignment", null, true, int.MaxValue, false, 0, false, false, false)]
        public override VerticalAlignmentEnum VerticalAllignment
        {
            get
            {
                return base.VerticalAllignment; ;
            }

            set
            {
                base.VerticalAllignment = value;
            }
        }

        /// <summary>
        /// The left reinforcement group is isReinfLeft, TreinfTopLeft, TreinfBotLeft and
        /// MaterialReinforcementLeftKey, and a right group mirrors it below. Here the serialized
        /// name is ReinforcementLeft, not the property name. Inizializza assigns none of these, so
        /// on a default pier they hold whatever Init or the base leaves; only the copy constructor
        /// fills them from another pier.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("ReinforcementLeft", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool isReinfLeft
        {
            get
            {
                return base.isReinfLeft; ;
            }

            set
            {
                base.isReinfLeft = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("TreinfTopLeft", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float TreinfTopLeft
        {
            get
            {
                return base.TreinfTopLeft; ;
            }

            set
            {
                base.TreinfTopLeft = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("TreinfBotLeft", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float TreinfBotLeft
        {
            get
            {
                return base.TreinfBotLeft; ;
            }

            set
            {
                base.TreinfBotLeft = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("MaterialReinforcementLeftKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialReinforcementLeftKey
        {
            get
            {
                return base.MaterialReinforcementLeftKey; ;
            }

            set
            {
                base.MaterialReinforcementLeftKey = value;
            }
        }


        /// <summary>
        /// As on the left side, the serialized name ReinforcementRight differs from the property
        /// name isReinfRight, and the group is set only by copying.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("ReinforcementRight", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool isReinfRight
        {
            get
            {
                return base.isReinfRight; ;
            }

            set
            {
                base.isReinfRight = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("TreinfTopRight", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float TreinfTopRight
        {
            get
            {
                return base.TreinfTopRight; ;
            }

            set
            {
                base.TreinfTopRight = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("TreinfBotRight", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float TreinfBotRight
        {
            get
            {
                return base.TreinfBotRight; ;
            }

            set
            {
                base.TreinfBotRight = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("MaterialReinforcementRightKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public override int MaterialReinforcementRightKey
        {
            get
            {
                return base.MaterialReinforcementRightKey; ;
            }

            set
            {
                base.MaterialReinforcementRightKey = value;
            }
        }

        /// <summary>
        /// SpintaPassivaSX and SpintaPassivaDX are plain flags forwarded to the base. Inizializza
        /// sets both to false and the copy constructor copies both.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("SpintaPassivaSX", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool SpintaPassivaSX
        {
            get
            {
                return base.SpintaPassivaSX; ;
            }

            set
            {
                base.SpintaPassivaSX = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("SpintaPassivaDX", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool SpintaPassivaDX
        {
            get
            {
                return base.SpintaPassivaDX; ;
            }

            set
            {
                base.SpintaPassivaDX = value;
            }
        }

        /// <summary>
        /// Hsp1 and Hsp2 both start at 0 in Inizializza and are copied next to the two
        /// SpintaPassiva flags.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("Hsp1", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Hsp1
        {
            get
            {
                return base.Hsp1; ;
            }

            set
            {
                base.Hsp1 = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("Hsp2", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Hsp2
        {
            get
            {
                return base.Hsp2; ;
            }

            set
            {
                base.Hsp2 = value;
            }
        }

        /// <summary>
        /// Tr1 and Tr2 are Pier's own auto-properties, not overrides, so their values are held in
        /// this class. The only assignment to them in this class is in the copy constructor;
        /// Inizializza leaves them alone.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("Tr1", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Tr1 { get; set; }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("Tr2", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Tr2 { get; set; }

        /// <summary>
        /// These flags are marked for dbo.Abutment rather than dbo.Pile. The copy constructor takes
        /// them from the source pier. Inizializza does not assign them, so they keep their prior or
        /// default values.
        /// </summary>
        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("Ischkw1", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkw1 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("Ischkw2", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkw2 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("Ischkw3", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkw3 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("Ischkb1", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkb1 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("Ischkb2", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkb2 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("Ischkb3", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkb3 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IschkHf", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkHf { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("Ischkb1f", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkb1f { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("Ischkb3f", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkb3f { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("Ischkw1f", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkw1f { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("Ischkw3f", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Ischkw3f { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IsCheckBoxBeta1", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IsCheckBoxBeta1 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IsCheckBoxBeta2", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IsCheckBoxBeta2 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IschkAlignment", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkAlignment { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IschkAbutmentMat", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkAbutmentMat { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IschkFoundationMat", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkFoundationMat { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IschkHsp1", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkHsp1 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IschkGeoMatHsp1", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkGeoMatHsp1 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IschkHsp2", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkHsp2 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IschkGeoMatHsp2", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkGeoMatHsp2 { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IschkTypRest", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IschkTypRest { get; set; }

        [SavedToDb("dbo.Abutment")]
        [TeltaZo.Serialize("IsCheckBoxex", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IsCheckBoxex { get; set; }

        /// <summary>
        /// geompier
        /// </summary>
        /// 
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("Hf", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Hf //Altezza fondazione
        {
            // The five foundation members Hf, B1f, B3f, W1f and W3f all forward to the base.
            // Inizializza sets every one of them to 0, and the copy constructor copies each of
            // them.
            get
            {
                return base.Hf; ;
            }

            set
            {
                base.Hf = value;
            }
        }


        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("B1f", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float B1f //Profondità fondazione
        {
            get
            {
                return base.B1f; ;
            }

            set
            {
                base.B1f = value;
            }
        }


        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("B3f", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float B3f //Profondità fondazione
        {
            get
            {
                return base.B3f; ;
            }

            set
            {
                base.B3f = value;
            }
        }


        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("W1f", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float W1f //Larghezza fondazione
        {
            get
            {
                return base.W1f; ;
            }

            set
            {
                base.W1f = value;
            }
        }


        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("W3f", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float W3f //Larghezza fondazione
        {
            get
            {
                return base.W3f; ;
            }

            set
            {
                base.W3f = value;
            }
        }


        /// <summary>
        /// Unlike the other overrides, beta1 and beta2 are auto-properties. They keep their own
        /// storage in Pier instead of forwarding to BridgeElement, so a value set through a Pier is
        /// not written to the base member. Inizializza does not assign them; the copy constructor
        /// copies both.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("beta1", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float beta1 //Angolo piano di posa fondazione(Spigolo sinistro)
        {
            get;
            set;
        }


        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("beta2", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float beta2
        {
            get;
            set;
        }


        /// <summary>
        /// Kx, Ky, Krx, Kry and Krz carry no SavedToDb or Serialize attribute, so of the six spring
        /// values only Kz is tagged for dbo.Pile. All six still forward to the base and are copied
        /// by the copy constructor.
        /// </summary>
        public override float Kx
        {
            get
            {
                return base.Kx; ;
            }

            set
            {
                base.Kx = value;
            }
        }

        public override float Ky
        {
            get
            {
                return base.Ky; ;
            }

            set
            {
                base.Ky = value;
            }
        }

        /// <summary>
        /// Kz is the only spring value that Inizializza sets to a non-zero number, 0.1f. The other
        /// five start at 0.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("Kz", null, true, int.MaxValue, false, 0, false, false, false)]
        public override float Kz
        {
            get
            {
                return base.Kz; ;
            }

            set
            {
                base.Kz = value;
            }
        }

        /// <summary>
        /// Krx, like Kry and Krz below, is a plain forward to the base with no attributes.
        /// Inizializza sets all three to 0.
        /// </summary>
        public override float Krx
        {
            get
            {
                return base.Krx; ;
            }

            set
            {
                base.Krx = value;
            }
        }

        public override float Kry
        {
            get
            {
                return base.Kry; ;
            }

            set
            {
                base.Kry = value;
            }
        }

        public override float Krz
        {
            get
            {
                return base.Krz; ;
            }

            set
            {
                base.Krz = value;
            }
        }



        /// <summary>
        /// The four ReferenceSystem properties read and write single vectors of this pier's
        /// ReferenceSystem object, so they need it to be non-null. Every constructor path assigns
        /// it before returning. Vector3 is a value type, so the getter returns a copy: changing
        /// that copy leaves the frame as it was, and only assigning the property changes it.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Name("ReferenceSystemE1")]
        public Microsoft.Xna.Framework.Vector3 ReferenceSystemE1
        {
            get { return ReferenceSystem.e1; }
            set { ReferenceSystem.e1 = value; }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Name("ReferenceSystemE2")]
        public Microsoft.Xna.Framework.Vector3 ReferenceSystemE2
        {
            get { return ReferenceSystem.e2; }
            set { ReferenceSystem.e2 = value; }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Name("ReferenceSystemE3")]
        public Microsoft.Xna.Framework.Vector3 ReferenceSystemE3
        {
            get { return ReferenceSystem.e3; }
            set { ReferenceSystem.e3 = value; }
        }

        /// <summary>
        /// Origin follows the same pattern as e1, e2 and e3 and is tagged under its own name for
        /// dbo.Pile.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Name("ReferenceSystemOrigin")]
        public Microsoft.Xna.Framework.Vector3 ReferenceSystemOrigin
        {
            get { return ReferenceSystem.Origin; }
            set { ReferenceSystem.Origin = value; }
        }

        /// <summary>
        /// The three IsFixDir and three IsFixRotDir flags all forward to the base. Inizializza sets
        /// all six to true, and the copy constructor copies each one.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("IsFixDirX", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixDirX
        {
            get
            {
                return base.IsFixDirX; ;
            }

            set
            {
                base.IsFixDirX = value;
            }
        }


        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("IsFixDirY", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixDirY
        {
            get
            {
                return base.IsFixDirY; ;
            }

            set
            {
                base.IsFixDirY = value;
            }
        }


        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("IsFixDirZ", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixDirZ
        {
            get
            {
                return base.IsFixDirZ; ;
            }

            set
            {
                base.IsFixDirZ = value;
            }
        }


        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("IsFixRotDirX", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixRotDirX
        {
            get
            {
                return base.IsFixRotDirX; ;
            }

            set
            {
                base.IsFixRotDirX = value;
            }
        }


        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("IsFixRotDirY", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixRotDirY
        {
            get
            {
                return base.IsFixRotDirY; ;
            }

            set
            {
                base.IsFixRotDirY = value;
            }
        }

        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("IsFixRotDirZ", null, true, int.MaxValue, false, 0, false, false, false)]
        public override bool IsFixRotDirZ
        {
            get
            {
                return base.IsFixRotDirZ; ;
            }

            set
            {
                base.IsFixRotDirZ = value;
            }
        }

        /// <summary>
        /// New piers start with Kottisch unless a saved value is loaded. Inizializza does not
        /// change this value. The copy constructor takes it from the source pier.
        /// </summary>
        [SavedToDb("dbo.Pile")]
        [TeltaZo.Serialize("PierRimpimentoCriterion", null, true, int.MaxValue, false, 0, false, false, false)]
        public PierRimpimentoEnum PierRimpimentoCriterion { get; set; } = PierRimpimentoEnum.Kottisch;

        /// <summary>
        /// Apart from the initializer that sets PierRimpimentoCriterion to Kottisch, this
        /// constructor only creates a new ReferenceSystem, so that the ReferenceSystemE1..Origin
        /// properties can be used at once. Every other member keeps its type default or whatever
        /// the base constructor set, until Inizializza or a caller assigns it.
        /// </summary>
        public Pier()
        {
            ReferenceSystem = new Objects.ReferenceSystem();
        }

        /// <summary>
        /// Inizializza la pila a valori di default.
        /// </summary>
        public void Inizializza()
        {
            // Init runs first, so any member that Init assigns and that is also set below ends up
            // with the value set below. Members not listed here, such as both reinforcement
            // groups, Tr1, Tr2, beta1, beta2, Key and the flag group, keep what Init or earlier
            // code left.
            Init();

            // Inizializza geometria pila a valori di default
            H = 500;
            w1 = 0;
            // w2 is read from the Width of the first entry in the model's WizardData.DataList.
            // This needs Model.GetIstance().WizardData to be a WizardBridge whose DataList[0] is a
            // BridgeDefinition; otherwise an as-cast yields null and reading DataList or Width
            // throws a NullReferenceException. For a bridge of width 1200, w2 becomes 1200.
            w2 = ((Model.GetIstance().WizardData as WizardBridge).DataList[0] as BridgeDefinition).Width;
            w3 = 0;
            b1 = 0;
            b2 = 250;
            b3 = 0;
            Hf = 0;
            B1f = 0;
            B3f = 0;
            W1f = 0;
            W3f = 0;

            // Only Kz gets a non-zero value, 0.1f. The translational Kx and Ky and the rotational
            // Krx, Kry and Krz are all zeroed.
            Kx = 0;
            Ky = 0;
            Kz = 0.1f;
            Krx = 0;
            Kry = 0;
            Krz = 0;

            IsFixDirX = true;
            IsFixDirY = true;
            IsFixDirZ = true;
            IsFixRotDirX = true;
            IsFixRotDirY = true;
            IsFixRotDirZ = true;

            // Inizializza replaces the frame with a new ReferenceSystem, so any axis or origin set
            // through ReferenceSystemE1..Origin before this call is discarded.
            ReferenceSystem = new Objects.ReferenceSystem();

            // TopWest is the only alignment default set here. The copy constructor takes the
            // source's alignment instead.
            VerticalAllignment = VerticalAlignmentEnum.TopWest;

            // The two heights and the two SpintaPassiva flags are reset together, so a default
            // pier has both heights at 0 and both flags false.
            Hsp1 = 0;
            Hsp2 = 0;
            SpintaPassivaSX = false;
            SpintaPassivaDX = false;

            //Inizializza materiali ed armatura
            MaterialKey = 17;

            // The material keys are plain numbers stored as given: 17 for MaterialKey, 1 for the
            // foundation and 60 for both geo keys. No lookup happens here, and the reinforcement
            // material keys are not set.
            MaterialFoundationKey = 1;

            MaterialGeo1Key = 60;
            MaterialGeo2Key = 60;
        }

        /// <summary>
        /// Inizializza da un'altra pila
        /// </summary>
        /// <param name="other"></param>
        public Pier(Pier other)
        {
            // A null source is not treated as an error: the constructor falls back to Inizializza,
            // which needs the model's wizard data described there. A non-null source is copied
            // without calling Init or Inizializza, so anything not listed below, such as Key,
            // keeps its default.
            if (other != null)
            {
                {
                    // Each assignment goes through the Pier property. Overridden members therefore
                    // reach the new pier's base storage, while beta1, beta2, Tr1, Tr2, the flags
                    // and PierRimpimentoCriterion go to Pier's own storage.
                    this.H = other.H;

                    this.b1 = other.b1;
                    this.b2 = other.b2;
                    this.b3 = other.b3;

                    this.w1 = other.w1;
                    this.w2 = other.w2;
                    this.w3 = other.w3;

                    this.Hf = other.Hf;
                    this.B1f = other.B1f;
                    this.B3f = other.B3f;

                    this.W1f = other.W1f;
                    this.W3f = other.W3f;

                    this.Kx = other.Kx;
                    this.Ky = other.Ky;
                    this.Kz = other.Kz;

                    this.Krx = other.Krx;
                    this.Kry = other.Kry;
                    this.Krz = other.Krz;

                    this.IsFixDirX = other.IsFixDirX;
                    this.IsFixDirY = other.IsFixDirY;
                    this.IsFixDirZ = other.IsFixDirZ;

                    this.IsFixRotDirX = other.IsFixRotDirX;
                    this.IsFixRotDirY = other.IsFixRotDirY;
                    this.IsFixRotDirZ = other.IsFixRotDirZ;

                    this.VerticalAllignment = other.VerticalAllignment;

                    // A new ReferenceSystem is built from the source's frame rather than reusing
                    // the same object. Later edits through this pier's ReferenceSystemE1..Origin
                    // therefore go to its own instance and leave the source pier's frame alone.
                    this.ReferenceSystem = new Objects.ReferenceSystem(other.ReferenceSystem);

                    this.Hsp1 = other.Hsp1;
                    this.Hsp2 = other.Hsp2;
                    this.SpintaPassivaSX = other.SpintaPassivaSX;
                    this.SpintaPassivaDX = other.SpintaPassivaDX;

                    // The structure, foundation and geo materials are taken from the source pier
                    // here.
                    this.MaterialKey = other.MaterialKey;
                    this.MaterialFoundationKey = other.MaterialFoundationKey;
                    this.MaterialGeo1Key = other.MaterialGeo1Key;
                    this.MaterialGeo2Key = other.MaterialGeo2Key;

                    //Materiale ed armatura
                    this.isReinfLeft = other.isReinfLeft;
                    // Unlike Inizializza, the copy carries over both reinforcement groups: the two
                    // flags, the top and bottom values and both reinforcement material keys.
                    this.isReinfRight = other.isReinfRight;

                    this.MaterialReinforcementLeftKey = other.MaterialReinforcementLeftKey;
                    this.MaterialReinforcementRightKey = other.MaterialReinforcementRightKey;

                    this.TreinfBotLeft = other.TreinfBotLeft;
                    this.TreinfBotRight = other.TreinfBotRight;

                    this.TreinfTopLeft = other.TreinfTopLeft;
                    this.TreinfTopRight = other.TreinfTopRight;

                    // beta1, beta2, Tr1, Tr2 and PierRimpimentoCriterion are copied from the
                    // source's own storage in Pier. Without these lines, a copy would keep 0 for
                    // the four numbers and Kottisch for the criterion.
                    this.beta1 = other.beta1;
                    this.beta2 = other.beta2;
                    this.Tr1 = other.Tr1;
                    this.Tr2 = other.Tr2;
                    this.PierRimpimentoCriterion = other.PierRimpimentoCriterion;

                    // All 22 dbo.Abutment flags are copied one by one, from Ischkw1 to
                    // IsCheckBoxex. A flag added to the class is not copied unless it is also
                    // listed here, and otherwise a copy starts with false.
                    this.Ischkw1 = other.Ischkw1;
                    this.Ischkw2 = other.Ischkw2;
                    this.Ischkw3 = other.Ischkw3;
                    this.Ischkb1 = other.Ischkb1;
                    this.Ischkb2 = other.Ischkb2;
                    this.Ischkb3 = other.Ischkb3;
                    this.IschkHf = other.IschkHf;
                    this.Ischkb1f = other.Ischkb1f;
                    this.Ischkb3f = other.Ischkb3f;
                    this.Ischkw1f = other.Ischkw1f;
                    this.Ischkw3f = other.Ischkw3f;
                    this.IsCheckBoxBeta1 = other.IsCheckBoxBeta1;
                    this.IsCheckBoxBeta2 = other.IsCheckBoxBeta2;
                    this.IschkAlignment = other.IschkAlignment;
                    this.IschkAbutmentMat = other.IschkAbutmentMat;
                    this.IschkFoundationMat = other.IschkFoundationMat;
                    this.IschkHsp1 = other.IschkHsp1;
                    this.IschkGeoMatHsp1 = other.IschkGeoMatHsp1;
                    this.IschkHsp2 = other.IschkHsp2;
                    this.IschkGeoMatHsp2 = other.IschkGeoMatHsp2;
                    this.IschkTypRest = other.IschkTypRest;
                    this.IsCheckBoxex = other.IsCheckBoxex;
                }
                    
            }
            else
            {
                //Inizializza la pila con valori di default
                Inizializza();
            }
        }
    #endregion
    }
}
