/*
 * Flattens a DataSet into a grid payload and turns such a payload back into SpreadsheetML table
 * markup for an Excel export. FillIndustrialGrid takes the first table into a string matrix whose
 * first row holds the column names, sets the column count, and turns an optional second table into
 * a list of name-to-value dictionaries. GetExcelChunk works only from the JSON stream it is given,
 * not from the instance's properties. It builds a fixed block of named styles, then reads
 * "columns" and a flat "matrix" list whose first `columns` entries are headers. Markers inside
 * those header strings (such as !nx, !he, !ac, !al, !ar, @) control column visibility, cell styles
 * and a two-row merged header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Web.UI.HtmlControls;
using WidgetInterface;

namespace IndustrialDashboard
{
    [Serializable]
    public class IndustrialGrid : IWidget
    {
        /// <summary>
        /// Number of columns in the source table; the matrix has this many columns.
        /// </summary>
        public int columns { get; set; }
        /// <summary>
        /// Row 0 holds trimmed column names and rows 1..n hold cell text, so a table with 2 rows
        /// and 3 columns gives a 3 by 3 matrix.
        /// </summary>
        public string[,] matrix { get; set; }
        /// <summary>
        /// One dictionary per row of the DataSet's second table, keyed by column name; null when
        /// the DataSet has only one table.
        /// </summary>
        public List<Dictionary<string, object>> metadata { get; set; }
        /// <summary>
        /// Carried with the widget state; nothing in this class assigns it.
        /// </summary>
        public string message { get; set; }

#pragma warning disable
        private String MsgLog = "";
#pragma warning restore

        /// <summary>
        /// Leaves every property at its default, including a null matrix; GenerateResponse and
        /// GetExcelChunk still work on such an instance because neither reads its properties.
        /// </summary>
        public IndustrialGrid()
        {
        }

        /// <summary>
        /// Fills the properties at once and so throws the same UserException cases as
        /// FillIndustrialGrid.
        /// </summary>
        public IndustrialGrid(DataSet ds)
        {
            FillIndustrialGrid(ds);
        }

        /// <summary>
        /// Checks the DataSet from the outside in (null, no tables, empty first table) and throws a
        /// UserException at the first failed check, so properties are only set when the first table
        /// has at least one column and one row. Tables after the second are ignored.
        /// </summary>
        public void FillIndustrialGrid(DataSet ds)
        {
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Columns.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        this.columns = ds.Tables[0].Columns.Count;
                        // The matrix is built before metadata, so a conversion failure here leaves
                        // metadata at its earlier value.
                        this.matrix = toStringMatrix(ds.Tables[0]);
                        if (ds.Tables.Count > 1)
                        {
                            // The second table is kept as raw objects, not strings, unlike the
                            // first.
                            this.metadata = GetNormalizedRows(ds.Tables[1]);
                        }
                        else
                        {
                            this.metadata = null;
                        }
                    }
                    else
                    {
                        throw new UserException("The data table has no tables columns or tables rows");
                    }
                }
                else
                {
                    throw new UserException("The dbo's data has no data tables");
                }
            }
            else
            {
                throw new UserException("The data set is null");
            }
        }

        public string GetMessageLog
        {
            // Returns MsgLog, which starts as an empty string.
            get { return MsgLog; }
        }

        /// <summary>
        /// Converts a table to text, reserving row 0 for the column names, and rewrites every
        /// "&amp;#" in a value as "&amp;amp#". A FormatException becomes a UserException; any other
        /// failure is rethrown as a plain Exception that keeps only the message.
        /// </summary>
        private string[,] toStringMatrix(DataTable dt)
        {
            try
            {
                string ampPattern = @"&#";
                string ampReplace = @"&amp#";
                Regex ampReg = new Regex(ampPattern);

                // One extra row for the header line.
                string[,] toStringMatrix = new string[dt.Rows.Count + 1, dt.Columns.Count];
                int index = 0; //Rows Index
                int index2 = 0; //Columns Index

                foreach (DataColumn column in dt.Columns)
                {
                    // index2 advances after each name, so column names fill row 0 from left to
                    // right.
                    toStringMatrix[index, index2++] = column.ColumnName.Trim();
                }
                // Moves past the header row so data starts at row 1.
                index++;

                foreach (DataRow r in dt.Rows)
                {
                    // Column position restarts for each data row.
                    index2 = 0;
                    foreach (object o in r.ItemArray)
                    {
                        // The exact type name is compared, so only double gets invariant
                        // formatting; float, decimal and dates fall to the general branch and use
                        // the current culture.
                        if (o.GetType().ToString() == "System.Double")
                        {
                            double nVal = (double)o;
                            // Invariant formatting keeps a dot as the decimal separator, so 3.5 is
                            // written "3.5" whatever the server culture.
                            toStringMatrix[index, index2] = ampReg.Replace(nVal.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat), ampReplace);
                            index2++;
                        }
                        else
                        {
                            // A DBNull value yields an empty string here.
                            toStringMatrix[index, index2] = ampReg.Replace(o.ToString().Trim(), ampReplace);
                            index2++;
                        }
                    }
                    index++;
                }

                return toStringMatrix;
            }
            catch (FormatException ex)
            {
                throw new UserException("The Industrial Grid's Matrix has not the correct format. Error: " + ex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("The Industrial Grid's Matrix has not the correct format. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies each row into a dictionary of column name to raw value; dt.Select() with no
        /// filter returns all rows. Error wrapping follows the same pattern as toStringMatrix.
        /// </summary>
        private List<Dictionary<string, object>> GetNormalizedRows(DataTable dt)
        {
            try
            {
                List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                Array.ForEach(dt.Select(), row =>
                {
                    Dictionary<string, object> normalizedRow = new Dictionary<string, object>();
                    foreach (DataColumn col in dt.Columns)
                    {
                        normalizedRow.Add(col.ColumnName, row[col]);
                    }
                    rows.Add(normalizedRow);
                });

                return rows;
            }
            catch (FormatException ex)
            {
                throw new UserException("Problems getting normalized rows. Error: " + ex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("Problems getting normalized rows. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Generates the response
        /// </summary>
        public object GenerateResponse(DataSet ds)
        {
            // Returns a fresh instance built from the DataSet and leaves this one unchanged.
            return new IndustrialGrid(ds);
        }

        /// <summary>
        /// Get the Excel chunk
        /// </summary>
        public ExcelChunk GetExcelChunk(System.IO.Stream document)
        {
            // The chunk gets its Style before any parsing, so it carries the styles even when the
            // table cannot be built.
            ExcelChunk newExcelChunk = new ExcelChunk();
            StringBuilder Style = new StringBuilder();
            // Every style below uses this font name and iFontSize.
            String sFontName = "Calibri";
            int iFontSize = 11;

            // The cell code further down selects these styles by their ss:ID values, so renaming
            // an ID here needs the same change there. Styles named DP* have white interiors and
            // DI* have tinted ones; the suffix after them gives the horizontal alignment.
            Style.Append("<Styles>");
            //Descriptions Header
            Style.Append("<Style ss:ID=\"IndustrialGrid.DH\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Center\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Left\" ss:Color=\"#99bbe8\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#99bbe8\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Right\" ss:Color=\"#99bbe8\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#99bbe8\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#000000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#BFD4F0\" ss:Pattern=\"Solid\"/>");
            Style.Append("</Style>");

            //Date Per Day
            Style.Append("<Style ss:ID=\"IndustrialGrid.DPD\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Right\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#000000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#FFFFFF\" ss:Pattern=\"Solid\"/>");
            Style.Append("</Style>");

            //Date In Day
            Style.Append("<Style ss:ID=\"IndustrialGrid.DID\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Right\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#000000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#F8F8F8\" ss:Pattern=\"Solid\"/>");
            Style.Append("</Style>");

            //Date Per Minute, Hour Header Left
            Style.Append("<Style ss:ID=\"IndustrialGrid.DPMHAL\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Left\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#FF0000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#FFFFFF\" ss:Pattern=\"Solid\"/>");

            Style.Append("</Style>");

            //Date In Minute, Hour Header Left
            Style.Append("<Style ss:ID=\"IndustrialGrid.DIMHAL\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Left\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#FF0000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#C6D2E1\" ss:Pattern=\"Solid\"/>");
            Style.Append("</Style>");

            //Date Per Minute, Hour Header Right
            Style.Append("<Style ss:ID=\"IndustrialGrid.DPMHAR\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Right\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#FF0000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#FFFFFF\" ss:Pattern=\"Solid\"/>");

            Style.Append("</Style>");

            //Date In Minute, Hour Header Right
            Style.Append("<Style ss:ID=\"IndustrialGrid.DIMHAR\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Right\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#FF0000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#C6D2E1\" ss:Pattern=\"Solid\"/>");
            Style.Append("</Style>");

            //Date Per Minute, Hour Header Center
            Style.Append("<Style ss:ID=\"IndustrialGrid.DPMHAC\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Center\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#FF0000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#FFFFFF\" ss:Pattern=\"Solid\"/>");

            Style.Append("</Style>");

            //Date In Minute, Hour Header Center
            Style.Append("<Style ss:ID=\"IndustrialGrid.DIMHAC\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Center\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#FF0000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#C6D2E1\" ss:Pattern=\"Solid\"/>");
            Style.Append("</Style>");

            //Data Per Ac
            Style.Append("<Style ss:ID=\"IndustrialGrid.DPAC\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Center\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#000000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#FFFFFF\" ss:Pattern=\"Solid\"/>");

            Style.Append("</Style>");

            //Data In Ac
            Style.Append("<Style ss:ID=\"IndustrialGrid.DIAC\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Center\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#000000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#C6D2E1\" ss:Pattern=\"Solid\"/>");
            Style.Append("</Style>");

            //Data Per Al
            Style.Append("<Style ss:ID=\"IndustrialGrid.DPAL\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Left\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#000000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#FFFFFF\" ss:Pattern=\"Solid\"/>");

            Style.Append("</Style>");

            //Data In Al
            Style.Append("<Style ss:ID=\"IndustrialGrid.DIAL\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Left\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#000000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#C6D2E1\" ss:Pattern=\"Solid\"/>");
            Style.Append("</Style>");

            //Data Per Ar
            Style.Append("<Style ss:ID=\"IndustrialGrid.DPAR\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Right\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#000000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#FFFFFF\" ss:Pattern=\"Solid\"/>");

            Style.Append("</Style>");

            //Data In Ar
            Style.Append("<Style ss:ID=\"IndustrialGrid.DIAR\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Right\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#000000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#C6D2E1\" ss:Pattern=\"Solid\"/>");
            Style.Append("</Style>");

            //Custom Style
            Style.Append("<Style ss:ID=\"IndustrialGrid.DCS\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Center\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#000000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#FBCB39\" ss:Pattern=\"Solid\"/>");
            Style.Append("</Style>");

            //Custom Style
            Style.Append("<Style ss:ID=\"IndustrialGrid.DCE\" >");
            Style.Append("<Alignment ss:Vertical=\"Center\" ss:Horizontal=\"Right\" />");

            Style.Append("<Borders>");
            Style.Append("<Border ss:Position=\"Top\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("<Border ss:Position=\"Bottom\" ss:Color=\"#CECECE\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\" />");
            Style.Append("</Borders>");
            Style.Append("<Font ss:Color=\"#000000\" ss:FontName=\"" + sFontName + "\" ss:Size=\"" + iFontSize + "\" />");
            Style.Append("<Interior ss:Color=\"#FB2020\" ss:Pattern=\"Solid\"/>");
            Style.Append("</Style>");

            // Closes the style block with a newline.
            Style.Append("</Styles>" + "\n");

            newExcelChunk.Style = Style.ToString();

            Dictionary<string, object> dictionary;
            try
            {
                // Any read or parse failure here, including malformed JSON, is turned into a
                // UserException, unlike failures in the table step below.
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                System.IO.StreamReader myReader = new System.IO.StreamReader(document);

                dictionary = serializer.Deserialize<Dictionary<string, object>>(myReader.ReadToEnd());
            }
            catch (Exception ex)
            {
                throw new UserException("Couldn't get proper data to create ExcelChunk. Error: " + ex.Message);
            }

            try
            {
                // The table is assembled as a tree of generic controls named after SpreadsheetML
                // elements and rendered to text at the end. RowHeader holds the upper header row
                // and RowHeader2 the lower row used by grouped ("@") columns.
                System.Web.UI.HtmlControls.HtmlGenericControl Table = new System.Web.UI.HtmlControls.HtmlGenericControl("Table");
                System.Web.UI.HtmlControls.HtmlGenericControl RowHeader = new System.Web.UI.HtmlControls.HtmlGenericControl("Row");
                System.Web.UI.HtmlControls.HtmlGenericControl RowHeader2 = new System.Web.UI.HtmlControls.HtmlGenericControl("Row");

                // CellHeader2 and DataHeader2 remember the most recently started group cell so
                // that later columns with the same group text widen it instead of adding a new
                // cell.
                System.Web.UI.HtmlControls.HtmlGenericControl DataHeader2 = null;
                System.Web.UI.HtmlControls.HtmlGenericControl CellHeader2 = null;
                System.Web.UI.HtmlControls.HtmlGenericControl Column = null;
                System.Web.UI.HtmlControls.HtmlGenericControl Cell = null;
                System.Web.UI.HtmlControls.HtmlGenericControl Data = null;
                System.Web.UI.HtmlControls.HtmlGenericControl CellHeader = null;
                System.Web.UI.HtmlControls.HtmlGenericControl DataHeader = null;

                string value = "";
                int merge = 0;
                // Starts true and flips at each new data row, so the first data row gets the DI*
                // styles.
                bool evenRow = true;

                // The unboxing cast needs "columns" to arrive as an integer; a missing key or
                // other type throws and ends in the catch below.
                int iCols = (int)dictionary["columns"];
                // "matrix" must be a JSON array; it is read as one flat list, not as nested rows.
                System.Collections.ArrayList aValues = (System.Collections.ArrayList)dictionary["matrix"];
                object[] oValues = aValues.ToArray();

                if (oValues != null)
                {
                    // 1-based position among visible columns only, written to ss:Index.
                    int idxcol = 0;
                    int iRows = (oValues.Length - iCols) / iCols;

                    //Construccion del header leida desde una lista en lugar de utilizar el DataSet
                    for (int i = 0; i < iCols; i++)
                    {
                        value = Convert.ToString(oValues.GetValue(i));
                        // "!rs" is removed from the header text before every other check.
                        value = value.Replace("!rs", "");
                        // Columns whose header contains "!nx" get no Column, no header cell and,
                        // in the loop below, no data cells.
                        if (value.IndexOf("!nx") == -1)
                        {
                            idxcol++;
                            value = value.Replace("!nx", "");

                            //Creando el tag de columnas
                            Column = new System.Web.UI.HtmlControls.HtmlGenericControl("Column");

                            // Width is chosen by substring on the upper-cased header, markers
                            // included: "COMMENT" gives 450, the listed words give 120, and
                            // anything else 60. For example "LINE_SPEED!ar" gets 120 because it
                            // contains "LINE".
                            if (value.ToUpper().IndexOf("COMMENT") != -1)
                            {
                                Column.Attributes.Add("ss:Width", "450");
                            }
                            else if ((value.ToUpper().IndexOf("GROUP") != -1) ||
                                    (value.ToUpper().IndexOf("DESCRIPTION") != -1) ||
                                    (value.ToUpper().IndexOf("MSSTEELGRADE") != -1) ||
                                    (value.ToUpper().IndexOf("END") != -1) ||
                                    (value.ToUpper().IndexOf("LINE") != -1))
                            {
                                Column.Attributes.Add("ss:Width", "120");
                            }
                            else
                            {
                                Column.Attributes.Add("ss:Width", "60");
                            }

                            Table.Controls.Add(Column);

                            // A header without "@" is a single label; with "@" it is split into
                            // group text for the upper row and sub-label text for the lower row.
                            if (value.IndexOf("@") == -1)
                            {
                                Cell = new System.Web.UI.HtmlControls.HtmlGenericControl("Cell");

                                RowHeader.Controls.Add(Cell);

                                Data = new System.Web.UI.HtmlControls.HtmlGenericControl("Data");
                                Cell.Attributes.Add("ss:StyleID", "IndustrialGrid.DH");
                                Cell.Attributes.Add("ss:Index", idxcol.ToString());
                                Data.Attributes.Add("ss:Type", "String");
                                Cell.Controls.Add(Data);
                                // MergeDown 1 makes the plain label span both header rows.
                                Cell.Attributes.Add("ss:MergeDown", "1");

                                // Text stops at the first "!", so "Qty!ar" shows "Qty".
                                if (value.IndexOf('!') != -1)
                                {
                                    Data.InnerText = value.Substring(0, value.IndexOf('!'));
                                }
                                else
                                {
                                    Data.InnerText = value;
                                }
                            }
                            else //Merged cell
                            {
                                CellHeader = new System.Web.UI.HtmlControls.HtmlGenericControl("Cell");
                                DataHeader = new System.Web.UI.HtmlControls.HtmlGenericControl("Data");
                                CellHeader.Attributes.Add("ss:StyleID", "IndustrialGrid.DH");
                                DataHeader.Attributes.Add("ss:Type", "String");
                                CellHeader.Attributes.Add("ss:Index", idxcol.ToString());
                                CellHeader.Controls.Add(DataHeader);
                                // The group text is everything before "@", so "Group@Area!ac"
                                // gives "Group".
                                DataHeader.InnerText = value.Substring(0, value.IndexOf('@'));
                                // When the group text equals that of the remembered group cell,
                                // that cell is widened instead of a new one being added.
                                if ((CellHeader2 != null) && (DataHeader2.InnerHtml == DataHeader.InnerHtml))
                                {
                                    // merge counts the extra columns under one group: a second
                                    // "Group@..." column sets MergeAcross to 1 and a third to 2.
                                    merge = merge + 1;
                                    CellHeader2.Attributes.Add("ss:MergeAcross", merge.ToString());
                                    CellHeader2.Attributes.Add("ss:StyleID", "IndustrialGrid.DH");
                                }
                                else
                                {
                                    CellHeader2 = CellHeader;
                                    DataHeader2 = DataHeader;
                                    CellHeader2.Attributes.Add("ss:Index", idxcol.ToString());
                                    CellHeader2.Attributes.Add("ss:StyleID", "IndustrialGrid.DH");
                                    // A new group resets the span count.
                                    merge = 0;
                                    RowHeader.Controls.Add(CellHeader2);
                                }

                                // The lower-row cell is created for every grouped column, whether
                                // or not its group cell was merged.
                                CellHeader = new System.Web.UI.HtmlControls.HtmlGenericControl("Cell");
                                CellHeader.Attributes.Add("ss:Index", idxcol.ToString());
                                CellHeader.Attributes.Add("ss:StyleID", "IndustrialGrid.DH");
                                RowHeader.Controls.Add(CellHeader);

                                DataHeader = new System.Web.UI.HtmlControls.HtmlGenericControl("Data");
                                DataHeader.Attributes.Add("ss:Type", "String");
                                CellHeader.Controls.Add(DataHeader);
                                // The sub-label runs from after "@" to the first "!", or to the
                                // end if there is none. For "Group@Area!ac": '@' is at 5, so start
                                // is 6; '!' is at 10, so length is 10 - 6 = 4, giving "Area".
                                int start = (value.IndexOf('@') + 1);
                                int length = value.IndexOf('!');
                                if (length == -1)
                                {
                                    length = value.Length - start;
                                }
                                else
                                {
                                    length = length - start;
                                }
                                DataHeader.InnerText = value.Substring(start, length);
                                RowHeader2.Controls.Add(CellHeader);
                            }
                            // Both header rows are added to the table on each visible column.
                            Table.Controls.Add(RowHeader);
                            Table.Controls.Add(RowHeader2);
                        }
                    }

                    //Construccion de la tabla leida desde una lista en lugar de utilizar el DataSet
                    HtmlGenericControl RowTemp = null;
                    HtmlGenericControl CellTemp = null;
                    HtmlGenericControl DataTemp = null;

                    bool newRow = true;
                    int cell = 0;
                    merge = 0;

                    // Data entries follow the iCols header entries; k walks the rest of the flat
                    // list one cell at a time.
                    for (int k = iCols; k < oValues.Length; k++)
                    {
                        string sValue = oValues.GetValue(k).ToString().Trim();
                        // cell is the column position within the current row. With iCols = 3, k =
                        // 5 gives cell 2 and k = 6 gives cell 0, which starts a new row.
                        cell = (k - iCols) % iCols; if (cell == 0) { newRow = true; }
                        // Each data cell is styled from its own column's header entry, trimmed.
                        string sColumnHeader = oValues.GetValue(cell).ToString().Trim();
                        // Hidden columns are skipped; a Row is only created at the first visible
                        // cell, so a row of hidden cells alone adds no Row.
                        if (sColumnHeader.IndexOf("!nx") == -1)
                        {
                            if (newRow)
                            {
                                RowTemp = new System.Web.UI.HtmlControls.HtmlGenericControl("Row");
                                Table.Controls.Add(RowTemp);
                                newRow = false;
                                // Flips parity once per created Row, which alternates the white
                                // DP* and tinted DI* styles.
                                if (evenRow) { evenRow = false; } else { evenRow = true; }
                            }

                            CellTemp = new System.Web.UI.HtmlControls.HtmlGenericControl("Cell");
                            DataTemp = new System.Web.UI.HtmlControls.HtmlGenericControl("Data");
                            CellTemp.Controls.Add(DataTemp);
                            RowTemp.Controls.Add(CellTemp);

                            // "!he" wins over alignment markers; otherwise the markers are checked
                            // in the order ac, al, ar, so a header holding both "!al" and "!ar"
                            // gets the left style.
                            if (sColumnHeader.IndexOf("!he") != -1) { CellTemp.Attributes.Add("ss:StyleID", "IndustrialGrid.DH"); }
                            else if (evenRow)
                            {
                                if (sColumnHeader.IndexOf("!ac") != -1) { CellTemp.Attributes.Add("ss:StyleID", "IndustrialGrid.DPAC"); }
                                else if (sColumnHeader.IndexOf("!al") != -1) { CellTemp.Attributes.Add("ss:StyleID", "IndustrialGrid.DPAL"); }
                                else if (sColumnHeader.IndexOf("!ar") != -1) { CellTemp.Attributes.Add("ss:StyleID", "IndustrialGrid.DPAR"); }
                                else { CellTemp.Attributes.Add("ss:StyleID", "IndustrialGrid.DPD"); }
                            }
                            else
                            {
                                if (sColumnHeader.IndexOf("!ac") != -1) { CellTemp.Attributes.Add("ss:StyleID", "IndustrialGrid.DIAC"); }
                                else if (sColumnHeader.IndexOf("!al") != -1) { CellTemp.Attributes.Add("ss:StyleID", "IndustrialGrid.DIAL"); }
                                else if (sColumnHeader.IndexOf("!ar") != -1) { CellTemp.Attributes.Add("ss:StyleID", "IndustrialGrid.DIAR"); }
                                else { CellTemp.Attributes.Add("ss:StyleID", "IndustrialGrid.DID"); }
                            }
                            // Setting ss:StyleID again replaces the style chosen above with DCS.
                            if (sValue.IndexOf("!ft") != -1) { CellTemp.Attributes.Add("ss:StyleID", "IndustrialGrid.DCS"); }
                            // Everything from "!ft" onward is dropped from the shown value.
                            if (sValue.IndexOf("!ft") != -1) { sValue = sValue.Substring(0, sValue.IndexOf("!ft")); }

                            // These markers are removed from the text wherever they appear in the
                            // value.
                            sValue = sValue.Replace("!GreenNoClick", "");
                            sValue = sValue.Replace("!OrangeNoClick", "");

                            DataTemp.InnerText = sValue;
                            // Cells that parse as numbers are typed Number, so "1,250.5" becomes a
                            // Number cell; everything else is typed String.
                            if (IsNumeric(sValue))
                            {
                                DataTemp.Attributes.Add("ss:Type", "Number");
                            }
                            else
                            {
                                DataTemp.Attributes.Add("ss:Type", "String");
                            }
                        }
                    }
                }

                System.Text.StringBuilder outputHTMLSB = new System.Text.StringBuilder();
                System.IO.StringWriter outputHTMLSW = new System.IO.StringWriter(outputHTMLSB);
                System.Web.UI.HtmlTextWriter outputHTMLHW = new System.Web.UI.HtmlTextWriter(outputHTMLSW);
                // Renders the whole control tree, columns, header rows and data rows, into one
                // markup string.
                Table.RenderControl(outputHTMLHW);

                newExcelChunk.Workbook = outputHTMLSB.ToString();
                return newExcelChunk;
            }
            catch (Exception)
            {
                return newExcelChunk;
            }


        }

        /// <summary>
        /// Get the PDF Chunk
        /// </summary>
        public object GetPDFChunk(System.IO.Stream document)
        {
            // Returns null, so callers get no PDF content from this widget.
            return null;
        }

        /// <summary>
        /// Validate if an object is numeric
        /// </summary>
        /// <param name="Expression">Object</param>
        /// <returns>Boolean</returns>
        private static bool IsNumeric(object Expression)
        {
            try
            {
                double retNum;
                // NumberStyles.Any with invariant format accepts signs, thousands separators,
                // exponents, parentheses and surrounding spaces, so "1e3", "(5)" and " 7 " count
                // as numeric while an empty string or "abc" does not.
                return Double.TryParse(System.Convert.ToString(Expression), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out retNum);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
