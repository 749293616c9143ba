/*
 * Groups document-level attributes with the list of widgets to export.
 */
using System.Collections.Generic;

namespace ExportToPDF
{
    public struct PDFParameters
    {
        public PDFDocumentAttributes DocAttributes;

        public List<PDFWidget> Widgets;
    }
}
