/*
 * Holds an output file name and four nullable page margins.
 */
namespace ExportToPDF
{
    public struct PDFDocumentAttributes
    {
        public string FileName;
        public double? MarginTop;
        public double? MarginLeft;
        public double? MarginBottom;
        public double? MarginRight;
    }
}
