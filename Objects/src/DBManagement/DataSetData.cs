/*
 * Converts a System.Data.DataSet into a plain description of its tables and columns plus its XML
 * data, and back again. FromDataSet records per-column editing hints and stores the DataSet's XML
 * in DataXML. ToDataSet reloads that XML into a new DataSet, then sets each row's state from an
 * optional RowState attribute on the matching element. ToDataSet never reads the Tables metadata,
 * so only DataXML carries data and row states across.
 */
namespace DBManagement {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Per-column hints built in FromDataSet. ColumnTitle starts equal to ColumnName, and
    /// DisplayIndex is -1 for Guid columns and 0 otherwise.
    /// </summary>
    public class DataColumnInfo {
        public string ColumnName { get; set; }
        public string ColumnTitle { get; set; }
        public string DataTypeName { get; set; }
        public bool IsRequired { get; set; }
        public bool IsKey { get; set; }
        public bool IsReadOnly { get; set; }
        public int DisplayIndex { get; set; }
        public string EditControlType { get; set; }
        public int MaxLength { get; set; }
    }

    public class DataTableInfo {
        public string TableName { get; set; }
        public ObservableCollection<DataColumnInfo> Columns { get; set; }
    }

    public class DataSetData {
        public ObservableCollection<DataTableInfo> Tables { get; set; }
        public string DataXML { get; set; }


        public static DataSetData FromDataSet(System.Data.DataSet ds) {
            DataSetData res = new DataSetData();
            res.Tables = new ObservableCollection<DataTableInfo>();
            foreach(DataTable dtDataSet in ds.Tables) {
                DataTableInfo dtData = new DataTableInfo() { TableName = dtDataSet.TableName };
                res.Tables.Add(dtData);
                dtData.Columns = new ObservableCollection<DataColumnInfo>();
                foreach(DataColumn dcDataTable in dtDataSet.Columns) {
                    // A unique column counts as a key and is also marked read-only. IsRequired is
                    // the inverse of AllowDBNull, and MaxLength keeps DataColumn's -1 when no
                    // limit is set.
                    DataColumnInfo dcData = new DataColumnInfo() {
                        ColumnName = dcDataTable.ColumnName,
                        ColumnTitle = dcDataTable.ColumnName,
                        DataTypeName = dcDataTable.DataType.FullName,
                        MaxLength = dcDataTable.MaxLength,
                        IsKey = dcDataTable.Unique,
                        IsReadOnly = dcDataTable.Unique || dcDataTable.ReadOnly,
                        IsRequired = !dcDataTable.AllowDBNull
                    };
                    // Guid columns are forced read-only and given DisplayIndex -1, whatever their
                    // Unique or ReadOnly flags say.
                    if(dcDataTable.DataType == typeof(Guid)) {
                        dcData.IsReadOnly = true;
                        dcData.DisplayIndex = -1;
                    }
                    dtData.Columns.Add(dcData);
                }
            }
            // GetXml writes the data without a schema, so column types are not in DataXML and
            // ReadXml in ToDataSet has to infer them.
            res.DataXML = ds.GetXml();
            return res;
        }

        public static System.Data.DataSet ToDataSet(DataSetData dsd) {
            System.Data.DataSet res = new System.Data.DataSet();
            XmlTextReader xmlSR = new XmlTextReader(new System.IO.MemoryStream(new UTF8Encoding().GetBytes(dsd.DataXML)));
            // DTD processing is prohibited and no resolver is set, so a document containing a DTD
            // raises an exception instead of being read.
            xmlSR.DtdProcessing = DtdProcessing.Prohibit;
            xmlSR.XmlResolver = null;
            res.ReadXml(xmlSR);

            XDocument xdoc = XDocument.Parse(dsd.DataXML);
            foreach (System.Data.DataTable dt in res.Tables) {
                // Elements are matched to rows by position, so the nth element named after the
                // table sets the state of row n; an element without a RowState attribute, as
                // FromDataSet writes them, leaves its row Unchanged.
                IEnumerable<XElement> lxe = xdoc.Descendants(dt.TableName).Select(row => row);
                int iRow = 0;
                foreach (XElement xe in lxe) {
                    DataRowState rs = (DataRowState)Enum.Parse(typeof(DataRowState), (string)xe.Attribute("RowState") ?? nameof(DataRowState.Unchanged));
                    
                    var dr = dt.Rows[iRow];
                    // AcceptChanges first puts the row in the Unchanged state, which SetAdded and
                    // SetModified require or they throw InvalidOperationException. A RowState
                    // value that is not a DataRowState name makes Enum.Parse throw, and more
                    // elements than rows make the Rows indexer throw.
                    dr.AcceptChanges();
                    if (rs == DataRowState.Deleted)
                        dr.Delete();
                    else if (rs == DataRowState.Added)
                        dr.SetAdded();
                    else if (rs == DataRowState.Modified)
                        dr.SetModified();
                    iRow++;
                }
            }
            return res;
        }
    }
}
