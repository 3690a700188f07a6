// Local stand-in for the maker's servers: starts the ApiServer on 127.0.0.1.
using System;
using System.IO;
using System.Threading;

namespace EvlaLia.Stubs
{
    /// <summary>
    /// ApiServer.exe [port] [data folder] [run folder]: port 5080, and the Data and Run folders
    /// next to the program, unless given. Runs until the process is ended.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var home = AppDomain.CurrentDomain.BaseDirectory;
            var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var server = new ApiServer(args.Length > 1 ? args[1] : Path.Combine(home, "Data"), args.Length > 2 ? args[2] : Path.Combine(home, "Run"));

            server.Start(port);
            Console.WriteLine("ApiServer: http://127.0.0.1:" + port + "/ from " + server.DataFolder + ", writing to " + server.RunFolder);

            Thread.Sleep(Timeout.Infinite);
        }
    }
}
