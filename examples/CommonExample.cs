using System;
using RenraTo.MakeST.Common;

namespace Examples
{
    /// <summary>RenraTo.MakeST.Common: prints the connection constants of the machine contract.</summary>
    public static class CommonExample
    {
        public static void Run(string[] args)
        {
            Console.WriteLine("AppName={0} InstanceName={1} HostName={2}", ConnectionInfo.AppName, ConnectionInfo.InstanceName, ConnectionInfo.HostName ?? "(none)");
        }
    }
}
