/*
 * Holds one masonry wall record whose persisted properties are each tagged for the
 * dbo.MasonryBridgeWall table and for serialization under their own names, with Key marked as the
 * index; Id is computed from Key and carries no such tags.
 */
using System;
using UtilityLibrary.Tipi;
using TeltaZo;

#nullable disable

namespace ModelLibrary.Wizard.Bridge
{
    [Serializable]
    public class MasonryBridgeWall
    {
        [SavedToDb("dbo.MasonryBridgeWall"), IndexDb(true), Serialize("Key")]
        public int Key { get; set; }

        /// <summary>
        /// Id is derived from Key and not stored: Key 0 gives "1", Key 4 gives "5".
        /// </summary>
        public string Id => $"{Key + 1}";

        [SavedToDb("dbo.MasonryBridgeWall"), Serialize("Name")]
        public string Name { get; set; }

        [SavedToDb("dbo.MasonryBridgeWall"), Serialize("Position")]
        public float Position { get; set; }

        [SavedToDb("dbo.MasonryBridgeWall"), Serialize("Width")]
        public float Width { get; set; }

        [SavedToDb("dbo.MasonryBridgeWall"), Serialize("Height")]
        public float Height { get; set; }

        [SavedToDb("dbo.MasonryBridgeWall"), Serialize("AsLoad")]
        public bool AsLoad { get; set; }

        [SavedToDb("dbo.MasonryBridgeWall"), Serialize("MaterialKey")]
        public int MaterialKey { get; set; }
    }
}
