/*
 * Holds a soil material's parameters (unit weight, elastic modulus, OCR, exponent m, cohesion and
 * friction angle Phi), each marked for serialization and for saving to the dbo.GeotecnicalMaterial
 * table. The MaterialBase overrides return name, key, E and unit weight. Three methods derive
 * lateral earth-pressure coefficients from Phi, OCR and m, and CopyFrom transfers parameters
 * between instances.
 */
using System;
using UtilityLibrary.Tipi;
using TeltaZo;
using Microsoft.Xna.Framework;

namespace Objects.Material
{
    /// Classe rappresentante un tipo di materiale gestito dal modello.
    [Serializable]
    [Serialize("HiStrA.Objects.GeotecnicalMaterial")]
    public class GeotecnicalMaterial : MaterialBase
    {
        /// Peso per unità di volume [N/m³]
        private float _w;
        [SavedToDb("dbo.GeotecnicalMaterial")]
        [Serialize()] public float w { get { return _w; } set { _w = value; } }

        /// Modulo elastico [N/m²]
        [SavedToDb("dbo.GeotecnicalMaterial")]
        [Serialize()] public float E { get; set; }

        [SavedToDb("dbo.GeotecnicalMaterial")]
        [Serialize()] public float E1 { get; set; }

        [SavedToDb("dbo.GeotecnicalMaterial")]
        [Serialize()] public float k { get; set; }

        [SavedToDb("dbo.GeotecnicalMaterial")]
        [Serialize()] public float OCR { get; set; }
        [SavedToDb("dbo.GeotecnicalMaterial")]
        [Serialize()] public float m { get; set; }
        [SavedToDb("dbo.GeotecnicalMaterial")]
        [Serialize()] public float Cohesion { get; set; }
        [SavedToDb("dbo.GeotecnicalMaterial")]
        [Serialize()] public float Phi { get; set; }

        public GeotecnicalMaterial()
        {
            PurposeType = PurposeTypeEnum.GeotecnicalMaterial;
        }

        public void CopyFrom(GeotecnicalMaterial m)
        {
            // Copies by reflection every property found on this object's runtime type, skipping
            // Key and Name so the target keeps its own identity.
            foreach (System.ComponentModel.PropertyDescriptor p in System.ComponentModel.TypeDescriptor.GetProperties(this.GetType()))
            {
                if (p.Name == "Key" || p.Name == "Name") continue;
                p.SetValue(this, p.GetValue(m));
            }
        }

        public override string GetName()
        {
            return this.Name;
        }

        public override int GetKey()
        {
            return this.Key;
        }

        public override double GetE()
        {
            return this.E;
        }

        public override double GetGamma()
        {
            // Reads the same backing field as w, so unit weight and gamma never differ.
            return this._w;
        }

        public float GetKo()
        {
            // At-rest coefficient: (1 - sin Phi) times OCR raised to m, so with OCR = 1 the power
            // term is 1 for any m.
            return Convert.ToSingle((1f - UtilityLibrary.Matematics.Operations.Sind(this.Phi, 6))* Math.Pow(OCR, m));            
        }
        public float GetKa()
        {
            // Active coefficient tan²(45 - Phi/2); for Phi = 30 this is tan²(30) ≈ 0.333.
            return Convert.ToSingle(Math.Pow(UtilityLibrary.Matematics.Operations.Tand(45f - this.Phi / 2f), 2));
        }
        public float GetKp()
        {
            // Passive coefficient tan²(45 + Phi/2); for Phi = 30 this is tan²(60) = 3.
            return Convert.ToSingle(Math.Pow(UtilityLibrary.Matematics.Operations.Tand(45f + this.Phi / 2f), 2));
        }
    }
}
