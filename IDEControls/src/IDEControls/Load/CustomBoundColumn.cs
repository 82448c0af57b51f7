/*
 * A DataGrid column that shows every cell, in view and edit mode alike, through a DataTemplate
 * found by the resource key TemplateName, whose content is bound to the row item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IDEcontrols.Load
{
    public class CustomBoundColumn : DataGridBoundColumn
    {
        public string TemplateName { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // Only the path of the column's Binding is reused, and the row item itself becomes the
            // source.
            var binding = new Binding(((Binding)Binding).Path.Path) { Source = dataItem };
            var contentControl = new ContentControl { ContentTemplate = (DataTemplate)cell.FindResource(TemplateName) };
            contentControl.SetBinding(ContentControl.ContentProperty, binding);
            return contentControl;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }
}
