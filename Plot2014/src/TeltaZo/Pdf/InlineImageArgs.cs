namespace TeltaZo.Pdf.HtmlParser
{
    /// <summary>An image met in HTML text: the handler draws it and puts the picture in value.</summary>
    public class InlineImageArgs
    {
        public System.Drawing.Image value;
    }
}
