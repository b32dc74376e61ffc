/*
 * Runs the program end to end against the Python script stubs/mfd.py, which serves the
 * registration service. Tests call Program.Main with command-line arguments and check the text it
 * writes to the console. MfdFixture makes a fresh temporary folder the current directory, so
 * relative file names resolve there. xUnit shares that one fixture with every test and disposes it
 * after them, so registrations stay on the server from one test to the next.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace RegCClient.Tests
{
    /// <summary>
    /// Starts the MFD's stand-in (stubs/mfd.py) on a free port, in a folder that holds the registration files,
    /// and trusts its certificate in that folder's own Mono store; a second stand-in's certificate stays untrusted.
    /// </summary>
    public class MfdFixture : IDisposable
    {
        public readonly string Host, UntrustedHost;
        private readonly Process stub, untrustedStub;

        public MfdFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the build output folder until an ancestor holds stubs. Trimming the
            // trailing slash makes GetDirectoryName drop a level, so /repo/tests/bin/Debug/
            // becomes /repo/tests/bin. With no such ancestor the loop ends only with an exception.
            while (!Directory.Exists(Path.Combine(root, "stubs")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            // The N format gives 32 hex digits without hyphens, so each fixture gets its own
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "RegCClientTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in new[] { "Registration.xml", "Eip_Reg.xml" })
            {
                File.Copy(Path.Combine(root, "examples", file), Path.Combine(folder, file));
            }
            // NoName.xml lacks a Name, and NotRegistered.xml names a registration that no test
            // adds; both feed the failure cases of the theory below.
            File.WriteAllText(Path.Combine(folder, "NoName.xml"), "<Settings><Registration><Url>https://a</Url></Registration><BrowserType>Default</BrowserType></Settings>");
            File.WriteAllText(Path.Combine(folder, "NotRegistered.xml"), "<Settings><Registration><Name>Never Added</Name></Registration><BrowserType>Default</BrowserType></Settings>");
            Directory.SetCurrentDirectory(folder);
            // Set before any process starts, so the servers and cert-sync inherit it along with
            // the current directory.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);

            stub = Start(root, "mfd.pem", out Host);
            untrustedStub = Start(root, "other.pem", out UntrustedHost);
            // mfd.pem is a relative path, resolved in the current directory set above; only this
            // certificate is synced, so other.pem stays untrusted.
            Process.Start("cert-sync", "--quiet --user mfd.pem").WaitForExit();
        }

        private static Process Start(string root, string cert, out string host)
        {
            // The script path is quoted so a root with spaces stays one argument; stdout is
            // redirected so the port can be read below.
            Process process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "mfd.py") + "\" 0 admin secret " + cert)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            host = "127.0.0.1:" + process.StandardOutput.ReadLine();
            return process;
        }

        public void Dispose()
        {
            stub.Kill();
            untrustedStub.Kill();
        }
    }

    public class ProgramTests : IClassFixture<MfdFixture>
    {
        private readonly string host, untrustedHost;

        public ProgramTests(MfdFixture mfd)
        {
            host = mfd.Host;
            untrustedHost = mfd.UntrustedHost;
        }

        /// <summary>
        /// Swaps the process-wide Console.Out to capture what Main prints, and restores it in
        /// finally even if Main throws. xUnit runs the tests of one class one at a time, so
        /// captures don't mix.
        /// </summary>
        private static string Run(params string[] args)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                Program.Main(args);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private string Mfd(string operation, string file = null)
        {
            return file == null ? Run(host, "admin", "secret", operation) : Run(host, "admin", "secret", operation, file);
        }

        [Fact]
        public void HelpSwitchPrintsUsage()
        {
            string output = Run("/?");
            Assert.Contains("Usage:", output);
            Assert.DoesNotContain("Error", output);
        }

        [Fact]
        public void TooFewArgumentsPrintsErrorAndUsage()
        {
            string output = Run("127.0.0.1:1", "admin", "x");
            Assert.Contains("Error: Please supply the required command line arguments", output);
            Assert.Contains("Usage:", output);
        }

        [Fact]
        public void NothingListeningIsNotReachable()
        {
            string output = Run("127.0.0.1:1", "admin", "x", "list");
            Assert.Contains("Error: MFD is not reachable", output);
            Assert.DoesNotContain("Registered applications", output);
        }

        [Fact]
        public void ConnectPrintsInterfaceVersion()
        {
            Assert.Contains("Info: Registration Web Service Version is:1.0.0", Mfd("list"));
        }

        [Fact]
        public void AddCurrentFormatThenListShowsIt()
        {
            Assert.DoesNotContain("Error", Mfd("add", "Registration.xml"));
            // Carriage returns are removed, so the name must stand on a whole line of its own
            // under either line ending.
            Assert.Contains("\nScan To Archive\n", Mfd("list").Replace("\r", ""));
        }

        [Fact]
        public void AddOldFormatThenListShowsIt()
        {
            Assert.DoesNotContain("Error", Mfd("add", "Eip_Reg.xml"));
            Assert.Contains("\nPrint From Web\n", Mfd("list").Replace("\r", ""));
        }

        [Fact]
        public void DeleteThenListNoLongerShowsIt()
        {
            Mfd("add", "Eip_Reg.xml");
            Assert.DoesNotContain("Error", Mfd("delete", "Eip_Reg.xml"));
            Assert.DoesNotContain("Print From Web", Mfd("list"));
        }

        [Theory]
        [InlineData("delete", "NotRegistered.xml", "Error: Get Registration Failed")]
        [InlineData("add", "Missing.xml", "Missing.xml Not Found!")]
        [InlineData("add", "NoName.xml", "Error: Add registration failed")]
        [InlineData("frobnicate", null, "Warning: Operation is not successful.")]
        public void ErrorPathsSayWhatFailed(string operation, string file, string expected)
        {
            Assert.Contains(expected, Mfd(operation, file));
        }

        [Fact]
        public void WrongPasswordIsNotReachable()
        {
            // A wrong password must produce the same message as a port with nothing listening.
            Assert.Contains("Error: MFD is not reachable", Run(host, "admin", "wrong", "list"));
        }

        [Fact]
        public void UntrustedOrMisnamedCertificateIsNotReachable()
        {
            Assert.Contains("Error: MFD is not reachable", Run(untrustedHost, "admin", "secret", "list"));
            Assert.Contains("Error: MFD is not reachable", Run(host.Replace("127.0.0.1", "localhost"), "admin", "secret", "list"));
        }
    }
}
