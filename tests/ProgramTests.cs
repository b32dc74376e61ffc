using System;
using System.IO;
using Xunit;

namespace RegCClient.Tests
{
    public class ProgramTests
    {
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
    }
}
