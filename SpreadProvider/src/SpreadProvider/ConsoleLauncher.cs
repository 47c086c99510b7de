using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Text;

namespace SpreadProvider
{
    internal static class ConsoleLauncher
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static string[] CommandLineArgs;

        public static void Main() { Run(); }

        public static void Run()
        {
            CommandLineArgs = Environment.GetCommandLineArgs();
            // Index 0 is the program path, so a length of 3 means exactly an address and a port.
            if (Program.CommandLineArgs != null && Program.CommandLineArgs.Length == 3)
            {
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(Program.CommandLineArgs[1]), Microsoft.FSharp.Compatibility.Int32Module.of_string(Program.CommandLineArgs[2]));
                Program.startAgent(endPoint);
                // The agent runs in the background; pressing Enter stops this provider.
                Console.ReadLine();
            }
            else
            {
                PrintfFormat<Unit, TextWriter, Unit, Unit, Unit> fmt = new PrintfFormat<Unit, TextWriter, Unit, Unit, Unit>("Usage: FSpreadProvider <idaddr> <port>");
                Printf.fprintfn<Unit>(Console.Out, fmt);
            }
        }
    }
}
