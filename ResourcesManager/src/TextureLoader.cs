using System;
using System.IO;
using System.Drawing;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Windows;
using System.Windows.Controls;
using UtilityLibrary;
using EventLoggerAndDebug;




namespace ResourcesManager
{
    public static class TextureLoader
    {
        static string _pathTextureDirectory = "";
        static string _rootTemplate = "Template/";

        public static string PathTextureDirectory {
            get { return _pathTextureDirectory; }
            set { _pathTextureDirectory = value; }
        }

        /// <summary>
        /// This overwrites the static _rootTemplate with "Textures/", which changes it for every
        /// later caller.
        /// </summary>
        public static Texture2D GetTexture(GraphicsDevice dev, int id) {
            _rootTemplate = "Textures/";

            string textureNode = "TextureCa01/";
            string fn = "Resource.xml";
          

            string image_file = XmlReaderUtility.ReadXMLvaluetag(_rootTemplate + textureNode + "file", fn);
            Int16 larg = Convert.ToInt16(XmlReaderUtility.ReadXMLvaluetag(_rootTemplate + textureNode + "width", fn));
            int alt = Convert.ToInt16(XmlReaderUtility.ReadXMLvaluetag(_rootTemplate + textureNode + "height", fn));
            // A type other than PNG, JPG or BMP writes nothing to memStream, and FromStream then
            // fails on the empty stream.
            string type = XmlReaderUtility.ReadXMLvaluetag(_rootTemplate + textureNode + "/type", fn);

            using (System.Drawing.Image im = System.Drawing.Image.FromFile(image_file))
            // The new bitmap copies the pixels of im, scaled to the size from the XML.
            using (System.Drawing.Bitmap bitm = new System.Drawing.Bitmap(im, larg, alt)) {
           
            MemoryStream memStream = new MemoryStream();

            switch (type) {
                case "PNG":
                    bitm.Save(memStream, System.Drawing.Imaging.ImageFormat.Png);
                    break;
                case "JPG":
                    bitm.Save(memStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                    break;
                case "BMP":
                    bitm.Save(memStream, System.Drawing.Imaging.ImageFormat.Bmp);
                    break;
            }

            // The stream is rewound so FromStream reads from the first byte, not from the end left
            // by Save.
            memStream.Position = 0;
            return Texture2D.FromStream(dev, memStream);
            }
        }

        /// <summary>
        /// Any failure, such as a missing file or a bad image, is logged and returns null.
        /// </summary>
        public static Texture2D GetTextureFor3D(GraphicsDevice dev, string FileName) {
            string image_file = AppDomain.CurrentDomain.BaseDirectory + "Textures\\" + FileName;
            Texture2D t = null;
            try {
                FileInfo fi = new FileInfo(image_file);
                string type = fi.Extension.ToUpper().Replace(".", "");
                    // create an instance of Bitmap class
                    // and pass the image file to load
                    using (Bitmap images = new Bitmap(image_file)) {
                    // declare int variables to store the 
                    // height and width of the image

                    int height;
                    int width;

                    // store the width and height to respective variables
                    width = images.Width;
                    height = images.Height;
                    // create an instance Texture2D class of the same width and height enter to the Bitmap
                    Microsoft.Xna.Framework.Graphics.Texture2D tex2d;
                    tex2d = new Microsoft.Xna.Framework.Graphics.Texture2D(dev, width, height, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color);

                    // declares (alloc memory of size of image height and width) an array of Color class 
                    Microsoft.Xna.Framework.Color[] ar_color = new Microsoft.Xna.Framework.Color[width * height];

                    // This is to get individual pixel color
                    for (int i = 0; i < images.Height; i++) {
                        // Pixels are copied row by row. Index i * Width + j is the row-major order
                        // that SetData expects: at width 4, pixel (x=1, y=2) goes to index 9.
                        for (int j = 0; j < images.Width; j++) {
                            // store the pixel color to variables
                            System.Drawing.Color t1 = images.GetPixel(j, i);
                            // set the Color Array
                            ar_color[i * images.Width + j] = new Microsoft.Xna.Framework.Color(t1.R, t1.G, t1.B, t1.A);
                        }
                    }
                    // Let's assign the imageColor to Texture2D
                    tex2d.SetData<Microsoft.Xna.Framework.Color>(ar_color);
                    return tex2d;
                    }
                 }
                catch(Exception ff) {
                Logger.Log(ff, DebugLevel.Error);
            }
            return t;
        }
        
        #region textureUtils

        /// <summary>
        /// Copies the file in only when no file of that name exists yet. An existing texture is
        /// never overwritten, and false is returned instead.
        /// </summary>
        public static bool AddTexture(string pathOld,string nomeTexture) {
            _pathTextureDirectory = AppDomain.CurrentDomain.BaseDirectory + "Textures\\";
            string st = _pathTextureDirectory + nomeTexture;
            bool Added = false;
            if (!File.Exists(st)) {
                System.IO.File.Copy(pathOld, st);
                Added = true;
            } else {
                Added = false;
            }
            return Added;
        }

        /// <summary>
        /// Returns null, and leaves fileStream null, when the file cannot be opened. On success,
        /// the caller owns both the reader and fileStream and must close them.
        /// </summary>
        public static BinaryReader GetImageFile(string filename, out FileStream fileStream) {
            _pathTextureDirectory = AppDomain.CurrentDomain.BaseDirectory + "Textures\\";

            BinaryReader reader = null;
            fileStream = null;
            try {
              fileStream = new FileStream(_pathTextureDirectory + filename, FileMode.Open, FileAccess.Read);
              reader = new BinaryReader(fileStream);
            } catch (Exception) {
                // file does not exist.. not a problem.
            }
            return reader;
        }
        #endregion
    }
}
