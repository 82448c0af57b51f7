/*
 * Two holders for combination data. CombinationCoefficient is a stored and serialized record keyed
 * by Id, holding three Psi factors and three load values. CombinationCoefficientData has no
 * attributes and pairs one or two TypeDataEnum tags with a float value. Neither type contains
 * logic.
 */
using UtilityLibrary;
using UtilityLibrary.Tipi;

using Microsoft.Xna.Framework;
using TeltaZo;

namespace Objects.Loads
{
    public class CombinationCoefficient
    {
        [SavedToDb("dbo.CombinationCoefficient")]

        [IndexDb(true)]
        [Serialize("Id")]
        public int Id { get; set; }

        [SavedToDb("dbo.CombinationCoefficient")]
        [Serialize("Name")]
        public string Name { get; set; }

        [SavedToDb("dbo.CombinationCoefficient")]
        [Serialize("Description")]
        public string Description { get; set; }

        [SavedToDb("dbo.CombinationCoefficient")]
        [Serialize("ShortName")]
        public string ShortName { get; set; }

        /// <summary>
        /// Psi0, Psi1 and Psi2 are independent floats; this class enforces no order or range
        /// between them.
        /// </summary>
        [SavedToDb("dbo.CombinationCoefficient")]
        [Serialize("Psi0")]
        public float Psi0 { get; set; }

        [SavedToDb("dbo.CombinationCoefficient")]
        [Serialize("Psi1")]
        public float Psi1 { get; set; }

        [SavedToDb("dbo.CombinationCoefficient")]
        [Serialize("Psi2")]
        public float Psi2 { get; set; }

        /// <summary>
        /// LoadAreaValue, LoadPointValue and LoadLineValue sit side by side in the same row, and
        /// this class sets no link between them.
        /// </summary>
        [SavedToDb("dbo.CombinationCoefficient")]
        [Serialize("LoadAreaValue")]
        public float LoadAreaValue { get; set; }

        [SavedToDb("dbo.CombinationCoefficient")]
        [Serialize("LoadPointValue")]
        public float LoadPointValue { get; set; }

        [SavedToDb("dbo.CombinationCoefficient")]
        [Serialize("LoadLineValue")]
        public float LoadLineValue { get; set; }

        

    }

    public class CombinationCoefficientData
    {
        private TypeDataEnum _typeData;
        private TypeDataEnum _secondTypeData;
        private float _value;

        public TypeDataEnum TypeData { get => _typeData; set => _typeData = value; }
        public TypeDataEnum SecondTypeData { get => _secondTypeData; set => _secondTypeData = value; }
        public float Value { get => _value; set => _value = value; }

       
        /// <summary>
        /// Leaves both tags at the enum's zero value and Value at 0, which matches the defaults of
        /// the other constructor.
        /// </summary>
        public CombinationCoefficientData()
        {
        }

        /// <summary>
        /// Only TypeData is required. Calling new CombinationCoefficientData(t) gives Value 0 and
        /// sets SecondTypeData to the enum value cast from 0.
        /// </summary>
        public CombinationCoefficientData(UtilityLibrary.Tipi.TypeDataEnum TypeData, float Value= 0, UtilityLibrary.Tipi.TypeDataEnum SecondTypeData = 0)
        {
            _typeData = TypeData;
            _value = Value;
            _secondTypeData = SecondTypeData;
        }
    }
}
