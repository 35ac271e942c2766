/*
 * Checks that a disposed StopwatchHelper records a timing under its name, and that SaveToFile
 * writes the timing into a perf_*.txt file in an Exceptions folder beside the assembly. The test
 * searches every such file for "::PerfLogTest::" and then deletes them all.
 */
using System.IO;
using System.Linq;
using Common.Classes;
using Xunit;

namespace NorviTor.Tests
{
    public class StopwatchHelperTests
    {
        [Fact]
        public void PerfLogIsWrittenIntoExceptionsBesideTheProgram()
        {
            var appDir = Path.GetDirectoryName(typeof(StopwatchHelper).Assembly.Location);
            var folder = Path.Combine(appDir, "Exceptions");
            using (new StopwatchHelper("PerfLogTest"))
            {
            }

            StopwatchHelper.SaveToFile();

            // If the folder was never created, an empty array is used, so Assert.Contains fails
            // instead of Directory.GetFiles throwing.
            var files = Directory.Exists(folder) ? Directory.GetFiles(folder, "perf_*.txt") : new string[0];
            Assert.Contains(files, f => File.ReadAllText(f).Contains("::PerfLogTest::"));
            foreach (var f in files)
                File.Delete(f);
        }
    }
}
