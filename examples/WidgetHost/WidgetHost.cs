// The dashboard service's part, in short: read a stored procedure's DataSet (here from an XML file),
// load the widget by name, answer its response as JSON and, for an Excel export, write a SpreadsheetML workbook.
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using WidgetInterface;

namespace WidgetHost
{
    public static class Program
    {
        /// <summary>
        /// Returns 2 for a wrong argument count, 1 for an unknown widget, a missing file or a
        /// UserException, and 0 once the JSON and any workbook are written.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2 || args.Length > 3)
            {
                Console.Error.WriteLine("Usage: WidgetHost <WidgetClass> <dataset.xml> [workbook.xml]");
                return 2;
            }

            // Log output goes to standard error so that standard output carries only the widget's
            // JSON.
            log4net.Appender.ConsoleAppender appender = new log4net.Appender.ConsoleAppender();
            appender.Target = log4net.Appender.ConsoleAppender.ConsoleError;
            appender.Layout = new log4net.Layout.PatternLayout("%level %message%newline");
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(appender);

            // Each widget is built as an assembly of its class's name.
            Type type = Type.GetType("IndustrialDashboard." + args[0] + ", " + args[0]);
            // With a class name Foo, the lookup asks assembly Foo for IndustrialDashboard.Foo;
            // this GetType overload yields null rather than throwing when either is missing.
            if (type == null || !typeof(IWidget).IsAssignableFrom(type))
            {
                Console.Error.WriteLine(args[0] + " is not a widget.");
                return 1;
            }
            if (!File.Exists(args[1]))
            {
                Console.Error.WriteLine("There is no file " + args[1] + ".");
                return 1;
            }

            DataSet ds = new DataSet();
            ds.ReadXml(args[1]);
            // CreateInstance needs a public parameterless constructor on the widget.
            IWidget widget = (IWidget)Activator.CreateInstance(type);
            try
            {
                string json = new JavaScriptSerializer().Serialize(widget.GenerateResponse(ds));
                Console.WriteLine(json);

                if (args.Length == 3)
                {
                    // The export gets the serialized JSON back as a UTF-8 stream, not the response
                    // object.
                    ExcelChunk chunk = widget.GetExcelChunk(new MemoryStream(Encoding.UTF8.GetBytes(json)));
                    // The chunk's Style goes directly under Workbook, ahead of the single
                    // Worksheet that holds the chunk's Workbook text.
                    File.WriteAllText(args[2],
                        "<?xml version=\"1.0\"?>\n" +
                        "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">\n" +
                        chunk.Style +
                        "<Worksheet ss:Name=\"" + args[0] + "\">" + chunk.Workbook + "</Worksheet>\n" +
                        "</Workbook>\n");
                }
            }
            catch (UserException ex)
            {
                // If the export throws, the JSON has already been printed even though the exit
                // code is 1; exceptions of other types are not caught here.
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
            return 0;
        }
    }
}
