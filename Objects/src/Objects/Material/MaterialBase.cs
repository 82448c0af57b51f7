namespace Objects.Material;

using System;
using System.IO;
using UtilityLibrary.Tipi;

/// <summary>
/// Materials are deep-copied through binary serialization in Clone, so every type reachable from a
/// derived material must also be [Serializable].
/// </summary>
[Serializable]
public class MaterialBase : Template.TemplateBase, ICloneable
{
    /// <summary>
    /// The material's own purpose type (SteelMaterial, MasonryMaterial, ...), which the DXF and INP
    /// imports check before making a truss or a frame of it.
    /// </summary>
    public virtual PurposeTypeEnum GetPurposeType()
    {
        return PurposeType;
    }

    public virtual double GetGamma()
    {
        return 0;
    }

    public virtual double GetE()
    {
        return 0;
    }

    public virtual double GetG()
    {
        return 0;
    }

    /// <summary>
    /// The base sets no strain or alfa limits: tension limits are double.MaxValue and compression
    /// limits double.MinValue, so any check against them passes.
    /// </summary>
    public virtual double GetStrainRt()
    {
        return double.MaxValue;
    }

    public virtual double GetStrainRc()
    {
        return double.MinValue;
    }

    public virtual double GetAlfaUt()
    {
        return double.MaxValue;
    }

    public virtual double GetAlfaUc()
    {
        return double.MinValue;
    }

    public virtual double GetAlfaRt()
    {
        return double.MaxValue;
    }

    public virtual double GetAlfaRc()
    {
        return double.MinValue;
    }

    /// <summary>
    /// Ritorna la pendenza iniziale a trazione (con il segno)
    /// </summary>
    public virtual double GetEtTraction()
    {
        return GetE();
    }

    /// <summary>
    /// Ritorna la pendenza iniziale a compressione (con il segno)
    /// </summary>
    public virtual double GetEtCompression()
    {
        return GetE();
    }

    /// <summary>
    /// This is a full deep copy made by serializing and deserializing the object. Key and Name are
    /// copied too, so the caller must reassign them if the copy has to be distinct.
    /// </summary>
    public object Clone()
    {
        /* oppure Copyfrom, più elegante ma meno flessibile */
        var ms = new MemoryStream();
        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        bf.Serialize(ms, this);
        ms.Position = 0;
        object o = bf.Deserialize(ms);
        ms.Close();
        return o;
    }


    public virtual double GetStressYt()
    {
        return 0;
    }

    public virtual double GetStressYc()
    {
        return 0;
    }

    public virtual double GetStressUt()
    {
        return 0;
    }

    public virtual double GetStressUc()
    {
        return 0;
    }

    public virtual string GetName()
    {
        return "";
    }

    public virtual int GetKey()
    {
        return 0;
    }

    /// <summary>
    /// The spring stiffness is E*A/L. For example, E=210000, A=100 and L=200 give K=105000.
    /// ParentKey is taken from the parameter.
    /// </summary>
    public virtual void SetFiberSection(SpringPurposeEnum SpringPurpose, int id, int ParentKey, ElementTypeEnum ParentType, double A, double L, out Spring spring)
    {
        spring = new SpringLinearElastic();
        spring.SpringPurpose = SpringPurpose;
        spring.Key = id;
        spring.ParentKey = ParentKey;
        spring.ParentType = ParentType;
        spring.Area = A;
        spring.Length = L;
        spring.K = this.GetE() * A / L;
        spring.SetInitial();
    }

    /// <summary>
    /// A unit area and length make the spring stiffness equal to E, so spring stress and strain are
    /// read directly as material values. An empty strain array returns an empty result.
    /// </summary>
    public virtual double[] GetStress(double[] strain)
    {
        SetFiberSection(SpringPurposeEnum.Test, 0, 0, ElementTypeEnum.None, 1, 1, out Spring spring);
        int _np = strain.Length;
        var _stress = new double[_np]; /* MPa */

        if (spring != null)
        {
            spring.SetInitial();
            // The spring is reset before the loop so earlier trials cannot leak into this curve.
            spring.revertToStart();

            for (int i = 0; i < _np; i++)
            {
                spring.setTrialStrain(strain[i]);
                // Each point is committed, so the response depends on the order of the strain
                // array: a hysteretic spring follows the loading path, not just each value.
                spring.Commit();
                // The stress is narrowed to float before unit conversion, so the returned values
                // carry single precision.
                _stress[i] = UtilityLibrary.Units.UnitsManagement.ConvertFromBase(
                    System.Convert.ToSingle(spring.GetStress()), DimensionalFigureEnum.Tension);
            }
        }

        return _stress;
    }
}
