/*
 * Writes log4net entries at five levels, each prefixed with a source label, the client address
 * from IPAddress.GetClientIPAddress and the name of the calling method. Every public method
 * follows the same steps: read the caller from the stack, resolve the address, replace an empty
 * source with "DALService", then write one entry. If any step throws, the method logs a Warn and
 * an Error entry describing the failure instead of passing the exception to its caller.
 */
using System;
using System.Diagnostics;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Reflection;
using System.Web;
using System.Net;

public static class Logger
{
    /// <summary>
    /// All methods write through this one logger, and the catch blocks test it for null before
    /// reporting a failure.
    /// </summary>
    private static log4net.ILog Log = log4net.LogManager.GetLogger("");

    public static void Debug(string Source, string Message)
    {
        // These are declared outside the try so the catch can still report whatever was captured
        // before the failure; steps that had not run leave empty text.
        string MethodName = "";
        string strIPAddress = "";
        try
        {
            // Frame 0 is this method, so frame 1 is the method that called Logger.Debug, and its
            // name goes into the entry.
            MethodName = new StackFrame(1).GetMethod().Name;
            strIPAddress = IPAddress.GetClientIPAddress();
            // Null or empty sources are replaced so the entry never shows a blank source label.
            if ((Source == null) || (Source == ""))
                Source = "DALService";
            Log.Debug("Source: " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: [" + Message + "].");
        }
        catch (Exception ex)
        {
            // A failure here is reported at two levels, both marked "[Logger]": a Warn with the
            // original message and an Error with the exception's source and stack trace.
            if (Log != null)
            {
                Log.Warn("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + Message + ", " + ex.Message);
                Log.Error("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + ex.Message + " [Source: " + ex.Source + ". StackTrace: " + ex.StackTrace + "].");
            }
        }
    }

    public static void Info(string Source, string Message)
    {
        string MethodName = "";
        string strIPAddress = "";
        try
        {
            MethodName = new StackFrame(1).GetMethod().Name;
            strIPAddress = IPAddress.GetClientIPAddress();
            if ((Source == null) || (Source == ""))
                Source = "DALService";
            // The message is wrapped in square brackets so its bounds stay visible inside the
            // line, matching the layout used at every level.
            Log.Info("Source: " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: [" + Message + "].");
        }
        catch (Exception ex)
        {
            if (Log != null)
            {
                Log.Warn("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + Message + ", " + ex.Message);
                Log.Error("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + ex.Message + " [Source: " + ex.Source + ". StackTrace: " + ex.StackTrace + "].");
            }
        }
    }

    public static void Warn(string Source, string Message)
    {
        string MethodName = "";
        string strIPAddress = "";
        try
        {
            MethodName = new StackFrame(1).GetMethod().Name;
            strIPAddress = IPAddress.GetClientIPAddress();
            if ((Source == null) || (Source == ""))
                Source = "DALService";
            Log.Warn("Source: " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: [" + Message + "].");
        }
        catch (Exception ex)
        {
            if (Log != null)
            {
                Log.Warn("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + Message + ", " + ex.Message);
                Log.Error("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + ex.Message + " [Source: " + ex.Source + ". StackTrace: " + ex.StackTrace + "].");
            }
        }
    }

    public static void Warn(string Source, string Message, Exception exception)
    {
        string MethodName = "";
        string strIPAddress = "";
        try
        {
            MethodName = new StackFrame(1).GetMethod().Name;
            strIPAddress = IPAddress.GetClientIPAddress();
            if ((Source == null) || (Source == ""))
                Source = "DALService";
            // A null exception makes this line throw, so the entry falls back to the catch block's
            // Warn and Error pair.
            Log.Warn("Source: " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: [" + Message + "], " + exception.Message);
        }
        catch (Exception ex)
        {
            if (Log != null)
            {
                Log.Warn("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + Message + ", " + ex.Message);
                Log.Error("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + ex.Message + " [Source: " + ex.Source + ". StackTrace: " + ex.StackTrace + "].");
            }
        }
    }

    public static void Error(string Source, string Message, Exception exception)
    {
        string MethodName = "";
        string strIPAddress = "";
        try
        {
            MethodName = new StackFrame(1).GetMethod().Name;
            strIPAddress = IPAddress.GetClientIPAddress();
            if ((Source == null) || (Source == ""))
                Source = "DALService";
            // Unlike the Warn and Fatal overloads, this entry also carries the exception's source
            // and stack trace.
            Log.Error("Source: " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: [" + Message + "], " + exception.Message + " [Source: " + exception.Source + ". StackTrace: " + exception.StackTrace + "].");
        }
        catch (Exception ex)
        {
            if (Log != null)
            {
                // If this Error call fails, the catch still writes an Error-level entry, but it
                // describes the logging failure instead of the caller's exception.
                Log.Warn("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + Message + ", " + ex.Message);
                Log.Error("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + ex.Message + " [Source: " + ex.Source + ". StackTrace: " + ex.StackTrace + "].");
            }
        }
    }

    public static void Fatal(string Source, string Message, Exception exception)
    {
        string MethodName = "";
        string strIPAddress = "";
        try
        {
            MethodName = new StackFrame(1).GetMethod().Name;
            strIPAddress = IPAddress.GetClientIPAddress();
            if ((Source == null) || (Source == ""))
                Source = "DALService";
            // Only the exception's message is included here; its stack trace is not written.
            Log.Fatal("Source: " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: [" + Message + "], " + exception.Message);
        }
        catch (Exception ex)
        {
            if (Log != null)
            {
                // If the failure happened before the default was applied, Source here may still be
                // the caller's value rather than "DALService".
                Log.Warn("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + Message + ", " + ex.Message);
                Log.Error("Source: [Logger], " + Source + ". IP Address: (" + strIPAddress + "). Method: " + MethodName + ". Message: " + ex.Message + " [Source: " + ex.Source + ". StackTrace: " + ex.StackTrace + "].");
            }
        }
    }
}
