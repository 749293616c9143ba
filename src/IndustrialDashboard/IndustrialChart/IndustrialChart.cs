/*
 * Turns a DataSet into a name-keyed model of row dictionaries for a dashboard widget. Table 0 is
 * read as metadata whose rows pair a table index with a name. FillIndustrialChart first loads
 * these pairs into link, then converts each referenced table into a list of column-name-to-value
 * dictionaries and stores it in ModelData under that name. Errors in each step are logged under
 * strSource and swallowed, so a failed fill can leave ModelData partly filled instead of throwing.
 * Excel and PDF export are not provided.
 */
using System;
using System.Data;
using System.Collections.Generic;

using WidgetInterface;

namespace IndustrialDashboard
{
    [Serializable()]
    public class IndustrialChart : IWidget
    {
        public IndustrialChart()
        {
            Logger.Info(strSource, "Initializing");
            ModelData = new Dictionary<string, List<Dictionary<string, object>>>();
        }

        /// <summary>
        /// Fills ModelData at once, which lets GenerateResponse return a model that is ready to
        /// use.
        /// </summary>
        public IndustrialChart(DataSet ds)
        {
            Logger.Info(strSource, "Initializing");
            ModelData = new Dictionary<string, List<Dictionary<string, object>>>();
            FillIndustrialChart(ds);
        }

        /// <summary>
        /// A null DataSet leaves ModelData empty and logs nothing. For example, a metadata row (2,
        /// "Pressure") makes ds.Tables[2] the list stored at ModelData["Pressure"].
        /// </summary>
        public void FillIndustrialChart(DataSet ds)
        {
            try
            {
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        // link is passed by ref so FillLinkDictionary can create it while it is
                        // still null.
                        FillLinkDictionary(ds.Tables[0], ref link);

                        foreach (KeyValuePair<int, string> row in link)
                        {
                            FillStructObject(ds.Tables[row.Key], row.Value, ref ModelData);
                        }
                    }
                    else
                    {
                        Logger.Warn(strSource, "Metada is required.");
                        // The handler in this same method catches this exception, so callers only
                        // see the log entries.
                        throw new NotImplementedException("Metada is required.");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(strSource, "", ex);
                Logger.Error(strSource, "", ex);
            }
        }

        #region Utilities

        /// <summary>
        /// Column 0 of each metadata row is converted to the table index and column 1 to the name.
        /// A duplicate index makes Add throw, which ends the loop but keeps the links read so far.
        /// </summary>
        private void FillLinkDictionary(DataTable dt, ref Dictionary<int,string> links)
        {
            try
            {
                if (links == null)
                {
                    // links is the link field passed by ref, so assigning link here also gives
                    // links its new dictionary.
                    link = new Dictionary<int, string>();
                }
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        links.Add(Convert.ToInt32 (row.ItemArray[0]), Convert.ToString (row.ItemArray[1]));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(strSource, "", ex);
                Logger.Error(strSource, "", ex);
            }
        }

        /// <summary>
        /// Builds one dictionary per row, keyed by column name. A null table is still recorded
        /// under its name, with a null value. If the name is already in modelData, Add throws and
        /// the table is left out.
        /// </summary>
        private void FillStructObject(DataTable dt, string name, ref Dictionary<string, List<Dictionary<string, object>>> modelData)
        {
            try
            {
                List<Dictionary<string, object>> tableStruct = new List<Dictionary<string, object>>();
                if (dt != null)
                {
                    List<string> columnHeaderNames = new List<string>();

                    foreach (DataColumn dc in dt.Columns)
                    {
                        columnHeaderNames.Add(dc.ColumnName);
                    }

                    Dictionary<string, object> rowStruct;
                    foreach (DataRow row in dt.Rows)
                    {
                        rowStruct = new Dictionary<string, object>();

                        // ItemArray holds one value per column in column order, so index i matches
                        // columnHeaderNames[i].
                        for (int i = 0; i < row.ItemArray.Length; i++)
                        {
                            rowStruct.Add(columnHeaderNames[i], row.ItemArray[i]);
                        }

                        tableStruct.Add(rowStruct);
                    }
                    modelData.Add(name, tableStruct);
                }
                else
                {
                    modelData.Add(name, null);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(strSource, "", ex);
                Logger.Error(strSource, "", ex);
            }
        }

        #endregion
        #region IWidget Members

        /// <summary>
        /// Returns a new filled instance and leaves this instance's ModelData unchanged.
        /// </summary>
        public object GenerateResponse(DataSet ds)
        {
            return new IndustrialChart(ds);
        }

        public ExcelChunk GetExcelChunk(System.IO.Stream document)
        {
            Logger.Warn(strSource, "GetExcelChunk() [NotImplementedException]");
            throw new NotImplementedException();
        }

        public object GetPDFChunk(System.IO.Stream document)
        {
            Logger.Warn(strSource, "GetPDFChunk() [NotImplementedException]");
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Map from table index to name, read from table 0. It is created on the first fill and
        /// kept for later fills.
        /// </summary>
        private Dictionary<int, string> link;
        public Dictionary<string, List<Dictionary<string, object>>> ModelData;
        private string strSource = "ID_Chart";
        private string Message = "";
    }
}
