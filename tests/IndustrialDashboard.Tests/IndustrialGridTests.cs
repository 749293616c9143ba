/*
 * Covers the grid widget from both ends. GenerateResponse turns the first table of a data set into
 * a string matrix under a header row, and the second into metadata. GetExcelChunk reads that
 * response back as JSON and writes SpreadsheetML styles and rows. The export tests serialize the
 * response with JavaScriptSerializer, so the JSON shape the widget parses is checked against what
 * it produces. Suffixes in column names after "!" and "@" drive header grouping, cell styles and
 * hidden columns.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using IndustrialDashboard;
using WidgetInterface;
using Xunit;

public class IndustrialGridTests
{
    [Fact]
    public void GenerateResponseGivesTheMatrixAndMetadata()
    {
        DataSet ds = new DataSet();
        DataTable data = ds.Tables.Add();
        // Column names and cells are trimmed: " Line " becomes "Line" and " L1 " becomes "L1".
        data.Columns.Add(" Line ", typeof(string));
        data.Columns.Add("Value", typeof(double));
        data.Rows.Add(" L1 ", 1.5);
        data.Rows.Add("Tap &#1", 2.0);
        DataTable meta = ds.Tables.Add();
        meta.Columns.Add("Unit", typeof(string));
        meta.Rows.Add("%");

        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // Under de-DE a culture-bound format would write 1.5 as "1,5", so this checks that numbers
        // come out as "1.5". The finally block restores the thread's culture for later tests.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        IndustrialGrid grid;
        try
        {
            grid = (IndustrialGrid)new IndustrialGrid().GenerateResponse(ds);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }

        Assert.Equal(2, grid.columns);
        // 2.0 comes out as "2", the shortest form of the double.
        Assert.Equal(new[,] { { "Line", "Value" }, { "L1", "1.5" }, { "Tap &amp#1", "2" } }, grid.matrix);
        // The second table becomes metadata: one dictionary per row, keyed by column name.
        Assert.Equal("%", grid.metadata[0]["Unit"]);
    }

    [Fact]
    public void GenerateResponseWithoutDataIsAUserException()
    {
        DataSet noTables = new DataSet();
        DataSet emptyTable = new DataSet();
        // A table with a column but no rows counts as having no data.
        emptyTable.Tables.Add().Columns.Add("Line");

        Assert.Equal("The data set is null", Assert.Throws<UserException>(() => new IndustrialGrid().GenerateResponse(null)).Message);
        Assert.Equal("The dbo's data has no data tables", Assert.Throws<UserException>(() => new IndustrialGrid().GenerateResponse(noTables)).Message);
        Assert.Equal("The data table has no tables columns or tables rows", Assert.Throws<UserException>(() => new IndustrialGrid().GenerateResponse(emptyTable)).Message);
    }

    [Fact]
    public void GetExcelChunkReadsTheHostsJson()
    {
        DataSet ds = new DataSet();
        DataTable data = ds.Tables.Add();
        data.Columns.Add("Line!al", typeof(string));
        // The shared prefix before "@" groups columns. "Group" is expected once, at index 2,
        // merged across one extra cell, with Fe and C beneath it. The ungrouped "Line" header
        // merges down one row to span both header rows.
        data.Columns.Add("Group@Fe", typeof(double));
        data.Columns.Add("Group@C", typeof(double));
        // A column marked "!nx" is left out of the export: neither its name nor its value appears.
        data.Columns.Add("Key!nx", typeof(string));
        data.Rows.Add("L1", 65.2, 0.12, "hidden");
        IWidget widget = new IndustrialGrid();
        string json = new JavaScriptSerializer().Serialize(widget.GenerateResponse(ds));

        ExcelChunk chunk = widget.GetExcelChunk(new MemoryStream(Encoding.UTF8.GetBytes(json)));

        Assert.Contains("<Style ss:ID=\"IndustrialGrid.DH\" >", chunk.Style);
        Assert.Contains("<Style ss:ID=\"IndustrialGrid.DPAL\" >", chunk.Style);
        Assert.Contains("ss:MergeDown=\"1\"><Data ss:Type=\"String\">Line</Data>", chunk.Workbook);
        Assert.Contains("ss:Index=\"2\" ss:MergeAcross=\"1\"><Data ss:Type=\"String\">Group</Data>", chunk.Workbook);
        Assert.Contains("<Data ss:Type=\"String\">Fe</Data>", chunk.Workbook);
        Assert.Contains("<Data ss:Type=\"String\">C</Data>", chunk.Workbook);
        Assert.Contains("<Cell ss:StyleID=\"IndustrialGrid.DIAL\"><Data ss:Type=\"String\">L1</Data>", chunk.Workbook);
        Assert.Contains("<Data ss:Type=\"Number\">65.2</Data>", chunk.Workbook);
        Assert.DoesNotContain("Key", chunk.Workbook);
        Assert.DoesNotContain("hidden", chunk.Workbook);
        // Input that is not JSON surfaces as a UserException, a message the host can show as it
        // is.
        Assert.Throws<UserException>(() => widget.GetExcelChunk(new MemoryStream(Encoding.UTF8.GetBytes("not json"))));
    }

    [Fact]
    public void GetExcelChunkEscapesTextAndSkipsAHiddenFirstColumn()
    {
        DataSet ds = new DataSet();
        DataTable data = ds.Tables.Add();
        // The hidden column comes first here, so the export must drop it without losing the
        // visible column after it; "k1" must not appear.
        data.Columns.Add("Key!nx", typeof(string));
        data.Columns.Add("R&D", typeof(string));
        data.Rows.Add("k1", "a < b & c");
        data.Rows.Add("k2", "L2");
        IWidget widget = new IndustrialGrid();
        string json = new JavaScriptSerializer().Serialize(widget.GenerateResponse(ds));

        string workbook = widget.GetExcelChunk(new MemoryStream(Encoding.UTF8.GetBytes(json))).Workbook;

        // Text is XML-escaped in both headers and cells: & becomes &amp; and < becomes &lt;.
        Assert.Contains("<Data ss:Type=\"String\">R&amp;D</Data>", workbook);
        Assert.Contains("<Data ss:Type=\"String\">a &lt; b &amp; c</Data>", workbook);
        Assert.Contains("<Data ss:Type=\"String\">L2</Data>", workbook);
        Assert.DoesNotContain("k1", workbook);
    }
}
