/*
 * Forwards SQL text and stored-procedure calls to a remote server through .NET Remoting, returning
 * the DataSet it sends back.
 */
using System;
using System.Data;

namespace MESConnection
{
    public class ClientUtils
    {
        public static string url;

        public static DataSet ExecuteSQL(string sql)
        {
            return Server().ExecuteSQL(sql);
        }

        public static DataSet ExecuteProc(string procName, object[][] parms)
        {
            return Server().ExecuteProc(procName, parms);
        }

        static IApServer Server()
        {
            // Builds a fresh proxy from url on each call, so url must be set first and later
            // changes apply at once.
            return (IApServer)Activator.GetObject(typeof(IApServer), url + "/ApServer");
        }
    }

    // The application server's remote type.
    public interface IApServer
    {
        DataSet ExecuteSQL(string sql);
        DataSet ExecuteProc(string procName, object[][] parms);
    }
}
