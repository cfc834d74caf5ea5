/*
 * Exercises the service log through the system control and the static MtELWrapper writers. Only
 * error entries count toward the error count, and clearing sets the count back to zero. A refused
 * empty file name leaves logging working. A saved file holds the entries in the order written, or
 * a "No Errors" note when the log is empty. The counts are absolute, so each test clears the log
 * before writing.
 */
using System.IO;
using ObneTec;
using VallaLio.Impl;
using Xunit;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// The service log: clearing it, counting its errors and writing it to a file.
    /// </summary>
    [Collection("System")]
    public class ServiceLogTests
    {
        private readonly ISystemControl control;

        public ServiceLogTests(VesuviusSystem system)
        {
            control = system.System;
        }

        [Fact]
        public void OnlyErrorsAreCountedAndClearEmptiesTheLog()
        {
            control.ClearServiceLog();
            MtELWrapper.WriteErrorToServiceLog("tsys first error");
            MtELWrapper.WriteInfoToServiceLog("tsys note");
            MtELWrapper.WriteErrorToServiceLog("tsys second error");
            // Two errors and one info entry were written, so the count is 2: info entries are not
            // counted.
            Assert.Equal(2u, control.GetErrorCountFromServiceLog());
            control.ClearServiceLog();
            Assert.Equal(0u, control.GetErrorCountFromServiceLog());
        }

        [Fact]
        public void AFileNameRefusedLeavesTheLogCounting()
        {
            control.ClearServiceLog();
            // The empty name is refused with an ArgumentException or a subclass of it; the error
            // written next must still be counted, which gives 1.
            Assert.ThrowsAny<System.ArgumentException>(() => control.SaveServiceLogToFile(""));
            MtELWrapper.WriteErrorToServiceLog("tsys after a refused name");
            Assert.Equal(1u, control.GetErrorCountFromServiceLog());
            control.ClearServiceLog();
        }

        [Fact]
        public void SavedFileHoldsEveryEntryOrNoErrors()
        {
            string file = Path.Combine(Path.GetTempPath(), "tsys-service.log");
            try
            {
                control.ClearServiceLog();
                control.SaveServiceLogToFile(file);
                Assert.Contains("No Errors", File.ReadAllText(file));

                MtELWrapper.WriteErrorToServiceLog("tsys lock lost");
                MtELWrapper.WriteInfoToServiceLog("tsys lock back");
                control.SaveServiceLogToFile(file);
                string text = File.ReadAllText(file);
                Assert.Contains("MODEL: Vesuvius", text);
                // An entry written earlier appears earlier in the saved file.
                Assert.True(text.IndexOf("tsys lock lost") < text.IndexOf("tsys lock back"));
                Assert.DoesNotContain("No Errors", text);
            }
            finally
            {
                control.ClearServiceLog();
                // Clears the log and removes the file even if an assert failed.
                File.Delete(file);
            }
        }
    }
}
