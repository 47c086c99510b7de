/*
 * Runs the console program's agent end to end. Each test starts one or two agents with
 * Program.startAgent on the harness daemon's endpoint and posts command lines as Input._Command.
 * It then waits for text in the shared captured output. Because all agents print into one buffer,
 * the checks count occurrences rather than look at positions. Each agent's private group is picked
 * out by its match index.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Xunit;

/// <summary>Each job of the console, typed into Program.startAgent's agent against the daemon stand-in.</summary>
public class ConsoleJobTests
{
    static MailboxProcessor<Program.Input> Start(Harness h, out string privateGroup)
    {
        // Counting earlier connections lets the second Start wait for a total of 2 and then take
        // match [1]. That match is its own name, not the first agent's.
        int before = h.Count("Private group is");
        MailboxProcessor<Program.Input> agent = Program.startAgent(h.EndPoint);
        h.WaitFor("Private group is", before + 1);
        // The second part stops at a space or a period, so the period that ends "Private group is
        // #x#y." is not part of the name.
        privateGroup = Regex.Matches(h.Output, "Private group is (#[^ ]+#[^ .]+)")[before].Groups[1].Value;
        return agent;
    }

    static void Type(MailboxProcessor<Program.Input> agent, string line)
    {
        agent.Post(new Program.Input._Command(line));
    }

    /// <summary>Two consoles A and B, both in group g.</summary>
    static MailboxProcessor<Program.Input>[] BothInGroup(Harness h, out string a, out string b)
    {
        MailboxProcessor<Program.Input>[] agents = { Start(h, out a), Start(h, out b) };
        Type(agents[0], "j g");
        // A's own join must be printed before B joins. A then prints one change and both print the
        // second, so "2 members" appears exactly twice.
        h.WaitFor("  Group: g has 1 members.");
        Type(agents[1], "j g");
        h.WaitFor("  Group: g has 2 members.", 2);
        return agents;
    }

    [Fact]
    public void LauncherWithoutAddressAndPortPrintsUsage()
    {
        using (Harness h = new Harness())
        {
            SpreadConsole.Bootstrap.Run();
            Assert.Equal("Usage: FSpreadConsole <idaddr> <port>\n", h.Output);
        }
    }

    [Fact]
    public void JoinIsSeenByEveryMember()
    {
        using (Harness h = new Harness())
        {
            string a, b;
            BothInGroup(h, out a, out b);
            // Three changes: one at A for its own join, plus one each at A and B for B's join.
            Assert.Equal(3, h.Count("Membership change.\n"));
        }
    }

    [Fact]
    public void SendReachesEveryMemberOrOnePrivateGroup()
    {
        using (Harness h = new Harness())
        {
            string a, b;
            MailboxProcessor<Program.Input>[] agents = BothInGroup(h, out a, out b);
            Type(agents[1], "s g 10");
            // A group message is printed by both members, hence the count of two.
            h.WaitFor("Message: Received 10 bytes from " + b + " to g \n", 2);
            Type(agents[0], "s " + b + " 5");
            // A's message to itself comes after anything sent to A before it.
            Type(agents[0], "s " + a + " 6");
            // Once the 6-byte message has arrived, the 5-byte one has too. A count of 1 shows that
            // only B printed it.
            h.WaitFor("Received 6 bytes");
            h.WaitFor("Message: Received 5 bytes from " + a + " to " + b + " \n");
            Assert.Equal(1, h.Count("Received 5 bytes"));
        }
    }

    [Fact]
    public void BulkMessagesArriveUnprinted()
    {
        using (Harness h = new Harness())
        {
            string a, b;
            MailboxProcessor<Program.Input>[] agents = BothInGroup(h, out a, out b);
            // This sends three 4-byte bulk messages. The 1-byte send after them is waited for at
            // both members, so by then the bulk messages have arrived and printed nothing.
            Type(agents[0], "b g 4 3");
            Type(agents[0], "s g 1");
            h.WaitFor("Received 1 bytes", 2);
            Assert.Equal(0, h.Count("Received 4 bytes"));
        }
    }

    [Fact]
    public void LeaveIsToldToTheLeaverAndTheRest()
    {
        using (Harness h = new Harness())
        {
            string a, b;
            Type(BothInGroup(h, out a, out b)[0], "l g");
            h.WaitFor("Left group g.\n");
            // One "1 members" line is already there from A's first join, so two means B has seen A
            // leave.
            h.WaitFor("  Group: g has 1 members.", 2);
        }
    }

    [Fact]
    public void DisconnectEndsTheConnectionAndTellsTheRest()
    {
        using (Harness h = new Harness())
        {
            string a, b;
            Type(BothInGroup(h, out a, out b)[0], "d");
            h.WaitFor("Disconnected.\n");
            // As with leave, the count includes the line from A's first join.
            h.WaitFor("  Group: g has 1 members.", 2);
        }
    }

    [Fact]
    public void EmptyLineOrEndOfInputKillsTheConnection()
    {
        using (Harness h = new Harness())
        {
            string a;
            // An empty line ends the loop with a disconnect.
            new Program.ConsoleInputLoop(Start(h, out a)).Invoke("");
            h.WaitFor("Disconnected.\n");
            // At end of input ReadLine gives null; the loop must stop the connection and return.
            MailboxProcessor<Program.Input> agent = Start(h, out a);
            // Running on a task with a timeout turns a loop that never returns into a failure
            // instead of a hang.
            Assert.True(Task.Run(() => new Program.ConsoleInputLoop(agent).Invoke(null)).Wait(10000));
            // The count includes the disconnect from the empty line above.
            h.WaitFor("Disconnected.\n", 2);
        }
    }

    [Fact]
    public void IncompleteAndUnknownCommandsAreIgnored()
    {
        using (Harness h = new Harness())
        {
            string a;
            MailboxProcessor<Program.Input> agent = Start(h, out a);
            Type(agent, "s g");
            Type(agent, "j");
            Type(agent, "zzz");
            // A bad number is ignored too, and the console goes on taking commands.
            Type(agent, "s g many");
            Type(agent, "b g 1 x");
            Type(agent, "s " + a + " 1");
            h.WaitFor("Received 1 bytes");
            // Comparing the whole output proves the ignored lines printed nothing.
            Assert.Equal("Connected. Private group is " + a + ".\nMessage: Received 1 bytes from " + a + " to " + a + " \n", h.Output);
        }
    }

    [Fact]
    public void NoDaemonIsReportedWithTheSocketError()
    {
        using (Harness h = new Harness())
        {
            // Binding to port 0 and then stopping yields a loopback port with no listener, so the
            // connect is refused.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            IPEndPoint endPoint = (IPEndPoint)closed.LocalEndpoint;
            closed.Stop();
            Program.startAgent(endPoint);
            // The only expected output is one line, so its newline marks the end.
            h.WaitFor("\n");
            Assert.Equal("Disconnected - Connection refused.\n", h.Output);
        }
    }
}
