/*
 * Checks the static registry of connection strings by name. Attaching a name again succeeds and
 * replaces its string, detaching reports whether the name was present, and an unknown name reads
 * back as an empty string.
 */
using DALServiceData;
using Xunit;

public class ForeignConnectionsTests
{
    [Fact]
    public void AttachingANameAgainReplacesItsConnection()
    {
        Assert.True(ForeignConnections.AttachConnectionStringName("Plant", "Server=a"));
        Assert.True(ForeignConnections.AttachConnectionStringName("Plant", "Server=b"));

        Assert.True(ForeignConnections.Contains("Plant"));
        Assert.Equal("Server=b", ForeignConnections.GetConnectionString("Plant"));
        // The registry is static, so the test detaches what it attached.
        Assert.True(ForeignConnections.DetachConnectionStringName("Plant"));
        Assert.False(ForeignConnections.Contains("Plant"));
        Assert.False(ForeignConnections.DetachConnectionStringName("Unknown"));
        Assert.Equal("", ForeignConnections.GetConnectionString("Unknown"));
    }
}
