/*
 * Checks MES end to end against the application server and its MariaDB database: how the config
 * file picks the server URL, what Get_ATE stores and answers, and what the local address list
 * holds.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MESConnection;
using MySqlConnector;
using Xunit;

// One class: the tests share ClientUtils.url and the terminal table.
public class MESTests
{
    const string Cfg = @"C:\MES\ApServer.cfg";

    static MES Connect(string line)
    {
        // The file is written before construction because the tests expect the MES constructor to
        // read the server address from it.
        File.WriteAllText(Cfg, line);
        return new MES();
    }

    static object Sql(string sql, string ip)
    {
        using (MySqlConnection conn = new MySqlConnection("Server=127.0.0.1;Database=dalsadex;User ID=apserver;Password=apserver"))
        {
            conn.Open();
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("@ip", ip);
            return cmd.ExecuteScalar();
        }
    }

    [Fact]
    public void ServerAddressComesFromTheFirstLineOrFallsBack()
    {
        Connect(" 127.0.0.1 \n10.0.0.1");
        Assert.Equal("tcp://127.0.0.1:8085", ClientUtils.url);
        // A first line that is not an address falls back to the default URL, just as a missing
        // file does below.
        Connect("apserver");
        Assert.Equal("tcp://10.8.1.102:8085", ClientUtils.url);
        File.Delete(Cfg);
        new MES();
        Assert.Equal("tcp://10.8.1.102:8085", ClientUtils.url);
    }

    [Fact]
    public void GetAteReportsTheResultOfARegisteredTerminal()
    {
        MES mes = Connect("127.0.0.1");
        Sql("delete from terminal; delete from ate_log", null);
        foreach (string ip in MES.GetClientLocalIPv4AddressList())
            Sql("insert into terminal values (@ip, 'T01')", ip);
        Assert.Equal("OK", mes.Get_ATE("SN1", "PASS;1.25", ""));
        Assert.Equal("OK", mes.Get_ATE("SN2", "1;2;3;4;5;6;7;8", ""));
        // Fields are held to seven: the two given for SN1 gain five empty ones, and the eight
        // given for SN2 lose the last.
        Assert.Equal("SN1|PASS;1.25;;;;;|T01,SN2|1;2;3;4;5;6;7|T01", Sql("select group_concat(concat_ws('|', sitem, fields, terminalid) order by sitem) from ate_log", null));
    }

    [Fact]
    public void GetAteAnswersNgWithoutTerminalOrOnFailure()
    {
        MES mes = Connect("127.0.0.1");
        Sql("delete from terminal", null);
        Assert.Equal("NG,NOT TerminalID", mes.Get_ATE("SN1", "PASS", ""));
        Assert.StartsWith("NG;Get_ATE Fail;", mes.Get_ATE("SN1", null, ""));
    }

    [Fact]
    public void AddressListHoldsDistinctIPv4Addresses()
    {
        List<string> ips = MES.GetClientLocalIPv4AddressList();
        Assert.NotEmpty(ips);
        // A set drops duplicates, so equal counts mean no address repeats.
        Assert.Equal(ips.Count, new HashSet<string>(ips).Count);
        foreach (string ip in ips)
            Assert.Equal(AddressFamily.InterNetwork, IPAddress.Parse(ip).AddressFamily);
    }
}
