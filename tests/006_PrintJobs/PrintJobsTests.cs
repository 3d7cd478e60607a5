/*
 * Checks the PrintJobs tool against real CUPS queues made for each test; the tool runs under Mono
 * as a child process, and its output is the answer. A queue listing prints each queue with the
 * titles and ids of its held jobs. -D prints the queue's driver name, -O prints whether the queue
 * is enabled, and an unknown queue prints nothing.
 */
using System.IO;
using System.Text.RegularExpressions;
using PortalPlugins.Tests.Printing;
using PortalPlugins.Tests.Support;
using Xunit;

namespace PortalPlugins.Tests.PrintJobs
{
    public class PrintJobsTests
    {
        private static string PrintJobs(string args)
        {
            return Cups.Run("mono", "\"" + Path.Combine(ProgramRun.Root, "006_PrintJobs", "bin", "Debug", "PrintJobs.exe") + "\" " + args);
        }

        [Fact]
        public void ListsTheJobsHeldInTheQueues()
        {
            string queue = Cups.NewQueue();
            try
            {
                // lp gets the document on standard input and holds the job; its reply names the
                // job as queue-N, and the regex keeps N.
                string first = Regex.Match(Cups.Run("lp", "-d " + queue + " -H hold -t \"Badge 1\"", "front"), queue + "-(\\d+)").Groups[1].Value;
                string second = Regex.Match(Cups.Run("lp", "-d " + queue + " -H hold -t Badge2", "back"), queue + "-(\\d+)").Groups[1].Value;
                // The queue, a colon, then for each job its title, an opening bracket, a space,
                // its id, a closing bracket and a comma, then a newline: for example Q:Badge 1[
                // 5],Badge2[ 6],
                string line = queue + ":Badge 1[ " + first + "],Badge2[ " + second + "],\n";
                Assert.Equal(line, PrintJobs(queue));
                // With no argument every queue is listed, so only containment is checked.
                Assert.Contains(line, PrintJobs(""));
                Assert.Equal("", PrintJobs(queue + "x"));
            }
            finally
            {
                Cups.Run("lpadmin", "-x " + queue);
            }
        }

        [Fact]
        public void DriverNameAndOnlineComeFromTheQueue()
        {
            string queue = Cups.NewQueue("Badge Printer 7");
            try
            {
                Assert.Equal("Badge Printer 7", PrintJobs("-D " + queue));
                // True while the queue is enabled, False after cupsdisable.
                Assert.Equal("True", PrintJobs("-O " + queue));
                Cups.Run("cupsdisable", queue);
                Assert.Equal("False", PrintJobs("-O " + queue));
                Assert.Equal("", PrintJobs("-D " + queue + "x"));
            }
            finally
            {
                Cups.Run("lpadmin", "-x " + queue);
            }
        }
    }
}
