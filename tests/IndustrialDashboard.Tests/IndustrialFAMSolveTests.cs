using System;
using System.Data;
using IndustrialDashboard;
using Xunit;

public class IndustrialFAMSolveTests
{
    [Fact]
    public void GenerateResponseGivesTheLeastCostAmounts()
    {
        DataSet ds = new DataSet();
        DataTable aims = ds.Tables.Add("aims");
        aims.Columns.Add("Symbol", typeof(string));
        aims.Columns.Add("minAIM", typeof(double));
        aims.Columns.Add("maxAIM", typeof(double));
        aims.Rows.Add("Fe", 6.0, 100.0);
        aims.Rows.Add("C", 0.0, 0.5);
        DataTable materials = ds.Tables.Add("materials");
        materials.Columns.Add("Name", typeof(string));
        materials.Columns.Add("Cost", typeof(double));
        materials.Columns.Add("Fe", typeof(double));
        materials.Columns.Add("C", typeof(double));
        materials.Rows.Add("Ore", 2.0, 0.6, 0.1);
        materials.Rows.Add("Scrap", 4.0, 0.9, 0.05);

        // Cheapest Fe comes from Ore, but its carbon caps it: both aims bind at Ore 2.5, Scrap 5, cost 2*2.5 + 4*5 = 25.
        IndustrialFAMSolve response = (IndustrialFAMSolve)new IndustrialFAMSolve().GenerateResponse(ds);

        Assert.Equal(new[] { "Ore", "Scrap", "Result Cost" }, response.matrixColumns);
        Assert.Equal(new[] { 2.5, 5.0, 25.0 }, Array.ConvertAll(response.matrix, Convert.ToDouble));
        Assert.Equal(3, response.columns);
    }
}
