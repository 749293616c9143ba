/*
 * Finds the remote caller's address as a string for log lines. It reads the proxy and server
 * variables of the current web request when one exists, and otherwise the remote endpoint of the
 * current WCF message. Both lookups catch every exception, log it, and return the placeholder text
 * instead of throwing.
 */
using System;
using System.Diagnostics;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Web;
using System.Net;

public class IPAddress
{
    private static log4net.ILog Log = log4net.LogManager.GetLogger("IPAddress ");

    public static string GetIPAddress()
    {
        // This placeholder stays as the result if any step below throws, so callers get text back
        // rather than an exception.
        string strIP = "Error on IP Address";
        try
        {
            // Outside a WCF operation, Current is null and the next line throws; the catch then
            // turns that into the placeholder result.
            OperationContext context = OperationContext.Current;
            MessageProperties prop = context.IncomingMessageProperties;
            RemoteEndpointMessageProperty endpoint = prop[RemoteEndpointMessageProperty.Name] as
                                             RemoteEndpointMessageProperty;
            strIP = endpoint.Address;
        }
        catch (Exception ex)
        {
            Log.Warn("Message: " + ex.Message); Log.Error("Message: " + ex.Message + " [Source: " + ex.Source + ". StackTrace: " + ex.StackTrace + "].");
        }
        return strIP;
    }

    public static string GetClientIPAddress()
    {
        string strIP = "Error on IP Address";
        try
        {
            HttpContext context = HttpContext.Current;
            if (context != null)
            {
                // This header holds comma-separated addresses added by proxies, and its first
                // entry is taken as the client. For example, "client, proxy1" gives "client".
                string ipList = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if ((ipList == null) || (ipList == ""))
                {
                    strIP = context.Request.ServerVariables["REMOTE_ADDR"];
                }
                else
                {
                    string[] ipAddresses = ipList.Split(',');
                    if (ipAddresses.Length > 0)
                    {
                        strIP = ipAddresses[0];
                    }
                }
            }
            else
                strIP = GetIPAddress();
        }
        catch (Exception ex)
        {
            Log.Warn("Message: " + ex.Message); Log.Error("Message: " + ex.Message + " [Source: " + ex.Source + ". StackTrace: " + ex.StackTrace + "].");
        }
        return strIP;
    }
}
