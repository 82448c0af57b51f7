using System.IO;
using LanguageManager;
using Xunit;

namespace Histra.Tests.LanguageManager
{
    public class DictionaryReaderTests
    {
        private static DictionaryReader Load()
        {
            string path = Path.Combine(Path.GetTempPath(), "histra_dict_" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<Root><Dictionary lingua='en'><Main><Menu>" +
                "<key name='save'>Save<subkey name='tip'>Save the model<i>Ctrl+S</i></subkey></key>" +
                "</Menu></Main></Dictionary>" +
                "<Dictionary lingua='it'><Main><Menu><key name='save'>Salva</key></Menu></Main></Dictionary></Root>");
            DictionaryReader dr = DictionaryReader.GetInstance();
            dr.SetDictionary(path);
            dr.Module = "Main";
            dr.NodeIterator = "Menu";
            return dr;
        }

        [Fact]
        public void TranslatesKeyInCurrentLanguage()
        {
            DictionaryReader dr = Load();
            global::LanguageManager.Language.SetLanguage("it");
            Assert.Equal("Salva", dr.readKeyValue("save"));
            global::LanguageManager.Language.SetLanguage("en");
            Assert.Equal("Save", dr.readKeyValueIfHaveASubValue("save"));
            Assert.Equal(new object[] { "Save the model", "Ctrl+S" }, dr.readSubKeyValue("save", "tip", new string[0]).ToArray());
        }

        [Fact]
        public void MissingKeyGivesEmptyAndRecordsError()
        {
            DictionaryReader dr = Load();
            global::LanguageManager.Language.SetLanguage("en");
            Assert.Equal("", dr.readKeyValue("open"));
            Assert.NotEqual("", dr.LastMessageError);
            dr.readKeyValue("save");
            Assert.Equal("", dr.LastMessageError);
        }

        [Fact]
        public void SubKeyPermissionComesOnlyFromTheNamedKey()
        {
            string path = Path.Combine(Path.GetTempPath(), "histra_dict_" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<Root><key name='open' canIUse='true'/>" +
                "<key name='save' canIUse='true'><subkey name='tip' canIUse='true'/></key></Root>");
            DictionaryReader dr = DictionaryReader.GetInstance();
            dr.SetDictionary(path);
            Assert.False(dr.GetCanIUseValueFromSubKey("open", "tip"));
            Assert.True(dr.GetCanIUseValueFromSubKey("save", "tip"));
        }

        [Fact]
        public void MissingWindowDictionaryGivesNotFoundText()
        {
            Assert.Null(global::LanguageManager.Language.GetFromDictionary("NoSuchWindow", "Btn", retNull: true));
            Assert.StartsWith("(Err1)String not found:NoSuchWindow", global::LanguageManager.Language.GetMsg("NoSuchWindow", "Btn"));
        }
    }
}
