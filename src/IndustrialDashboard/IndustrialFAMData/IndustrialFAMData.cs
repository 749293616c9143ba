/*
 * Turns the first table of a DataSet into a widget holding a string grid. Row 0 of the grid holds
 * the column names, and each later row holds one record's trimmed cell values, with "&#" rewritten
 * to "&amp#". Building the widget from a DataSet, or calling GenerateResponse, fills it through
 * FillFAMData. The Excel hook returns an empty chunk and the PDF hook returns null.
 */
using System;
using WidgetInterface;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace IndustrialDashboard
{
    [Serializable]
    public class IndustrialFAMData : IWidget
    {
        public int columns { get; set; }
        public string[,] data { get; set; }
        public string message { get; set; }

        public IndustrialFAMData()
        {
        }

        public IndustrialFAMData(DataSet ds)
        {
            FillFAMData(ds);
        }

        public void FillFAMData(DataSet ds)
        {
            // Missing or empty input leaves columns at 0 and data at null.
            if (ds != null
                   && ds.Tables.Count > 0
                   && ds.Tables[0].Columns.Count > 0
                   && ds.Tables[0].Rows.Count > 0)
            {
                columns = ds.Tables[0].Columns.Count;
                data = toStringMatrix(ds.Tables[0]);
            }
        }

        private string[,] toStringMatrix(DataTable dt)
        {
            try
            {
                //Convert special character to unconverted value to avoid Load XML
                string strSource = "&#";
                string strTarget = "&amp#";
                Regex ampReg = new Regex(strSource);


                // The extra row holds the headers, so a table with 3 rows and 2 columns gives a
                // 4x2 array.
                string[,] arrStrings = new string[dt.Rows.Count + 1, dt.Columns.Count];
                int nRows = 0, nCols = 0;

                // Fill first (0th) row with column names
                foreach (DataColumn dc in dt.Columns)
                {
                    arrStrings[nRows, nCols++] = dc.ColumnName.Trim();
                }

                nRows++;

                // Fill rest of it
                foreach (DataRow dr in dt.Rows)
                {
                    nCols = 0;
                    // itemarray is an array of objects (distinct columns)
                    foreach (object o in dr.ItemArray)
                    {
                        // For example, "&#169;" becomes "&amp#169;". A DBNull cell becomes an
                        // empty string.
                        arrStrings[nRows, nCols] = ampReg.Replace(o.ToString().Trim(), strTarget);
                        nCols++;
                    }
                    nRows++;
                }

                return arrStrings;
            }
            catch
            {
                // Any exception discards the whole grid, so data ends up null even though columns
                // was already set.
                return null;
            }
        }

        public object GenerateResponse(DataSet ds)
        {
            return new IndustrialFAMData(ds);
        }

        public ExcelChunk GetExcelChunk(Stream document)
        {
            return new ExcelChunk();
        }
        public object GetPDFChunk(Stream document)
        {
            return null;
        }

    }
}
