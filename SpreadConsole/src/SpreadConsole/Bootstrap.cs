/*
 * Starts the console client: with exactly three argument entries it builds an endpoint from the
 * second and third, starts the agent on it and hands the first console line to an input loop bound
 * to that agent; otherwise it prints a usage line.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Compatibility;
using Microsoft.FSharp.Control;

#endregion

[assembly: AssemblyVersion("0.0.0.0")]

namespace SpreadConsole
{
    internal static class Bootstrap
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static string[] CommandLineArgs;

        public static void Main() { Run(); }

        public static void Run()
        {
            // Environment.GetCommandLineArgs puts the program path at index 0, so user arguments
            // start at index 1.
            CommandLineArgs = System.Environment.GetCommandLineArgs();

            System.String[] argv = Program.CommandLineArgs;
            if (argv != null && argv.Length == 3)
            {
                // IPAddress.Parse throws on malformed address text, and IPEndPoint throws if the
                // port falls outside 0 to 65535.
                System.Net.IPEndPoint endpoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(argv[1]), Int32Module.of_string(argv[2]));

                MailboxProcessor<Program.Input> mailboxProcessor = Program.startAgent(endpoint);

                FastFunc<string, Unit> inputLoop = new Program.ConsoleInputLoop(mailboxProcessor);
                // Only the first console line is passed in here; any further reading is left to
                // the loop.
                inputLoop.Invoke(System.Console.ReadLine());
            }
            else
            {
                PrintfFormat<Unit, TextWriter, Unit, Unit, Unit> fmt = new PrintfFormat<Unit, TextWriter, Unit, Unit, Unit>("Usage: FSpreadConsole <idaddr> <port>");
                Printf.fprintfn(Console.Out, fmt);
            }
        }
    }
}
