using System;
using System.Data;
using IndustrialDashboard;
using Xunit;

public class IndustrialFAMSolveTests
{
    // Aims Fe in [6, 100] and C at most cMax; Ore and Scrap; an optional third aim and material column Si.
    static DataSet Data(double cMax, object siMin)
    {
        DataSet ds = new DataSet();
        DataTable aims = ds.Tables.Add("aims");
        aims.Columns.Add("Symbol", typeof(string));
        aims.Columns.Add("minAIM", typeof(double));
        aims.Columns.Add("maxAIM", typeof(double));
        aims.Rows.Add("Fe", 6.0, 100.0);
        aims.Rows.Add("C", 0.0, cMax);
        DataTable materials = ds.Tables.Add("materials");
        materials.Columns.Add("Name", typeof(string));
        materials.Columns.Add("Cost", typeof(double));
        materials.Columns.Add("Fe", typeof(double));
        materials.Columns.Add("C", typeof(double));
        materials.Columns.Add("Si", typeof(double));
        // DBNull Si for Ore counts as no Si content, not a failure.
        materials.Rows.Add("Ore", 2.0, 0.6, 0.1, DBNull.Value);
        materials.Rows.Add("Scrap", 4.0, 0.9, 0.05, 0.1);
        // A null siMin leaves the Si aim out; its DBNull max means Si has no upper limit.
        if (siMin != null)
            aims.Rows.Add("Si", siMin, DBNull.Value);
        return ds;
    }

    [Fact]
    public void GenerateResponseGivesTheLeastCostAmounts()
    {
        // Cheapest Fe comes from Ore, but its carbon caps it: both aims bind at Ore 2.5, Scrap 5, cost 2*2.5 + 4*5 = 25.
        IndustrialFAMSolve response = (IndustrialFAMSolve)new IndustrialFAMSolve().GenerateResponse(Data(0.5, null));

        // One column per material in table order, then the cost, so columns is the material count
        // plus one.
        Assert.Equal(new[] { "Ore", "Scrap", "Result Cost" }, response.matrixColumns);
        Assert.Equal(new[] { 2.5, 5.0, 25.0 }, Array.ConvertAll(response.matrix, Convert.ToDouble));
        Assert.Equal(3, response.columns);
    }

    [Fact]
    public void EmptyCellsLeaveOutALimitOrAContent()
    {
        // Si has no max and Ore no Si: Si >= 0.6 needs Scrap 6, then Fe needs Ore 1, cost 2*1 + 4*6 = 26.
        IndustrialFAMSolve response = (IndustrialFAMSolve)new IndustrialFAMSolve().GenerateResponse(Data(0.5, 0.6));

        Assert.Equal("", response.GetMessageLog);
        // Rounded to 9 places because the solved amounts need not be exact doubles.
        Assert.Equal(new[] { 1.0, 6.0, 26.0 }, Array.ConvertAll(response.matrix, v => Math.Round(Convert.ToDouble(v), 9)));
    }

    [Fact]
    public void FailuresComeBackAsTheMessage()
    {
        // At most 0.01 C cannot give 6 Fe.
        IndustrialFAMSolve infeasible = (IndustrialFAMSolve)new IndustrialFAMSolve().GenerateResponse(Data(0.01, null));
        // A data set without the aims and materials tables also fails through the message log
        // rather than an exception.
        IndustrialFAMSolve noTables = (IndustrialFAMSolve)new IndustrialFAMSolve().GenerateResponse(new DataSet());

        Assert.Equal("The aims have no optimal mix of these materials.", infeasible.GetMessageLog);
        // A failed solve leaves no matrix.
        Assert.Null(infeasible.matrix);
        Assert.NotEqual("", noTables.GetMessageLog);
    }
}
