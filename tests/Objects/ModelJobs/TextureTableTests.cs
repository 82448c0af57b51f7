using System;
using System.IO;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework.Graphics;
using Objects;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.ModelJobs
{
    /// <summary>
    /// Edit > Textures and the model view on a new model: the session's dbo.Texture (copied from the
    /// wizard's default folder), the picture its row names in the Textures folder beside the
    /// program, and the texture a material takes through its IdTexture.
    /// </summary>
    [Collection("Model")]
    public class TextureTableTests
    {
        [Fact]
        public void NewModelHoldsTextureOneAndItsPicture()
        {
            Logger.CreateInstance(Path.Combine(Path.GetTempPath(), "histra_texture_log.txt"));
            Logger.ShowMessage = false;
            var model = NewModelTests.NewModel(WizardEnum.Empty, out string session);
            try
            {
                var db = new global::DBModelManager.dbModelManager();
                TextureF texture = Assert.Single(db.GetTextures(session), t => t.Key == 1);
                Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Textures", texture.FileName)));
                // Two closes of the window save the renamed list twice: one row comes back, renamed.
                texture.Name = "brick";
                texture.ScaleFactor = 2.5f;
                db.SaveTextures(session, new System.Collections.Generic.List<TextureF> { texture });
                db.SaveTextures(session, new System.Collections.Generic.List<TextureF> { texture });
                TextureF saved = Assert.Single(db.GetTextures(session));
                Assert.Equal(("brick", 2.5f), (saved.Name, saved.ScaleFactor));
                model.Collections.Templates[1].IdTexture = 1;
                var dev = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.HiDef,
                    new PresentationParameters { BackBufferWidth = 400, BackBufferHeight = 300 });
                db.UpdateTextureCollection(session, model.Collections, dev);
                Assert.Equal(new[] { 1 }, model.Collections.Textures.Collection.Keys);
                Assert.Equal("brick", model.Collections.Textures.Collection[1].Name);
            }
            finally { Directory.Delete(session, true); }
        }
    }
}
