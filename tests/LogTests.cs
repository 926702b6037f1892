/*
 * Checks that FILog writes the error line and filters traces by level, and that setting FileName
 * carries lines already written into the new file, which Reset then deletes.
 */
using System.IO;
using Belnelia.ZALDETIA.FastIterator;
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class LogTests
    {
        [Fact]
        public void TraceBelowLevelIsWrittenAndFileNameCarriesTheLogOver()
        {
            string first = Path.GetTempFileName();
            string second = Path.GetTempFileName();
            FILog log = new FILog(first);
            log.Level = 3;
            log.Error("broken");
            log.Trace("shown", 3);
            log.Trace("hidden", 4);
            // After Level becomes 11, a level-5 trace is still left out of the file.
            log.Level = 11;
            log.Trace("still hidden", 5);
            Assert.Equal(new[] { "Error: broken", "Information (3): shown" }, File.ReadAllLines(first));

            log.FileName = second;
            log.Trace("more", 0);
            Assert.Equal(new[] { "Error: broken", "Information (3): shown", "Information (0): more" },
                File.ReadAllLines(second));

            log.Reset();
            Assert.False(File.Exists(second));
            // Reset removed only the second file, so the first temp file is deleted here.
            File.Delete(first);
        }
    }
}
