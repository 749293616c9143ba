/*
 * Identifies one widget by namespace and class name and carries its data as a string.
 */
namespace ExportToPDF
{
    public class PDFWidget
    {
        public string Namespace;
        public string ClassName;

        public string WidgetData;
    }
}
