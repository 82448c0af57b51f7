/*
 * Holds a moment-curvature law as a list of curvature/moment points, together with bending
 * stiffnesses, yield moments, ductilities and alfa factors, each marked for database storage and
 * serialization. A new instance starts with five sample points and its PurposeType set to
 * MomentCurvature. Chi and Mom read the list as two parallel double arrays in list order. The
 * base-class getters for E, gamma, strengths and strains are not overridden here, so they keep the
 * values MaterialBase returns.
 */
namespace Objects.Material;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TeltaZo;
using UtilityLibrary.Tipi;

[Serializable]
[Serialize("HiStrA.Objects.MomentCurvature")]
public class MomentCurvature : MaterialBase
{
    private bool _IsSymmetric;

    private float _EIo;
    private float _EIyt;
    private float _EIyc;
    private float _Gamma;

    /// <summary>
    /// Starts as an empty collection so the constructor can add points to it directly; the setter
    /// replaces the list reference as a whole.
    /// </summary>
    private List<MomentCurvatureValue> _momentCurvatureValues = [];

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public bool IsSymmetric
    {
        get { return _IsSymmetric; }
        set { _IsSymmetric = value; }
    }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float EIo
    {
        get { return _EIo; }
        set { _EIo = value; }
    }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float EIyt
    {
        get { return _EIyt; }
        set { _EIyt = value; }
    }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float EIyc
    {
        get { return _EIyc; }
        set { _EIyc = value; }
    }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float Gamma
    {
        get { return _Gamma; }
        set { _Gamma = value; }
    }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float MyCompr { get; set; }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float MyTraz { get; set; }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float DuctTraz { get; set; }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float DuctCompr { get; set; }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float AlfaUt { get; set; }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float AlfaUc { get; set; }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float AlfaRt { get; set; }

    [SavedToDb("dbo.MomentCurvature")]
    [Serialize]
    public float AlfaRc { get; set; }

    [SerializeList("MomentCurvatureValues", false, rowName = "Value")]
    public List<MomentCurvatureValue> MomentCurvatureValues
    {
        get => _momentCurvatureValues;
        set => _momentCurvatureValues = value;
    }

    /// <summary>
    /// Builds a new array on every read, with one curvature per stored point in list order; an
    /// empty list gives an empty array.
    /// </summary>
    public double[] Chi
    {
        get
        {
            return _momentCurvatureValues.Select(x => System.Convert.ToDouble(x.Curv)).ToArray();
        }
    }

    /// <summary>
    /// Index i here pairs with index i of Chi because both read the same list in the same order.
    /// </summary>
    public double[] Mom
    {
        get
        {
            return _momentCurvatureValues.Select(x => System.Convert.ToDouble(x.Mom)).ToArray();
        }
    }


    /// <summary>
    /// Walks the public fields of the argument's runtime type and writes each one onto this
    /// instance, except fields named like Key or Name; properties are not visited.
    /// </summary>
    public void CopyFrom(SteelMaterial m)
    {
        foreach (FieldInfo f in m.GetType().GetFields())
        {
            if (f.Name != nameof(Key) && f.Name != nameof(Name))
            {
                f.SetValue(this, f.GetValue(m));
            }
        }
    }

    /// <summary>
    /// Seeds five points: the first two share curvature 0 with moments 0 and 264000, then the
    /// moment rises to 328000 and 344000 and stays at 344000 at the last point. ParentKey copies
    /// Key as it is when the constructor runs, so a later change to Key leaves these points holding
    /// the old value.
    /// </summary>
    public MomentCurvature()
    {
        var _momVal = new MomentCurvatureValue() { Key = 0, Curv = 0, Mom = 0, ParentKey = this.Key };
        _momentCurvatureValues.Add(_momVal);
        _momVal = new MomentCurvatureValue() { Key = 1, Curv = 0f, Mom = 264000, ParentKey = this.Key };
        _momentCurvatureValues.Add(_momVal);
        _momVal = new MomentCurvatureValue() { Key = 2, Curv = 4.24214E-05f, Mom = 328000, ParentKey = this.Key };
        _momentCurvatureValues.Add(_momVal);
        _momVal = new MomentCurvatureValue() { Key = 3, Curv = 9.57977E-05f, Mom = 344000, ParentKey = this.Key };
        _momentCurvatureValues.Add(_momVal);
        _momVal = new MomentCurvatureValue() { Key = 4, Curv = 0.0001782f, Mom = 344000, ParentKey = this.Key };
        _momentCurvatureValues.Add(_momVal);
        this.PurposeType = PurposeTypeEnum.MomentCurvature;
    }
}


/// <summary>
/// One point of the law, saved to its own table with ParentKey and Key both marked as index
/// columns; Curv and Mom are single precision and are widened to double by Chi and Mom.
/// </summary>
[Serializable]
public class MomentCurvatureValue
{
    private float _Curv;
    private int _Key;
    private float _Mom;
    private int _ParentKey;

    [SavedToDb("dbo.MomentCurvatureDBclass")]
    [IndexDb(true)]
    [Serialize]
    public int ParentKey
    {
        get { return _ParentKey; }
        set { _ParentKey = value; }
    }

    [SavedToDb("dbo.MomentCurvatureDBclass")]
    [IndexDb(true)]
    [Serialize]
    public int Key
    {
        get { return _Key; }
        set { _Key = value; }
    }


    [SavedToDb("dbo.MomentCurvatureDBclass")]
    [Serialize]
    public float Curv
    {
        get { return _Curv; }
        set { _Curv = value; }
    }

    [SavedToDb("dbo.MomentCurvatureDBclass")]
    [Serialize]
    public float Mom
    {
        get { return _Mom; }
        set { _Mom = value; }
    }
}
