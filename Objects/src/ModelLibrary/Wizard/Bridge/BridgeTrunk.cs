/*
 * Describes the plan shape of one bridge stretch: straight, or curved to the right or left with
 * radius R. Trunk drives the derived members, so ShowR and Ro change as soon as Trunk or
 * TrunkIndex is set.
 */
using UtilityLibrary.Tipi;
using TeltaZo;

namespace ModelLibrary.Wizard.Bridge
{
    public class BridgeTrunk
    {
        [IndexDb(true)]
        [SavedToDb("dbo.BridgeTrunk")]
        [Serialize("Key", null, true)]
        public int Key { get; set; }

        [SavedToDb("dbo.BridgeTrunk")]
        [Serialize("Name", null, true)]
        public string Name { get; set; }
        [SavedToDb("dbo.BridgeTrunk")]
        [Serialize("Trunk", null, true)]
        public TrunkEnum Trunk { get; set; }

        /// <summary>
        /// Integer view of Trunk. The setter casts any int, including values with no named
        /// TrunkEnum member, and Ro then treats those values as straight.
        /// </summary>
        public int TrunkIndex
        {
            get { return (int)Trunk; }
            set { Trunk = (TrunkEnum)value; }
        }

        [SavedToDb("dbo.BridgeTrunk")]
        [Serialize("R", null, true)]
        public float R { get; set; }

        [SavedToDb("dbo.BridgeTrunk")]
        [Serialize("X", null, true)]
        public float X { get; set; }

        public bool ShowR
        {
            get
            {
                return Trunk == TrunkEnum.CurveOnRight || Trunk == TrunkEnum.CurveOnLeft;
            }
        }

        /// <summary>
        /// Starts as a straight stretch, so the preset R does not show in Ro until Trunk becomes a
        /// curve.
        /// </summary>
        public BridgeTrunk()
        {
            Key = 1;
            Name = "Straight";
            Trunk = TrunkEnum.Straight;
            X = 0;
            R = 4000;
        }

        /// <summary>
        /// Signed radius: infinite for a straight stretch, -R for a right curve and R for a left
        /// one. With R = 4000, CurveOnRight gives -4000.
        /// </summary>
        public float Ro
        {
            get
            {
                switch (Trunk)
                {
                    default:
                    case TrunkEnum.Straight:
                        return float.PositiveInfinity;
                    case TrunkEnum.CurveOnRight:
                        return -R;
                    case TrunkEnum.CurveOnLeft:
                        return R;
                }
            }
        }
    }
}
