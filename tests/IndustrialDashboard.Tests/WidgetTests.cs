/*
 * Checks GenerateResponse of two widgets. The chart reads its first table as a list of Index and
 * Name pairs and gives each named table's rows as dictionaries keyed by column. The FAM data
 * widget gives a trimmed header row over string cells.
 */
using System.Data;
using IndustrialDashboard;
using Xunit;

public class WidgetTests
{
    [Fact]
    public void IndustrialChartGivesEachLinkedTableByName()
    {
        DataSet ds = new DataSet();
        DataTable link = ds.Tables.Add();
        link.Columns.Add("Index", typeof(int));
        link.Columns.Add("Name", typeof(string));
        // Index counts tables in the whole data set: 1 is temperatures, the second table, and 2 is
        // pressures. The order of the link rows does not matter.
        link.Rows.Add(2, "pressures");
        link.Rows.Add(1, "temperatures");
        DataTable temperatures = ds.Tables.Add();
        temperatures.Columns.Add("Hour", typeof(int));
        temperatures.Columns.Add("Value", typeof(double));
        temperatures.Rows.Add(1, 1520.0);
        temperatures.Rows.Add(2, 1535.0);
        DataTable pressures = ds.Tables.Add();
        pressures.Columns.Add("Bar", typeof(double));
        pressures.Rows.Add(2.1);

        IndustrialChart chart = (IndustrialChart)new IndustrialChart().GenerateResponse(ds);

        Assert.Equal(2, chart.ModelData["temperatures"].Count);
        // Values keep their column types: Hour comes back as the int 2, not a string.
        Assert.Equal(2, chart.ModelData["temperatures"][1]["Hour"]);
        Assert.Equal(1535.0, chart.ModelData["temperatures"][1]["Value"]);
        Assert.Equal(2.1, chart.ModelData["pressures"][0]["Bar"]);
        // A data set with no tables gives an empty ModelData rather than an error.
        Assert.Empty(((IndustrialChart)new IndustrialChart().GenerateResponse(new DataSet())).ModelData);
    }

    [Fact]
    public void IndustrialFAMDataGivesTheHeaderAndRows()
    {
        DataSet ds = new DataSet();
        DataTable table = ds.Tables.Add();
        // "Symbol " and " Fe" come out trimmed, and 6.0 comes out as "6".
        table.Columns.Add("Symbol ", typeof(string));
        table.Columns.Add("minAIM", typeof(double));
        table.Rows.Add(" Fe", 6.0);

        IndustrialFAMData famData = (IndustrialFAMData)new IndustrialFAMData().GenerateResponse(ds);

        Assert.Equal(2, famData.columns);
        Assert.Equal(new[,] { { "Symbol", "minAIM" }, { "Fe", "6" } }, famData.data);
    }
}
