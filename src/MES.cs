using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text.RegularExpressions;

namespace MESConnection
{
    /// <summary>
    /// Reads the MES server address once when constructed, then for each ATE request finds a
    /// terminal ID from this machine's addresses and passes the request fields to a database
    /// procedure.
    /// </summary>
    public class MES
    {
        public MES()
        {
            //Initial Details...
            string path = @"C:\MES\ApServer.cfg";
            // The first line of the config file is expected to hold a dotted address; surrounding
            // whitespace is trimmed before checking.
            string IP ="";
                  
            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    IP = sr.ReadLine().Trim();
                    // The pattern only checks shape (four dot-separated groups of one to three
                    // digits), so a hostname or any other text falls through to the fixed URL.
                    if (Regex.IsMatch(IP, @"^\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$"))
                    {
                        // Only the host comes from the file; the scheme and port 8085 are always
                        // fixed.
                        ClientUtils.url = "tcp://" + IP + ":8085";
                    }
                    else
                    {
                        ClientUtils.url = "tcp://10.8.1.102:8085";
                    }
                    
                }
            }
            catch
            {
                // Any error while opening or reading the file gives the same fixed URL as a
                // malformed line, so the constructor never throws from here.
                ClientUtils.url = "tcp://10.8.1.102:8085";
            }
          
        }

        #region ATE
        /// <summary>
        /// The fields in str are split on ';' into exactly seven slots: for example "a;b" gives
        /// arr[0]="a", arr[1]="b" and arr[2] to arr[6] empty, and any fields past the seventh are
        /// dropped.
        /// </summary>
        public string Get_ATE(string sitem, string str, string length)
        {
			string _terminalid="";            
            try
            {
                string[] arr = new string[7];

				string[] strArr = str.Split(';');
				for(int i= 0; i< strArr.Length && i < 7; i++)
			  {
					arr[i] = strArr[i];
			  }
			  
			  // The loop starts where the split ended, so it does nothing when str already has
			  // seven or more fields.
			  for(int j = strArr.Length;j < 7;j++)
			  {
					arr[j] = "";
			  }
                //1.Get terminalID
                List<string> ips;
               
                ips = GetClientLocalIPv4AddressList();

                // Local addresses are tried in order, and the first lookup result that does not
                // start with "NG" is kept as the terminal ID.
                for (int n = 0; n < ips.Count; n++)
                {
                    // Single quotes are doubled so the address sits inside a SQL string literal.
                    string sql = "select dalsadex.f_get_sonosip('" + ips[n].Replace("'", "''") + "') ip from dual";
                    DataSet ds = ClientUtils.ExecuteSQL(sql);
                    _terminalid = ds.Tables[0].Rows[0]["ip"].ToString();
                    if (_terminalid.Substring(0, 2) != "NG")
                    {
                        break;
                    }
                }
                
                // After the loop, _terminalid holds the last value looked up, so "NG" here means
                // no address gave a terminal ID.
                if (_terminalid.Substring(0, 2) == "NG")
                    return "NG,NOT TerminalID";

                // Each row lists direction, Oracle type, parameter name and value: sitem fills
                // tsajet1, the seven fields fill tsajet2 to tsajet8, and the line, stage and
                // process inputs are sent empty.
                object[][] Parms = new object[14][]
                {
                    new object[] {ParameterDirection.Input, OracleType.VarChar, "tsajet1",sitem},
                    new object[] {ParameterDirection.Input, OracleType.VarChar, "tsajet2",arr[0]},
                    new object[] {ParameterDirection.Input, OracleType.VarChar, "tsajet3",arr[1]},
					new object[] {ParameterDirection.Input, OracleType.VarChar, "tsajet4",arr[2]},
					new object[] {ParameterDirection.Input, OracleType.VarChar, "tsajet5",arr[3]},
					new object[] {ParameterDirection.Input, OracleType.VarChar, "tsajet6",arr[4]},
					new object[] {ParameterDirection.Input, OracleType.VarChar, "tsajet7",arr[5]},
                    new object[] {ParameterDirection.Input, OracleType.VarChar, "tsajet8",arr[6]},
					new object[] {ParameterDirection.Input, OracleType.VarChar, "tlineid",""},
					new object[] {ParameterDirection.Input, OracleType.VarChar, "tstageid",""},
					new object[] {ParameterDirection.Input, OracleType.VarChar, "tprocessid",""},
                    new object[] {ParameterDirection.Input, OracleType.VarChar, "tterminalid",_terminalid},
                    new object[] {ParameterDirection.Output, OracleType.VarChar, "tres",""},//Message 
                    new object[] {ParameterDirection.Output, OracleType.VarChar, "tnextproc",""},//tnextproc

                    
                };

                DataSet ProcDS = ClientUtils.ExecuteProc("dalsadex.command_code_ate_WELRATRA", Parms);
                // The reply is the tres value from the first row of the first returned table.
                string ATE_Result = ProcDS.Tables[0].Rows[0]["tres"].ToString();
                return ATE_Result;
            }

            catch (Exception ex)
            {
                // Failures are returned as text separated by ';' with the exception details, not
                // thrown to the caller.
                return "NG;Get_ATE Fail;" + ex.ToString();
            }

        }
        #endregion
		
		/// <summary>
		/// Collects the distinct string forms of the addresses the local host name resolves to,
		/// keeping their order, and returns whatever was gathered (possibly an empty list) if
		/// resolution fails.
		/// </summary>
		public static List<string> GetClientLocalIPv4AddressList()
		{
			List<string> ipv4Addresses = new List<string>();
			try
			{
				IPHostEntry iph = Dns.Resolve(Dns.GetHostName());
				foreach (IPAddress ipa in iph.AddressList)
				{
					if (!ipv4Addresses.Contains(ipa.ToString()))
						ipv4Addresses.Add(ipa.ToString());
				}
			}
			catch
			{
				//We just want to use above code when the related host name translates the local IP right
				//Not to find unnecessary possible IPs (we don't like unnecessary exceptions)            
			}
			return ipv4Addresses;
		}		
    }
}
