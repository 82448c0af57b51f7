using UtilityLibrary.Matematics;
using Microsoft.Xna.Framework;

namespace XNALibrary.UIDeviceControl;

/// <summary>
/// Holds the two parallel planes that bound the drawing space, each stored as (a, b, c, d) of a*x +
/// b*y + c*z + d = 0; both start as the plane z = 0.
/// </summary>
public static class DrawingPlane {
    static Vector4 _bottomPlane = new Vector4(0, 0, 1, 0);
    static Vector4 _topPlane = new Vector4(0, 0, 1, 0);

    public static Vector4 BottomPlane {
        get => _bottomPlane;
        set => _bottomPlane = value;
    }

    public static Vector4 TopPlane {
        get => _topPlane;
        set => _topPlane = value;
    }

    /// <summary>
    /// Set the drawing plane given a point in the bottom plane, a second point in the top plane and the normal of the two planes
    /// </summary>
    /// <param name="BottomPoint">point in the bottom plane</param>
    /// <param name="TopPoint">point in the top plane</param>
    /// <param name="Normal">normal on the two planes</param>
    public static void Set(Vector3 BottomPoint, Vector3 TopPoint, Vector3 Normal) {
        // Normalizing first makes both planes share a unit normal, so the plane expression of a
        // point gives its signed distance and the tolerance checks compare lengths.
        Normal.Normalize();
        _bottomPlane = Operations.GetPlane(BottomPoint, Normal);
        _topPlane = Operations.GetPlane(TopPoint, Normal);
    }

    /// <summary>
    /// Top and bottom become the same plane, so the space between them has zero thickness.
    /// </summary>
    public static void SetBottomPlane(Vector3 p1, Vector3 p2, Vector3 p3) {
        _bottomPlane = Operations.GetPlane(p1, p2, p3);
        _topPlane = Operations.GetPlane(p1, p2, p3);
    }

    /// <summary>
    /// Check if a point lie on a plane, tollerance is the maximun error for the point to be on the plane
    /// </summary>
    /// <param name="Point"></param>
    /// <param name="PointIsInBottomPlane"></param>
    /// <param name="toll"></param>
    /// <returns></returns>
    public static bool PointIsInDrawingPlane(Vector3 Point, bool PointIsInBottomPlane = true, float toll = -1.0f) {
        // A toll of -1 is passed on unchanged; Operations.IsPointInPlane decides what a negative
        // tolerance means.
        if(PointIsInBottomPlane)
            return Operations.IsPointInPlane(_bottomPlane, Point, toll);
        else
            return Operations.IsPointInPlane(_topPlane, Point, toll);
    }


    /// <summary>
    /// Return true if the come is beatwen bottom and the top plane
    /// NonOn = true if isn't considers in the bottom and in the top plane
    /// </summary>
    /// <param name="Point"></param>
    /// <param name="IsNotInBottomPlane"></param>
    /// <param name="IsNotInTopPlane"></param>
    /// <returns></returns>
    public static bool PointIsBetwenBottomAndTopDrawingPlane(Vector3 Point, bool IsNotInBottomPlane = false, bool IsNotInTopPlane = false) {
        // The point is kept when it lies on the positive side of the bottom plane and on the
        // negative side of the top plane, so the top plane's normal must point the same way as the
        // bottom's.
        bool check = true;
        if(!IsNotInBottomPlane)
            check = _bottomPlane.X * Point.X + _bottomPlane.Y * Point.Y + _bottomPlane.Z * Point.Z + _bottomPlane.W >= 0;
        else
            check = _bottomPlane.X * Point.X + _bottomPlane.Y * Point.Y + _bottomPlane.Z * Point.Z + _bottomPlane.W > 0;

        // Including the top plane allows up to Operations.ToleranceNode above it, while the bottom
        // plane is checked exactly against zero.
        if(!IsNotInTopPlane)
            check = check && (_topPlane.X * Point.X + _topPlane.Y * Point.Y + _topPlane.Z * Point.Z + _topPlane.W <= Operations.ToleranceNode);
        else
            check = check && (_topPlane.X * Point.X + _topPlane.Y * Point.Y + _topPlane.Z * Point.Z + _topPlane.W < 0);
        return check;
    }
}
