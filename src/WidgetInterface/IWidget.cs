/*
 * Declares a widget contract: build a response object from a DataSet, and extract Excel or PDF
 * content from a document stream.
 */
using System;
using System.Data;
using System.IO;

namespace WidgetInterface {
    /// <summary>
    /// A struct, so each copy holds its own Style and Workbook string pair.
    /// </summary>
    public struct ExcelChunk {
        public string Style { get; set; }
        public string Workbook { get; set; } 
    }

    public interface IWidget {
        Object GenerateResponse(DataSet ds);
        ExcelChunk GetExcelChunk(Stream document);
        Object GetPDFChunk(Stream document);
    }

}
