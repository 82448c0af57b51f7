/*
 * Static holder for a Model, with load and draw entry points that do no work.
 */
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNALibrary.Geometry;

public static class CustomModelMesh
{
    static Model model;
    public static void LoadContent()
    {

    }
    public static void DrawModel()
    {

    }

}
