/*
 * Checks the log line format "Source, IP Address, Method, Message" through a log4net
 * MemoryAppender, and how the client address is found. A fake worker request lets a test install
 * an HttpContext with a chosen X-Forwarded-For header and a fixed remote address. With no context,
 * the address reads "Error on IP Address".
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using log4net.Appender;
using log4net.Config;
using Xunit;

public class LoggerTests
{
    /// <summary>
    /// A request that answers only the X-Forwarded-For header and gives a fixed remote address, so
    /// an HttpContext can be built without a web server.
    /// </summary>
    class Request : SimpleWorkerRequest
    {
        readonly string forwardedFor;

        public Request(string forwardedFor) : base("/", AppDomain.CurrentDomain.BaseDirectory, "page", "", new StringWriter())
        {
            this.forwardedFor = forwardedFor;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return name == "X-Forwarded-For" ? forwardedFor : null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            // The header is listed only when set; null stands for a request without it.
            return forwardedFor == null ? new string[0][] : new[] { new[] { "X-Forwarded-For", forwardedFor } };
        }

        public override string GetRemoteAddress()
        {
            return "198.51.100.9";
        }
    }

    [Fact]
    public void LinesCarrySourceMethodAndAddress()
    {
        MemoryAppender memory = new MemoryAppender();
        // Attaches the memory appender to the root logger, so every event logged below is kept for
        // the assertions.
        BasicConfigurator.Configure(memory);

        Logger.Info("ID_Test", "hello");
        // An empty source is written as "DALService".
        Logger.Warn("", "no source");
        Logger.Error("ID_Test", "failed", new InvalidOperationException("boom"));
        try
        {
            HttpContext.Current = new HttpContext(new Request("203.0.113.5"));
            Logger.Info("ID_Test", "from a client");
        }
        finally
        {
            // HttpContext.Current is cleared in finally so later tests see no request.
            HttpContext.Current = null;
        }

        string[] lines = memory.GetEvents().Select(e => e.RenderedMessage).ToArray();
        Assert.Contains("Source: ID_Test. IP Address: (Error on IP Address). Method: LinesCarrySourceMethodAndAddress. Message: [hello].", lines);
        Assert.Contains("Source: DALService. IP Address: (Error on IP Address). Method: LinesCarrySourceMethodAndAddress. Message: [no source].", lines);
        // The exception's message follows the bracketed text, then a "[Source: " part whose rest
        // is not fixed here, so only the start is matched.
        Assert.Contains(lines, line => line.StartsWith("Source: ID_Test. IP Address: (Error on IP Address). Method: LinesCarrySourceMethodAndAddress. Message: [failed], boom [Source: "));
        Assert.Contains("Source: ID_Test. IP Address: (203.0.113.5). Method: LinesCarrySourceMethodAndAddress. Message: [from a client].", lines);
    }

    [Fact]
    public void ClientAddressComesFromTheRequest()
    {
        Assert.Equal("Error on IP Address", IPAddress.GetClientIPAddress());
        try
        {
            HttpContext.Current = new HttpContext(new Request("203.0.113.5, 198.51.100.1"));
            Assert.Equal("203.0.113.5", IPAddress.GetClientIPAddress());
            HttpContext.Current = new HttpContext(new Request(null));
            // Without the header, the request's remote address is used.
            Assert.Equal("198.51.100.9", IPAddress.GetClientIPAddress());
        }
        finally
        {
            HttpContext.Current = null;
        }
    }
}
