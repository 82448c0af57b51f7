using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace ReportBase
{
    /// <summary>
    /// A report made from a Word (.docx) template. Parse walks the template's body:
    /// <list type="bullet">
    /// <item>a paragraph holding only <c>&lt;$if COND$&gt;</c> (or <c>&lt;$if !COND$&gt;</c>) opens a block kept
    /// only when OnCondition(COND) is true (false when negated); <c>&lt;$endif$&gt;</c> closes it;</item>
    /// <item>a paragraph holding only <c>&lt;$Name$&gt;</c>, where Name is a parameterless method of the report
    /// returning a Table, an Image or a sequence of them, is replaced by what the method returns
    /// (nothing for null);</item>
    /// <item>any other <c>&lt;$name$&gt;</c> is replaced by OnVariable(name) (a null answer leaves the marker
    /// when debug is on, and nothing otherwise).</item>
    /// </list>
    /// The result is written with SaveWord (.docx) or SavePdf; ReportMerger joins several reports.
    /// </summary>
    public abstract class ReportBase
    {
        public enum OutputType { htm, Word, Pdf, DocxAndPdf }

        public const string StartSymbol = "<$";
        public const string EndSymbol = "$>";

        private static readonly Regex MarkerRegex = new Regex(@"<\$\s*([^$<>]+?)\s*\$>");
        private static readonly Regex IfRegex = new Regex(@"^<\$\s*if\s*[: ]\s*(!?)\s*([^$<>]+?)\s*\$>$", RegexOptions.IgnoreCase);
        private static readonly Regex EndIfRegex = new Regex(@"^<\$\s*endif\s*\$>$", RegexOptions.IgnoreCase);

        private byte[] templateBytes;
        private string templatePath;
        /// <summary>
        /// The parsed content, in order: OpenXml elements of the template (with their variables
        /// replaced), Table and Image objects.
        /// </summary>
        internal readonly List<object> blocks = new List<object>();
        private bool parsed;

        protected ReportBase(string template)
        {
            if (template != null)
                Load(template);
        }

        protected virtual bool debug => false;

        public virtual OutputType outputType => OutputType.Word;

        public string TemplatePath => templatePath;

        internal byte[] TemplateBytes => templateBytes;

        public bool IsParsed => parsed;

        protected virtual void OnProgress(int paragraphIndex) { }

        protected virtual string OnVariable(string name) => null;

        protected virtual bool OnCondition(string condition) => false;

        /// <summary>
        /// Text of a number written in a column with a unit; by default the number as it is.
        /// </summary>
        protected virtual string OnConvert(double value, object unit) => value.ToString();

        internal string ConvertValue(double value, object unit) => OnConvert(value, unit);

        /// <summary>
        /// Reads the template; a missing file throws FileNotFoundException.
        /// </summary>
        public void Load(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));
            templatePath = path;
            templateBytes = File.ReadAllBytes(path);
            parsed = false;
            blocks.Clear();
        }

        /// <summary>
        /// Fills the template. Without a loaded template there is nothing to report and it throws
        /// InvalidOperationException.
        /// </summary>
        public void Parse()
        {
            if (templateBytes == null)
                throw new InvalidOperationException("No report template loaded: nothing to report.");
            blocks.Clear();
            using (var ms = new MemoryStream())
            {
                ms.Write(templateBytes, 0, templateBytes.Length);
                using (var doc = WordprocessingDocument.Open(ms, false))
                {
                    var body = doc.MainDocumentPart.Document.Body;
                    // Each entry of the stack says whether the enclosing block is kept.
                    var keep = new Stack<bool>();
                    int index = 0;
                    foreach (var element in body.ChildElements)
                    {
                        OnProgress(index++);
                        if (element is W.SectionProperties)
                            continue;
                        bool kept = keep.Count == 0 || keep.Peek();
                        string text = element is W.Paragraph ? element.InnerText.Trim() : null;
                        if (text != null)
                        {
                            Match mIf = IfRegex.Match(text);
                            if (mIf.Success)
                            {
                                bool cond = kept && (OnCondition(mIf.Groups[2].Value) ^ (mIf.Groups[1].Value == "!"));
                                keep.Push(cond);
                                continue;
                            }
                            if (EndIfRegex.IsMatch(text))
                            {
                                if (keep.Count > 0)
                                    keep.Pop();
                                continue;
                            }
                        }
                        if (!kept)
                            continue;
                        if (text != null)
                        {
                            Match m = MarkerRegex.Match(text);
                            if (m.Success && m.Index == 0 && m.Length == text.Length && TryInvokeContent(m.Groups[1].Value))
                                continue;
                        }
                        var clone = element.CloneNode(true);
                        ReplaceVariables(clone);
                        blocks.Add(clone);
                    }
                }
            }
            parsed = true;
        }

        /// <summary>
        /// Calls the report's parameterless method of that name when it gives tables or images, and
        /// adds what it gives; false when there is no such method.
        /// </summary>
        private bool TryInvokeContent(string name)
        {
            MethodInfo method = null;
            for (Type t = GetType(); t != null && method == null; t = t.BaseType)
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (method == null)
                return false;
            Type rt = method.ReturnType;
            if (!(typeof(Table).IsAssignableFrom(rt) || typeof(Image).IsAssignableFrom(rt) || typeof(IEnumerable<Table>).IsAssignableFrom(rt) || typeof(IEnumerable<Image>).IsAssignableFrom(rt)))
                return false;
            object result;
            try
            {
                result = method.Invoke(this, null);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                throw new InvalidOperationException("Report item " + name + ": " + ex.InnerException.Message, ex.InnerException);
            }
            if (result is Table || result is Image)
                blocks.Add(result);
            else if (result is IEnumerable seq)
                foreach (var item in seq)
                    if (item != null)
                        blocks.Add(item);
            return true;
        }

        /// <summary>
        /// Replaces the markers of each paragraph in the element. A paragraph's runs are joined
        /// into its first run when it holds a marker, since Word may split a marker over runs.
        /// </summary>
        private void ReplaceVariables(OpenXmlElement element)
        {
            var paragraphs = element is W.Paragraph p0 ? new List<W.Paragraph> { p0 } : element.Descendants<W.Paragraph>().ToList();
            foreach (var p in paragraphs)
            {
                var texts = p.Descendants<W.Text>().ToList();
                if (texts.Count == 0)
                    continue;
                string all = string.Concat(texts.Select(t => t.Text));
                if (!all.Contains(StartSymbol))
                    continue;
                string replaced = MarkerRegex.Replace(all, m =>
                {
                    string v = OnVariable(m.Groups[1].Value);
                    if (v == null)
                        return debug ? m.Value : "";
                    return v;
                });
                texts[0].Text = replaced;
                texts[0].Space = SpaceProcessingModeValues.Preserve;
                for (int i = 1; i < texts.Count; i++)
                    texts[i].Remove();
            }
        }

        /// <summary>
        /// Writes the parsed report as a Word document.
        /// </summary>
        public void SaveWord(string fileName)
        {
            using (var merger = new ReportMerger())
            {
                merger.AppendReport(this);
                merger.SaveWord(fileName);
            }
        }

        /// <summary>
        /// Writes the parsed report as a PDF document.
        /// </summary>
        public void SavePdf(string fileName)
        {
            using (var merger = new ReportMerger())
            {
                merger.AppendReport(this);
                merger.SavePdf(fileName);
            }
        }
    }
}
