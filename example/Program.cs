/*
 * Lists this machine's IPv4 addresses, then prints Get_ATE's reply for the first two command-line
 * arguments.
 */
using System;
using MESConnection;

class Program
{
    static void Main(string[] args)
    {
        MES mes = new MES();
        foreach (string ip in MES.GetClientLocalIPv4AddressList())
            Console.WriteLine(ip);
        Console.WriteLine(mes.Get_ATE(args[0], args[1], ""));
    }
}
