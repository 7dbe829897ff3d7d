/*
 * Hosts CacheService over net.tcp without security at the address in the first argument or a
 * default on port 8731, prints that address and serves until a line is read; the tests call Open
 * with their own address.
 */
using System;
using System.ServiceModel;
using MyCacheServiceLib;

namespace MyCacheServiceHost
{
    public class Program
    {
        public static ServiceHost Open(string address)
        {
            ServiceHost host = new ServiceHost(typeof(CacheService));
            host.AddServiceEndpoint(typeof(ICacheService), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "net.tcp://localhost:8731/CacheService";
            ServiceHost host = Open(address);
            Console.WriteLine(address);
            Console.ReadLine();
            host.Close();
        }
    }
}
