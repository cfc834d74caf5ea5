using System;
using System.IO;
using System.Xml;
using VallaLio.Impl;
using Xunit;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// The factory hardware cals of the Vesuvius model: saved from the instrument into one file and loaded back into it.
    /// </summary>
    [Collection("System")]
    public class FactoryCalTests
    {
        private readonly VesuviusSystem system;

        public FactoryCalTests(VesuviusSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void AllFactoryHardwareCalsLoadedFromAFileAreHeldByTheInstrument()
        {
            VesuviusCal cal = (VesuviusCal)system.System.Diagnostics.HardwareCal.VesuviusCal;
            string saved = FactoryCalFiles.NewPath(), edited = FactoryCalFiles.NewPath(), readBack = FactoryCalFiles.NewPath();
            try
            {
                Assert.True(cal.SaveAllHardwareCal(saved));
                FactoryCalFiles.Edit(saved, edited,
                    "//HardwareCal[@CalType='TimeBaseCal']/DacNum", "1234",
                    "//HardwareCal[@CalType='KFactor']/Gain_30dB/Imag", "-0.25",
                    "//HardwareCal[@CalType='VCO']/LOVoltageTuning/Point_4", "4000000000;77");

                Assert.True(cal.LoadAllHardwareCal(edited));
                Assert.True(cal.SaveAllHardwareCal(readBack));

                FactoryCalFiles.AssertHolds(readBack,
                    "//HardwareCal[@CalType='TimeBaseCal']/DacNum", "1234",
                    "//HardwareCal[@CalType='KFactor']/Gain_30dB/Imag", "-0.25",
                    "//HardwareCal[@CalType='VCO']/LOVoltageTuning/Point_4", "4000000000;77");
            }
            finally
            {
                // The instrument gets its own tables back.
                cal.LoadAllHardwareCal(saved);
                FactoryCalFiles.Delete(saved, edited, readBack);
            }
            system.WaitForSweeps();
        }
    }

    /// <summary>The factory hardware cals of the Krakatoa model, saved into one file and loaded back.</summary>
    public class KrakatoaFactoryCalTests : IClassFixture<KrakatoaSystem>
    {
        private readonly KrakatoaSystem system;

        public KrakatoaFactoryCalTests(KrakatoaSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void AllFactoryHardwareCalsLoadedFromAFileAreHeldByTheInstrument()
        {
            KrakatoaCal cal = (KrakatoaCal)system.System.Diagnostics.HardwareCal.KrakatoaCal;
            string saved = FactoryCalFiles.NewPath(), edited = FactoryCalFiles.NewPath(), readBack = FactoryCalFiles.NewPath();
            try
            {
                Assert.True(cal.SaveAllHardwareCal(saved));
                FactoryCalFiles.Edit(saved, edited,
                    "//HardwareCal[@CalType='IFFilterCal']/B2", "9",
                    "//HardwareCal[@CalType='TimeBaseCal']/DacNum", "4321");

                Assert.True(cal.LoadAllHardwareCal(edited));
                Assert.True(cal.SaveAllHardwareCal(readBack));

                FactoryCalFiles.AssertHolds(readBack,
                    "//HardwareCal[@CalType='IFFilterCal']/B2", "9",
                    "//HardwareCal[@CalType='TimeBaseCal']/DacNum", "4321");
            }
            finally
            {
                cal.LoadAllHardwareCal(saved);
                FactoryCalFiles.Delete(saved, edited, readBack);
            }
            system.WaitForSweeps();
        }
    }

    /// <summary>Factory cal files of the tests: values set in and read from their XML.</summary>
    internal static class FactoryCalFiles
    {
        internal static string NewPath()
        {
            return Path.Combine(Path.GetTempPath(), "FactoryCal-" + Guid.NewGuid() + ".xml");
        }

        /// <summary>Writes a copy of a file with the elements found by each path/value pair set to the value.</summary>
        internal static void Edit(string from, string to, params string[] pathsAndValues)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(from);
            for (int i = 0; i < pathsAndValues.Length; i += 2)
            {
                doc.SelectSingleNode(pathsAndValues[i]).InnerText = pathsAndValues[i + 1];
            }
            doc.Save(to);
        }

        internal static void AssertHolds(string path, params string[] pathsAndValues)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            for (int i = 0; i < pathsAndValues.Length; i += 2)
            {
                Assert.Equal(pathsAndValues[i + 1], doc.SelectSingleNode(pathsAndValues[i]).InnerText);
            }
        }

        internal static void Delete(params string[] paths)
        {
            foreach (string path in paths)
            {
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
            }
        }
    }
}
