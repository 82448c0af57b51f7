/*
 * Loads two kinds of image used by the element-definition UI: an icon chosen by a purpose value,
 * and a raw graphics file. GetImage turns the purpose into a file name and reads it as an embedded
 * resource under Images/ in the WpfStyle assembly. ElementImageAsMemoryStream reads a loose file
 * from the ElementsDefineUIgraphics folder beside the executable into memory.
 */
using System;
using System.IO;
using System.Windows.Controls;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace ResourcesManager
{
    public class ElementDefineUIicons
    {
        const string _pathTextureDirectory = "Textures/";
        private const string _rootTemplate = "ElementDefineUI/";
        private const string _elementGraphicsPath = "ElementsDefineUIgraphics/";

        /// <summary>
        /// Returns null when ImageHelper.doGetImage fails to build the image, because that method
        /// logs the error and returns null.
        /// </summary>
        public Image GetImage(PurposeTypeEnum PurposeType) {
            string imageFileName = PurposeTypeManager.GetFileName(PurposeType);

            return ImageHelper.doGetImage("WpfStyle", "Images/" + imageFileName);
        }


        /// <summary>
        /// Returns null for an empty name, a missing file, or any exception; a null NomeFile throws
        /// inside the try and also returns null.
        /// </summary>
        public MemoryStream ElementImageAsMemoryStream(string NomeFile) {
            string st = AppDomain.CurrentDomain.BaseDirectory + "ElementsDefineUIgraphics\\";
            MemoryStream memStream = null;
            try {
                if (NomeFile.Length > 0) {
                    string image_file = NomeFile;
                    if (image_file.Length > 0) {
                        if (File.Exists(st + image_file)) {
                            memStream = new MemoryStream();
                            FileStream fs = new FileStream(st + "" + image_file, FileMode.Open, FileAccess.Read);
                            memStream.SetLength(fs.Length);
                            // The bytes go straight into the stream's buffer, so its Position
                            // stays at 0 and callers can read it without rewinding.
                            fs.Read(memStream.GetBuffer(), 0, (int)fs.Length);
                            memStream.Flush();
                            fs.Close();
                        } else {
                            return null;
                        }
                    } else {
                        return null;
                    }
                } else {
                    return null;
                }
            } catch {
                return null;
            }
            return memStream;
        }
    }

 }
