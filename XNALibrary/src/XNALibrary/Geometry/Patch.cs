/*
 * Draws flat polygons through the shared BasicEffect of the current camera's graphics device. It
 * can draw textured quads or colour-filled fans of three or more points, and it also keeps a
 * running minimum and maximum of plotted values. Every Draw first checks the global DontDraw
 * switch and then picks a path by device profile: Reach draws unlit triangles, while other
 * profiles add a face normal and lighting. The lit colour paths keep the effect configured between
 * calls. They rebuild the lights only when texturing is on, lighting is off or
 * DefaultValues.UpdateCamera is raised, so a textured draw in between forces the next colour draw
 * to reconfigure. The point helpers feed the uniform-colour Draw, which passes any count other
 * than four to the per-vertex Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using XNALibrary.UIDeviceControl;

namespace XNALibrary.Geometry
{
    /// <summary>
    /// Patch geometrica per il rendering delle figure di interesse
    /// </summary>
    public static class Patch
    {
        /// <summary>
        /// Al posto di disegnare fisicamente lascia tutto a false
        /// </summary>
        public static bool DontDraw;
        /// <summary>
        /// Running bounds kept by SetMapValues. They start at 0, the static default, until a call
        /// made with FirstUpd set seeds both from one value.
        /// </summary>
        private static float _MapMaxValue;
        private static float _MapMinValue;
        /// <summary>
        /// First update del calcolo del valore massimo e minimo delle funzioni da disegnare
        /// </summary>
        public static bool FirstUpd;
        /// <summary>
        /// Valore minimo sulla patch
        /// </summary>
        public static float MapMinValue
        {
            get { return _MapMinValue; }
            set { _MapMinValue = value; }
        }

        /// <summary>
        /// Valore massimo sulla patch
        /// </summary>
        public static float MapMaxValue
        {
            get { return _MapMaxValue; }
            set { _MapMaxValue = value; }
        }

        /// <summary>
        /// Imposta i valori massim e minimo sulla patch
        /// </summary>
        /// <param name="val">Valore su cui calcolare il max e il min</param>
        public static void SetMapValues(float val)
        {
            // NaN and infinities are ignored, so one bad sample cannot stretch the range. They
            // also leave FirstUpd untouched, so seeding waits for the first finite value.
            if (float.IsNaN(val) || float.IsInfinity(val)) return;
            // FirstUpd must be set true before a new series: the first finite value then sets both
            // bounds and later values only widen them. Example: with FirstUpd true, the values 3,
            // -1, 5 give min -1 and max 5. Without that reset, the old bounds (or the initial 0)
            // stay inside the range.
            if (FirstUpd)
            {
                MapMinValue = MapMaxValue = val;
                FirstUpd = false;
                return;
            }
            MapMaxValue = Math.Max(MapMaxValue, val);
            MapMinValue = Math.Min(MapMinValue, val);
        }

        /// <summary>
        /// Vertici per texture in 16/9
        /// </summary>
        /// <param name="Punto1">Sotto a sinistra</param>
        /// <param name="Punto2">Sotto a destra</param>
        /// <param name="Punto3">Sopra a destra</param>
        /// <param name="Punto4">Sopra a sinistra</param>
        /// <param name="myTexture">Texture 2D da applicare</param>
        /// <param name="scaleFactor">Fattore di scala</param>
        /// <param name="Order">Nel caso di texture contigue, poiché sono generate senza un ordine, si corregge l'ordine</param>
        public static void Draw(Vector3 Punto1, Vector3 Punto2, Vector3 Punto3, Vector3 Punto4, Texture2D myTexture, float scaleFactor, bool Order = true)
        {
            // DontDraw makes every overload return before it touches the device or the effect.
            if(DontDraw) return;
            // The device and the effect come from Camera.current, so a camera must be current
            // before any draw; this read sits outside the try block.
            Camera c = Camera.current;
            GraphicsDevice dev = c.dev;
            


            if (myTexture == null) return;
            
            // Any exception while building vertices or drawing is swallowed by the empty catch, so
            // a failing quad is simply not drawn.
            try
            {
                float lenght1 = (Punto2 - Punto1).Length();
                float height = lenght1 / (myTexture.Height * scaleFactor);

                float lenght = (Punto3 - Punto2).Length();
                float width = lenght / (myTexture.Width * scaleFactor);

                // Reach devices get an unlit textured strip; other profiles get a lit strip with
                // one face normal.
                if (dev.GraphicsProfile == GraphicsProfile.Reach)
                {
                    Vector2 RifTexture = new Vector2();
                    VertexPositionTexture[] VerticesWithTexture = new VertexPositionTexture[4];

                    // Both orders give each corner the same texture coordinate: Punto1 (0,0),
                    // Punto2 (1,0), Punto3 (1,1), Punto4 (0,1). Only the strip order changes. With
                    // Order the strip is 4,3,1,2 and its first triangle is 4-3-1; without it the
                    // strip is 3,4,2,1 and its first triangle is 3-4-2. This reverses the winding
                    // and so decides which side survives back-face culling.
                    if (Order)
                    {
                        RifTexture = new Vector2(0, 1); VerticesWithTexture[0] = new VertexPositionTexture(Punto4, RifTexture);
                        RifTexture = new Vector2(1, 1); VerticesWithTexture[1] = new VertexPositionTexture(Punto3, RifTexture);
                        RifTexture = new Vector2(0, 0); VerticesWithTexture[2] = new VertexPositionTexture(Punto1, RifTexture);
                        RifTexture = new Vector2(1, 0); VerticesWithTexture[3] = new VertexPositionTexture(Punto2, RifTexture);
                    }
                    else
                    {
                        RifTexture = new Vector2(1, 1); VerticesWithTexture[0] = new VertexPositionTexture(Punto3, RifTexture);
                        RifTexture = new Vector2(0, 1); VerticesWithTexture[1] = new VertexPositionTexture(Punto4, RifTexture);
                        RifTexture = new Vector2(1, 0); VerticesWithTexture[2] = new VertexPositionTexture(Punto2, RifTexture);
                        RifTexture = new Vector2(0, 0); VerticesWithTexture[3] = new VertexPositionTexture(Punto1, RifTexture);
                    }

                    // These flags stay on the effect afterwards. The left-on TextureEnabled is
                    // what later makes the lit colour Draw rebuild its settings.
                    c.BasicEffect.TextureEnabled = true;
                    c.BasicEffect.VertexColorEnabled = false;
                    c.BasicEffect.Texture = myTexture;
                    c.BasicEffect.Alpha = 1f;
                    c.BasicEffect.CurrentTechnique.Passes[0].Apply();
                    // Four strip vertices make two triangles, hence the primitive count of 2.
                    dev.DrawUserPrimitives(PrimitiveType.TriangleStrip, VerticesWithTexture, 0, 2);
                    VerticesWithTexture = null;
                }
                else
                {
                    // Face normal from the two edges leaving Punto1. It is flipped when Order is
                    // false so that it faces the same way as the reversed winding.
                    Vector3 backNormal = Vector3.Cross((Punto2 - Punto1), (Punto3 - Punto1));

                    backNormal.Normalize();
                    if (!Order) backNormal *= -1;

                    VertexPositionNormalTexture[] vertex;
                    // In both orders the coordinates span 0..1 exactly once, so the whole texture
                    // is stretched over the quad. Each corner gets the same coordinate as in the
                    // Reach path; only the strip order differs.
                    if (Order)
                    {
                        height = 1;
                        width = 1;
                        vertex = new VertexPositionNormalTexture[4];
                        Vector2 texCoords = new Vector2(0, height); vertex[0] = new VertexPositionNormalTexture(Punto4, backNormal, texCoords);
                        texCoords = new Vector2(width, height); vertex[1] = new VertexPositionNormalTexture(Punto3, backNormal, texCoords);
                        texCoords = new Vector2(0, 0); vertex[2] = new VertexPositionNormalTexture(Punto1, backNormal, texCoords);
                        texCoords = new Vector2(width, 0); vertex[3] = new VertexPositionNormalTexture(Punto2, backNormal, texCoords);
                    }
                    else
                    {
                        vertex = new VertexPositionNormalTexture[4];
                        Vector2 texCoords = new Vector2(1, 1); vertex[0] = new VertexPositionNormalTexture(Punto3, backNormal, texCoords);
                        texCoords = new Vector2(0, 1); vertex[1] = new VertexPositionNormalTexture(Punto4, backNormal, texCoords);
                        texCoords = new Vector2(1, 0); vertex[2] = new VertexPositionNormalTexture(Punto2, backNormal, texCoords);
                        texCoords = new Vector2(0, 0); vertex[3] = new VertexPositionNormalTexture(Punto1, backNormal, texCoords);
                    }
                    c.BasicEffect.VertexColorEnabled = false;
                    c.BasicEffect.TextureEnabled = true;
                    c.BasicEffect.Texture = myTexture;
                    // Fixed lighting for textured quads. The strong emissive term (0.85) dominates
                    // over the low ambient and diffuse terms (0.2), so the brightness varies
                    // little with the quad's angle to the single light.
                    c.BasicEffect.SpecularPower = 100;
                    c.BasicEffect.LightingEnabled = true;
                    c.BasicEffect.PreferPerPixelLighting = false;

                    c.BasicEffect.AmbientLightColor = new Vector3(0.2f, 0.2f, 0.2f);
                    c.BasicEffect.DiffuseColor = new Vector3(0.2f, 0.2f, 0.2f);
                    c.BasicEffect.EmissiveColor = new Vector3(0.85f, 0.85f, 0.85f);

                    c.BasicEffect.DirectionalLight0.Enabled = true;
                    // Lights 1 and 2 are switched off here and stay off until the lit colour path
                    // restores them from DefaultValues.
                    c.BasicEffect.DirectionalLight1.Enabled = false;
                    c.BasicEffect.DirectionalLight2.Enabled = false;

                    // The only active light shines along the camera ray.
                    c.BasicEffect.DirectionalLight0.Direction = c.CameraRay.Direction;
                    c.BasicEffect.DirectionalLight0.DiffuseColor = new Vector3(1, 1, 1);
                    // The draw is skipped while the device is not in normal state, but the effect
                    // settings above are still left on the effect.
                    if (dev.GraphicsDeviceStatus == GraphicsDeviceStatus.Normal)
                    {
                        c.BasicEffect.CurrentTechnique.Passes[0].Apply();                        
                        dev.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertex, 0, 2);
                    }
                    vertex = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disegna una texture su una sequenza di tre o quattro vertici
        /// </summary>
        /// <param name="Punti">Sequenza di vertici</param>
        /// <param name="texture">Texture 2D da applicare</param>
        /// <param name="ScaleFactor">Fattore di scala</param>
        /// <param name="Order">Nel caso di texture contigue, poiché sono generate senza un ordine, si corregge l'ordine</param>
        public static void Draw(ref Vector3[] Punti, Texture2D texture, float ScaleFactor, bool Order = true)
        {
            if(DontDraw) return;
            // A null array throws inside the try and is swallowed, so nothing is drawn.
            try
            {
                // Only four or three points are drawn; any other count does nothing. A triangle is
                // sent as a quad whose fourth corner repeats the third. With Order the strip
                // 3,3,1,2 then has one zero-area triangle and one real one.
                if (Punti.Length == 4)
                {
                    Draw(Punti[0], Punti[1], Punti[2], Punti[3], texture, ScaleFactor, Order);
                }
                else if (Punti.Length == 3)
                {
                    Draw(Punti[0], Punti[1], Punti[2], Punti[2], texture, ScaleFactor, Order);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Strutture base per le vertex tridimensionali formate da posizione, normale e colore
        /// </summary>
        public struct VertexPositionColorNormal
        {
            /// <summary>
            /// Posizione del vertex
            /// </summary>
            public Vector3 Position;
            /// <summary>
            /// Colore del vertex
            /// </summary>
            public Color Color;
            /// <summary>
            /// Normale del vertex
            /// </summary>
            public Vector3 Normal;

            /// <summary>
            /// Dichiarazione del vertex
            /// </summary>
            public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
                new VertexElement[] 
                {
                    new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                    new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                    new VertexElement(16, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                });
        }


        /// <summary>
        /// Strutture base per la vertex tridimensionale formata da posizione, normale, texture
        /// </summary>
        public struct VertexPositionTextureNormal
        {
            /// <summary>
            /// Posizione dell vertex
            /// </summary>
            public Vector3 Position;
            /// <summary>
            /// Normale del vertex
            /// </summary>
            public Vector3 Normal;
            /// <summary>
            /// Coordinate del vertex all'interno della texture
            /// </summary>
            public Vector2 TextureCoordinate;

            /// <summary>
            /// Dichiarazione del vertex
            /// </summary>
            public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
                new VertexElement[] 
                {
 	                 new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                    new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                    new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                });
        }

        /// <summary>
        /// Vertici
        /// </summary>
        /// <param name="Punti">Sequenza di vertici in senso antiorario se Order=true, in senso orario se Order=false</param>
        /// <param name="Order">Viene cambiato l'ordine dei vertici. Usato per situazioni in cui non si ha il controllo sul verso dei vertici</param>
        public static void Draw(ref Vector3[] Punti, Color Colore, float Alpha = 1, bool Order = true)
        {
            if(DontDraw) return;
            Camera c = Camera.current;
            GraphicsDevice dev = c.dev;
            
            // Fully transparent patches are skipped. This test runs before the reversal, so the
            // caller's array is left as it was.
            if (Alpha == 0) return;

            // When Order is false, the ref array is replaced by a reversed copy. The end of the
            // method reverses it again, so the caller gets back a new array in the original order,
            // not the instance it passed.
            if (!Order) 
            { 
                Punti = Enumerable.Reverse(Punti).ToArray();
            }

            int nNodes = Punti.Length;

            // Only quads are built here. Any other count becomes a uniform colour array and goes
            // to the per-vertex Draw, which applies Alpha itself. That call uses the default Order
            // because the points are already reversed; for example, a triangle gives three copies
            // of Colore.
            if (nNodes != 4)
            {
                Color[] colore = new Color[nNodes];
                for (int i = 0; i < nNodes; i++)
                {
                    colore[i] = Colore;
                }
                Draw(Punti, colore, null, Alpha);
            }
            else
            {
                // Multiplying a Color by a float scales all four channels, so the colour is
                // premultiplied: Alpha 0.5 halves R, G, B and A together.
                Colore *= Alpha;
                // A fan over n points has n-2 triangles of three vertices each, so a quad gives 2
                // triangles and 6 vertices.
                int nTri = nNodes - 2;
                int nVertices = 3 * nTri;

                if (dev.GraphicsProfile == GraphicsProfile.Reach)
                {
                    VertexPositionColor[] patchVertices = new VertexPositionColor[nVertices];
                    int indice = -1;
                    // The Reach fan walks backwards from the last point. For points 0..3 it emits
                    // (0,3,2) and then (0,2,1), all unlit and in one colour.
                    int j = Punti.Length - 1;
                    for (int i = 0; i < nTri; i++)
                    {
                        indice++; patchVertices[indice] = new VertexPositionColor(Punti[0], Colore);
                        indice++; patchVertices[indice] = new VertexPositionColor(Punti[j], Colore);
                        indice++; j--;
                        patchVertices[indice] = new VertexPositionColor(Punti[j], Colore);
                    }
                    c.BasicEffect.VertexColorEnabled = true;
                    c.BasicEffect.TextureEnabled = false;
                    c.BasicEffect.LightingEnabled = false;

                    c.BasicEffect.CurrentTechnique.Passes[0].Apply();
                    dev.DrawUserPrimitives(PrimitiveType.TriangleList, patchVertices, 0, nTri);

                    patchVertices = null;
                }
                else
                {
                    VertexPositionColorNormal[] patchVertices = new VertexPositionColorNormal[nVertices];
                    int[] indexes = new int[nVertices];
                    Vector3 backNormal;
                    // The normal comes from the first two edges out of Punti[0]. When Punti[1]
                    // coincides with Punti[0], the edges to points 2 and 3 are used instead, so
                    // the cross product is not zero.
                    if ((Punti[1] - Punti[0]).Length() == 0)
                    {
                        backNormal = Vector3.Cross(Punti[2] - Punti[0], Punti[3] - Punti[0]);
                    }
                    else
                    {
                        backNormal = Vector3.Cross(Punti[1] - Punti[0], Punti[2] - Punti[0]);
                    }
                    
                    backNormal.Normalize();

                    int cont = -1;
                    int j = 0;
                    // The vertex array is a forward fan, (0,1,2) then (0,2,3), but each index is
                    // nVertices-1-cont. The indices therefore read the vertices back to front,
                    // 5,4,3 then 2,1,0, giving triangles (3,2,0) and (2,1,0). This is the same
                    // winding as the Reach fan, so both profiles cull the same side.
                    for (int i = 0; i < nTri; i++)
                    {
                        cont++;  patchVertices[cont].Position  = Punti[0];
                        patchVertices[cont].Color     = Colore;
                        patchVertices[cont].Normal = backNormal;
                        indexes[cont] = nVertices - 1 - cont;

                        cont++; j++; patchVertices[cont].Position  = Punti[j];
                        patchVertices[cont].Color     = Colore;
                        patchVertices[cont].Normal = backNormal;
                        indexes[cont] = nVertices - 1 - cont;

                        cont++; j++; patchVertices[cont].Position  = Punti[j];
                        patchVertices[cont].Color     = Colore;
                        patchVertices[cont].Normal = backNormal;
                        indexes[cont] = nVertices - 1 - cont;
                        j--;
                    }

                    // The effect is rebuilt only when it is not already in lit, untextured mode or
                    // when DefaultValues.UpdateCamera asks for it. Otherwise the previous settings
                    // are reused, including the light directions. The flag is consumed by the
                    // first lit colour draw that sees it.
                    if (!c.BasicEffect.LightingEnabled || c.BasicEffect.TextureEnabled || DefaultValues.UpdateCamera)
                    {
                        DefaultValues.UpdateCamera = false;
                        c.BasicEffect.VertexColorEnabled = true;
                        c.BasicEffect.TextureEnabled = false;
                        c.BasicEffect.LightingEnabled = true;
                        c.BasicEffect.PreferPerPixelLighting = DefaultValues.PreferPerPixelLighting;

                        c.BasicEffect.SpecularPower = DefaultValues.SpecularPower;

                        c.BasicEffect.AmbientLightColor = DefaultValues.GlobalAmbientLightColor;
                        c.BasicEffect.DiffuseColor = DefaultValues.GlobalDiffuseColor;
                        c.BasicEffect.EmissiveColor = DefaultValues.GlobalEmissiveColor;

                        c.BasicEffect.DirectionalLight0.Enabled = DefaultValues.DirectionalLight0.Enabled;
                        c.BasicEffect.DirectionalLight1.Enabled = DefaultValues.DirectionalLight1.Enabled;
                        c.BasicEffect.DirectionalLight2.Enabled = DefaultValues.DirectionalLight2.Enabled;

                        c.BasicEffect.DirectionalLight0.DiffuseColor = DefaultValues.DirectionalLight0.DiffuseColor;
                        c.BasicEffect.DirectionalLight1.DiffuseColor = DefaultValues.DirectionalLight1.DiffuseColor;
                        c.BasicEffect.DirectionalLight2.DiffuseColor = DefaultValues.DirectionalLight2.DiffuseColor;

                        c.BasicEffect.DirectionalLight0.SpecularColor = DefaultValues.DirectionalLight0.SpecularColor;
                        c.BasicEffect.DirectionalLight1.SpecularColor = DefaultValues.DirectionalLight1.SpecularColor;
                        c.BasicEffect.DirectionalLight2.SpecularColor = DefaultValues.DirectionalLight2.SpecularColor;

                        // Light 0 follows the camera ray. Lights 1 and 2 take the camera's
                        // CameraRayOrtho1 and CameraRayOrtho2 directions.
                        c.BasicEffect.DirectionalLight0.Direction = c.CameraRay.Direction;
                        c.BasicEffect.DirectionalLight1.Direction = c.CameraRayOrtho1;
                        c.BasicEffect.DirectionalLight2.Direction = c.CameraRayOrtho2;
                    }
                    c.BasicEffect.CurrentTechnique.Passes[0].Apply();
                    // The vertex struct declares no IVertexType, so its VertexDeclaration (28-byte
                    // stride: position, colour, normal) is passed explicitly.
                    dev.DrawUserIndexedPrimitives
                        (PrimitiveType.TriangleList, patchVertices, 0, patchVertices.Length, indexes, 0, nTri, VertexPositionColorNormal.VertexDeclaration);

                    patchVertices = null;
                    indexes = null;
                }
            }

            // Restores the caller's order after a reversed draw.
            if (!Order)
            {
                Punti = Enumerable.Reverse(Punti).ToArray();
            }
        }

        /// <summary>
        /// Vertici con valori e colori associati
        /// </summary>
        /// <param name="Punti">Sequenza di vertici in senso antiorario se Order=true, in senso orario se Order=false</param>
        /// <param name="Colore">Sequenza Ordinata di colori associati ai vertici</param>
        /// <param name="Order">Viene cambiato l'ordine dei vertici. Usato per situazioni in cui non si ha il controllo sul verso dei vertici</param>
        public static void Draw(Vector3[] Punti, Color[] Colore, float[] ColorValue, float Alpha = 1, bool Order = true)
        {
            if(DontDraw) return;
            Camera c = Camera.current;
            GraphicsDevice dev = c.dev;
            

            // ColorValue may be null. A null or empty point array, or fewer colours than points,
            // throws inside the try and is swallowed, so nothing is drawn.
            try
            {
                if (Alpha == 0) return;

                // The reversal here works on local copies, so the caller's arrays are untouched.
                // The values are reversed together with the points, so each value stays on its
                // vertex.
                if (!Order)
                {
                    Punti = Enumerable.Reverse(Punti).ToArray();
                    Colore = Enumerable.Reverse(Colore).ToArray();
                    if (ColorValue != null)
                    {
                        ColorValue = Enumerable.Reverse(ColorValue).ToArray();
                    }
                }

                // The fan starts at the vertex just after the smallest value, wrapping to 0 when
                // the minimum is last. Example: ColorValue {5,1,3,4} has its minimum at index 1,
                // so indmin becomes 2 and the order becomes 2,3,0,1. Array.IndexOf picks the first
                // of equal minima.
                int indmin = 0;
                if (ColorValue != null)
                {
                    indmin = Array.IndexOf(ColorValue, ColorValue.Min());
                    indmin = (indmin + 1 == Punti.Length) ? 0 : indmin + 1;
                }
                Vector3[] pnts;
                Color[] cols;
                // The rotation copies points and colours in the same loop, so each pair stays
                // aligned. When no rotation is needed, the input arrays are used directly.
                if (indmin != 0)
                {
                    pnts = new Vector3[Punti.Length];
                    cols = new Color[Punti.Length];
                    for (int i = 0; i < Punti.Length; i++)
                    {
                        pnts[i] = Punti[indmin];
                        cols[i] = Colore[indmin];
                        indmin = (indmin + 1 == Punti.Length) ? 0 : indmin + 1;
                    }
                }
                else
                {
                    pnts = Punti;
                    cols = Colore;
                }

                int nTri = pnts.Length - 2;
                int nVertices = 3 * nTri;

                if (dev.GraphicsProfile == GraphicsProfile.Reach)
                {
                    VertexPositionColor[] patchVertices = new VertexPositionColor[nVertices];
                    int indice = -1;
                    // Same backward fan as the uniform Reach path, but each vertex keeps its own
                    // colour premultiplied by Alpha, so colours blend across every triangle. Three
                    // points give the single triangle (0,2,1).
                    int j = pnts.Length - 1;
                    for (int i = 0; i < nTri; i++)
                    {
                        indice++; patchVertices[indice] = new VertexPositionColor(pnts[0], cols[0] * Alpha);
                        indice++; patchVertices[indice] = new VertexPositionColor(pnts[j], cols[j] * Alpha);
                        indice++; j--;
                        patchVertices[indice] = new VertexPositionColor(pnts[j], cols[j] * Alpha);
                    }
                    c.BasicEffect.VertexColorEnabled = true;
                    c.BasicEffect.TextureEnabled = false;
                    c.BasicEffect.LightingEnabled = false;

                    c.BasicEffect.CurrentTechnique.Passes[0].Apply();
                    dev.DrawUserPrimitives(PrimitiveType.TriangleList, patchVertices, 0, nTri);

                    patchVertices = null;
                }
                else
                {
                    VertexPositionColorNormal[] patchVertices = new VertexPositionColorNormal[nVertices];
                    int[] indexes = new int[nVertices];
                    int nV = pnts.Length;
                    int j1 = 1;
                    int j2 = 2;
                    while (j1 < nV && (pnts[j1] - pnts[0]).Length() < Operations.ToleranceNode) j1++;
                    // The edges are crossed in the order j2, j1 and the result is negated below,
                    // which equals edge j1 crossed with edge j2: the same direction as in the
                    // uniform-colour path. While the normal is NaN or shorter than the tolerance,
                    // j2 moves on. Example: if point 1 repeats the apex, j1 becomes 2, the first
                    // cross is zero and j2 advances to 3.
                    Vector3 backNormal = Vector3.Cross(pnts[j2] - pnts[0], pnts[j1] - pnts[0]);
                    while (j2 < nV && (float.IsNaN(backNormal.X) || backNormal.Length() < Operations.ToleranceNode))
                        backNormal = Vector3.Cross(pnts[++j2] - pnts[0], pnts[j1] - pnts[0]);
                    backNormal.Normalize();

                    backNormal *= -1;

                    int cont = -1;
                    int j = 0;
                    // Forward fan with reversed indices, as in the uniform-colour path. For four
                    // points this gives (3,2,0) and (2,1,0), in the same winding as the Reach fan.
                    for (int i = 0; i < nTri; i++)
                    {
                        cont++;
                        patchVertices[cont].Position  = pnts[0];
                        patchVertices[cont].Color     = cols[0] * Alpha;
                        patchVertices[cont].Normal = backNormal;
                        indexes[cont] = nVertices - 1 - cont;

                        cont++; j++;
                        patchVertices[cont].Position  = pnts[j];
                        patchVertices[cont].Color     = cols[j] * Alpha;
                        patchVertices[cont].Normal = backNormal;
                        indexes[cont] = nVertices - 1 - cont;

                        cont++; j++;
                        patchVertices[cont].Position  = pnts[j];
                        patchVertices[cont].Color     = cols[j] * Alpha;
                        patchVertices[cont].Normal = backNormal;
                        indexes[cont] = nVertices - 1 - cont;
                        j--;
                    }

                    
                    // Same cached-effect test as in the uniform-colour Draw. A textured draw in
                    // between, or a raised UpdateCamera, restores the lights from DefaultValues.
                    if (!c.BasicEffect.LightingEnabled || c.BasicEffect.TextureEnabled || DefaultValues.UpdateCamera)
                    {
                        DefaultValues.UpdateCamera = false;
                        c.BasicEffect.VertexColorEnabled = true;
                        c.BasicEffect.TextureEnabled = false;
                        c.BasicEffect.LightingEnabled = true;
                        c.BasicEffect.PreferPerPixelLighting = DefaultValues.PreferPerPixelLighting;

                        c.BasicEffect.SpecularPower = DefaultValues.SpecularPower;

                        c.BasicEffect.AmbientLightColor = DefaultValues.GlobalAmbientLightColor;
                        c.BasicEffect.DiffuseColor = DefaultValues.GlobalDiffuseColor;
                        c.BasicEffect.EmissiveColor = DefaultValues.GlobalEmissiveColor;

                        c.BasicEffect.DirectionalLight0.Enabled = DefaultValues.DirectionalLight0.Enabled;
                        c.BasicEffect.DirectionalLight1.Enabled = DefaultValues.DirectionalLight1.Enabled;
                        c.BasicEffect.DirectionalLight2.Enabled = DefaultValues.DirectionalLight2.Enabled;

                        c.BasicEffect.DirectionalLight0.DiffuseColor = DefaultValues.DirectionalLight0.DiffuseColor;
                        c.BasicEffect.DirectionalLight1.DiffuseColor = DefaultValues.DirectionalLight1.DiffuseColor;
                        c.BasicEffect.DirectionalLight2.DiffuseColor = DefaultValues.DirectionalLight2.DiffuseColor;

                        c.BasicEffect.DirectionalLight0.SpecularColor = DefaultValues.DirectionalLight0.SpecularColor;
                        c.BasicEffect.DirectionalLight1.SpecularColor = DefaultValues.DirectionalLight1.SpecularColor;
                        c.BasicEffect.DirectionalLight2.SpecularColor = DefaultValues.DirectionalLight2.SpecularColor;

                        c.BasicEffect.DirectionalLight0.Direction = c.CameraRay.Direction;
                        c.BasicEffect.DirectionalLight1.Direction = c.CameraRayOrtho1;
                        c.BasicEffect.DirectionalLight2.Direction = c.CameraRayOrtho2;
                    }
                    c.BasicEffect.CurrentTechnique.Passes[0].Apply();
                    // Nothing is drawn unless the device is in normal state; the pass is applied
                    // again right before the draw call.
                    if (dev.GraphicsDeviceStatus == GraphicsDeviceStatus.Normal)
                    {
                        c.BasicEffect.CurrentTechnique.Passes[0].Apply();
                        dev.DrawUserIndexedPrimitives
                            (PrimitiveType.TriangleList, patchVertices, 0, patchVertices.Length, indexes, 0, nTri, VertexPositionColorNormal.VertexDeclaration);
                    }

                    patchVertices = null;
                    indexes = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disegna un trapezio
        /// </summary>
        /// <param name="Punto1">Punto 1</param>
        /// <param name="Punto2">Punto 2</param>
        /// <param name="Punto3">Punto 3</param>
        /// <param name="Punto4">Punto 4</param>
        /// <param name="Colore">Colore</param>
        public static void Draw(Vector3 Punto1, Vector3 Punto2, Vector3 Punto3, Vector3 Punto4, Color Colore, float Alpha = 1)
        {
            if(DontDraw) return;
            // The corners go to the uniform-colour path with the default Order, so they must
            // already be in the intended winding.
            Vector3[] pnts = new Vector3[] { Punto1, Punto2, Punto3, Punto4 };

            Draw(ref pnts, Colore, Alpha);
        }
        /// <summary>
        /// Disegna un triangolo
        /// </summary>
        /// <param name="Punto1">Punto 1</param>
        /// <param name="Punto2">Punto 2</param>
        /// <param name="Punto3">Punto 3</param>
        /// <param name="Colore">Colore</param>
        public static void Draw(Vector3 Punto1, Vector3 Punto2, Vector3 Punto3, Color Colore, float Alpha = 1)
        {
            if(DontDraw) return;
            // Three points pass through the uniform-colour path to the per-vertex Draw, with every
            // vertex in the same colour.
            Vector3[] pnts = new Vector3[] { Punto1, Punto2, Punto3 };

            Draw(ref pnts, Colore, Alpha);
        }

        /// <summary>
        /// Crea e restituisce una texture 2D con delle dimensioni specifiche
        /// </summary>
        /// <param name="NumRows">Numero di righe della texture</param>
        /// <param name="NumColumns">Numero di colonne della texture</param>
        /// <param name="Colors">Array di colori dei pixel della texture</param>
        /// <returns>La texture 2D creata</returns>
        public static Texture2D GetTexture2d(int NumRows, int NumColumns, Color[] Colors)
        {
            // The width is NumColumns and the height NumRows, with no mipmaps. Colors is read row
            // by row, so the pixel at row r, column c is Colors[r*NumColumns + c]. The texture
            // lives on the current camera's device and belongs to the caller.
            Texture2D texture = new Texture2D(Camera.current.dev, NumColumns, NumRows, false, SurfaceFormat.Color);
            texture.SetData(Colors);

            return texture;
        }
    }
}
