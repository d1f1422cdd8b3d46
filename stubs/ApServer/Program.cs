// Stand-in for the MES application server: runs the SQL and procedures it is given on MariaDB.
using System;
using System.Data;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using MESConnection;
using MySqlConnector;

class ApServer : MarshalByRefObject, IApServer
{
    const string Db = "Server=127.0.0.1;Database=dalsadex;User ID=apserver;Password=apserver";

    static void Main()
    {
        ChannelServices.RegisterChannel(new TcpChannel(8085), false);
        RemotingConfiguration.RegisterWellKnownServiceType(typeof(ApServer), "ApServer", WellKnownObjectMode.SingleCall);
        Thread.Sleep(Timeout.Infinite);
    }

    public DataSet ExecuteSQL(string sql)
    {
        DataSet ds = new DataSet();
        new MySqlDataAdapter(sql, Db).Fill(ds);
        return ds;
    }

    public DataSet ExecuteProc(string procName, object[][] parms)
    {
        using (MySqlConnection conn = new MySqlConnection(Db))
        {
            MySqlCommand cmd = new MySqlCommand(procName, conn);
            cmd.CommandType = CommandType.StoredProcedure;
            foreach (object[] p in parms)
                cmd.Parameters.AddWithValue((string)p[2], p[3]).Direction = (ParameterDirection)p[0];
            conn.Open();
            cmd.ExecuteNonQuery();
            DataTable table = new DataTable();
            object[] values = new object[parms.Length];
            for (int i = 0; i < parms.Length; i++)
            {
                table.Columns.Add((string)parms[i][2]);
                values[i] = cmd.Parameters[i].Value;
            }
            table.Rows.Add(values);
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }
    }
}
