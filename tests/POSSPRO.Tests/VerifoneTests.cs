/*
 * Starts the card-terminal program as a separate process on a free loopback port and waits until
 * it accepts connections. The tests then run the pairing and counter requests through
 * VerifoneHelper against it. The settings helper writes the terminal address and the pairing label
 * into the preferences before the calls that take no address. Dispose kills the process after
 * every test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LorroNia;
using POSSPRO_Verifone;
using Xunit;

namespace POSSPRO.Tests
{
    /// <summary>
    /// Pairing the card terminal (the Verifone settings screen), against the terminal stand-in on
    /// a free loopback port.
    /// </summary>
    public class VerifoneTests : IDisposable
    {
        /// <summary>
        /// The running terminal process, killed in Dispose.
        /// </summary>
        private readonly Process terminal;
        private readonly string address;

        public VerifoneTests()
        {
            TestDatabase.Fresh();
            Assert.False(LorroNia.Migration.Migration.RunDBMigrationHasErrors());

            // Binding port 0 makes the system pick a free port. The listener is stopped again so
            // the terminal process can bind that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            address = "127.0.0.1:" + port;

            string root = AppContext.BaseDirectory;
            // Climbs from the test output folder up to the folder that holds POSSPRO.sln, from
            // which the terminal's build output is found.
            while (!File.Exists(Path.Combine(root, "POSSPRO.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            // The port is the process's only argument, and the dll path is quoted in case it holds
            // spaces.
            terminal = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(root, "stubs", "VerifoneTerminal", "bin", "Debug", "net10.0", "VerifoneTerminal.dll") + "\" " + port)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
            // Up to 100 connection attempts 100 ms apart, about ten seconds in all. The
            // constructor returns at the first successful connect and otherwise ends without
            // failing.
            for (int tries = 0; tries < 100; tries++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        private static void SetPreference(string description, string value)
        {
            // Value and description are bound as named parameters rather than joined into the SQL.
            DBConnect.ExecuteQuery("UPDATE pos_system_preferences SET preferenceValue = @value WHERE preferenceDescription = @description",
                new System.Collections.Generic.Dictionary<string, string> { { "@value", value }, { "@description", description } });
        }

        public void Dispose()
        {
            terminal.Kill();
            terminal.WaitForExit();
        }

        [Fact]
        public void PairedPosGetsItsMacKeyAndTheTerminalKnowsItsLabel()
        {
            // Pairing is done with the address passed directly, before any preference is set.
            var paired = VerifoneHelper.SendRegisterCommand("123456", address);

            Assert.Equal("-1", paired["RESULT_CODE"]);
            // The MAC key arrives as Base64 and must decode to 32 bytes.
            Assert.Equal(32, Convert.FromBase64String(paired["MAC_KEY"]).Length);

            SetPreference("VerifoneIp", address);
            SetPreference("VerifoneMacLabel", paired["MAC_LABEL"]);
            // The counter request takes no address, so it runs only after the address and label
            // preferences are written. A fresh pairing must report a counter of "0".
            var counter = VerifoneHelper.GetCounterCommand();
            Assert.Equal("-1", counter["RESULT_CODE"]);
            Assert.Equal("0", counter["COUNTER"]);
        }

        [Fact]
        public void UnreachableTerminalIsReportedAsNotDecided()
        {
            // Killing the process first leaves nothing listening on the port.
            terminal.Kill();
            terminal.WaitForExit();
            SetPreference("VerifoneIp", address);

            var answer = VerifoneHelper.SendRegisterCommand("123456", address);

            // The code returned for a failed connection must not count as decisive, and the
            // connectivity check must report false.
            Assert.False(VerifoneHelper.DecisiveResultCode(answer["RESULT_CODE"]));
            Assert.False(VerifoneHelper.CanCommunicateWithTerminal());
        }
    }
}
