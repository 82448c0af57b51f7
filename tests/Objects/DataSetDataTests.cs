using System.Data;
using DBManagement;
using Xunit;

namespace Histra.Tests.ModelFiles
{
    /// <summary>
    /// DataSetData packs a DataSet into its column details and XML (FromDataSet) and rebuilds it
    /// from them (ToDataSet).
    /// </summary>
    public class DataSetDataTests
    {
        [Fact]
        public void DataSetPackedByFromDataSetIsRebuiltByToDataSet()
        {
            var ds = new DataSet("Model");
            DataTable nodes = ds.Tables.Add("Node");
            nodes.Columns.Add("Name", typeof(string));
            nodes.Rows.Add("N1");
            nodes.Rows.Add("N2");
            ds.AcceptChanges();

            DataSet back = DataSetData.ToDataSet(DataSetData.FromDataSet(ds));

            DataTable b = back.Tables["Node"];
            Assert.Equal(new[] { "N1", "N2" }, new[] { b.Rows[0]["Name"], b.Rows[1]["Name"] });
            Assert.Equal(DataRowState.Unchanged, b.Rows[1].RowState);
        }
    }
}
