/*
 * Plain data record for one row of dbo.ActionTable. It holds an Id, three text fields and six
 * float coefficients, and has no logic of its own. Each property carries attributes that name the
 * table and a serialization key, so any storage or serialization code that reads those attributes
 * picks the property up.
 */
using UtilityLibrary.Units;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System.ComponentModel;


using System.Windows.Controls;

using Microsoft.Xna.Framework;
using TeltaZo;

namespace Objects.Loads
{
    public class ActionTable
    {
        /// <summary>
        /// Id is the only property in this class flagged with IndexDb(true).
        /// </summary>
        [SavedToDb("dbo.ActionTable")]
        [IndexDb(true)]
        [Serialize("Id")]
        public int Id { get; set; }

        [SavedToDb("dbo.ActionTable")]
        [Serialize("Name")]
        public string Name { get; set; }

        [SavedToDb("dbo.ActionTable")]
        [Serialize("Description")]
        public string Description { get; set; }

        [SavedToDb("dbo.ActionTable")]
        [Serialize("ShortName")]
        public string ShortName { get; set; }

        /// <summary>
        /// The six Gamma values come in Fav/Unfav pairs, one pair for each of the suffixes EQU, STR
        /// and GEO. Nothing in this class relates them to each other or checks their values.
        /// </summary>
        [SavedToDb("dbo.ActionTable")]
        [Serialize("GammaFavEQU")]
        public float GammaFavEQU { get; set; }

        [SavedToDb("dbo.ActionTable")]
        [Serialize("GammaUnfavEQU")]
        public float GammaUnfavEQU { get; set; }

        [SavedToDb("dbo.ActionTable")]
        [Serialize("GammaFavSTR")]
        public float GammaFavSTR { get; set; }

        [SavedToDb("dbo.ActionTable")]
        [Serialize("GammaUnfavSTR")]
        public float GammaUnfavSTR { get; set; }

        [SavedToDb("dbo.ActionTable")]
        [Serialize("GammaFavGEO")]
        public float GammaFavGEO { get; set; }

        [SavedToDb("dbo.ActionTable")]
        [Serialize("GammaUnfavGEO")]
        public float GammaUnfavGEO { get; set; }


    }
}
