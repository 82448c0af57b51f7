using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExcelLibrary.Excel;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.ExcelLibrary
{
    public class ExcelManagerTests
    {
        static string NewFile() => Path.Combine(Path.GetTempPath(), "histra_xl_" + Guid.NewGuid().ToString("N") + ".xlsx");

        [Fact]
        public void WrittenSheet_ReadsBackWithValues()
        {
            string path = NewFile();
            var headers = new List<ExcelHeader> { new ExcelHeader("Node"), new ExcelHeader("X") };
            var xl = new ExcelManager();
            xl.OpenConnection(path, ExtensionFilesEnum.xlsx);
            xl.NewSheet("Nodes", headers);
            xl.InsertDataInCurrentSheet(new List<object> { "N1", 1.23456 }, 2);
            xl.InsertDataInCurrentSheet(new List<object> { null, 7.5f });
            xl.InsertDataInCurrentSheet(new List<object> { "too short" });
            xl.CloseConnection();

            var data = ExcelManager.readXLS(path, "Nodes");
            Assert.Equal(3, data.numRows);
            Assert.Equal(new object[] { "Node", "X" }, data.row(0));
            Assert.Equal(new object[] { "N1", 1.23f }, data.row(1));
            Assert.Equal(new object[] { "-", 7.5f }, data.row(2));
            Assert.Null(ExcelManager.readXLS(path, "Missing"));
        }

        [Fact]
        public void TextCellWithDotDecimals_ReadsAsSameNumberUnderCommaCulture()
        {
            string path = NewFile();
            var xl = new ExcelManager();
            xl.OpenConnection(path, ExtensionFilesEnum.xlsx);
            xl.NewSheet("Loads", new List<ExcelHeader> { new ExcelHeader("Text"), new ExcelHeader("Number") });
            xl.InsertDataInCurrentSheet(new List<object> { "3.5", 2.25 });
            xl.CloseConnection();

            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("it-IT");
                Assert.Equal(new object[] { 3.5f, 2.25f }, ExcelManager.readXLS(path, "Loads").row(1));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void NewSheet_WithInvalidName_FallsBackToNumberedTab()
        {
            var xl = new ExcelManager();
            xl.OpenConnection(NewFile(), ExtensionFilesEnum.xlsx);
            xl.NewSheet("'Data'", new List<ExcelHeader> { new ExcelHeader("A") });
            Assert.True(xl.ContainsSheetName("Tab_1"));
        }

        [Fact]
        public void CloseConnection_WithoutSheets_LeavesExistingFile()
        {
            string path = NewFile();
            File.WriteAllText(path, "old");
            var xl = new ExcelManager();
            xl.OpenConnection(path, ExtensionFilesEnum.xlsx);
            xl.CloseConnection();
            Assert.Equal("old", File.ReadAllText(path));
        }
    }
}
