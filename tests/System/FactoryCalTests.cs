/*
 * Round-trips calibration files through the instrument. LoadEditedAndReadBack saves the current
 * cals, writes a copy with XPath-selected elements set to given text and loads that copy. It then
 * saves again, checks each edited value reads back, and finally reloads the first save and deletes
 * the temporary files. Save and load are passed in as Func<string, bool>, so each test can plug in
 * a cal's own pair or a wrapper around it. The Vesuvius tests use the shared "System" fixture,
 * while the Krakatoa tests use their own KrakatoaSystem fixture and run ALC cals before the round
 * trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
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
            // Cast to the concrete class, whose save and load methods are passed in; the strings
            // that follow are XPath/value pairs.
            VesuviusCal cal = (VesuviusCal)system.System.Diagnostics.HardwareCal.VesuviusCal;
            FactoryCalFiles.LoadEditedAndReadBack(system, cal.SaveAllHardwareCal, cal.LoadAllHardwareCal,
                "//HardwareCal[@CalType='TimeBaseCal']/DacNum", "1234",
                "//HardwareCal[@CalType='KFactor']/Gain_30dB/Imag", "-0.25",
                "//HardwareCal[@CalType='VCO']/LOVoltageTuning/Point_4", "4000000000;77");
        }

        [Fact]
        public void FactoryRFCalThruModelsHoldEveryPortPair()
        {
            // Built for four ports; the Port34 pair must be present and report its own port id.
            FactoryRFCalThruModelCollection thrus = new FactoryRFCalThruModelCollection(ObneTec.MTEnum.PortNumberEnum.Port4);
            Assert.Equal(ObneTec.MTEnum.TransmissionPort.Port34, ((FactoryRFCalThruModel)thrus[ObneTec.MTEnum.TransmissionPort.Port34]).PortId);
        }
    }

    /// <summary>The hardware cals the diagnostics hold, their status read from the instrument, saved into one file and loaded back.</summary>
    [Collection("System")]
    public class AllHardwareCalTests
    {
        private readonly VesuviusSystem system;

        public AllHardwareCalTests(VesuviusSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void AllHardwareCalsTheInstrumentReportsAreSavedAndLoadedBack()
        {
            ObneTec.IHardwareCal hardwareCal = system.System.Diagnostics.HardwareCal;
            ObneTec.ILoCal loCal = hardwareCal.LoCals[ObneTec.MTEnum.IntSrcEnum.INT_SOURCE_1];
            // Clears the timestamp and the existence flag locally, so the assert after
            // QueryAllCalStatus shows they were filled in again from the instrument.
            hardwareCal.TenMHzCal.CalInfo.TimeStamp = DateTime.MinValue;
            ((HardwareCalStatus)loCal.HighBandCalInfo).CalExist = false;
            ((HardwareCal)hardwareCal).QueryAllCalStatus();
            Assert.NotEqual(DateTime.MinValue, hardwareCal.TenMHzCal.CalInfo.TimeStamp);
            Assert.True(hardwareCal.SourceCal.CalInfo.CalExist && hardwareCal.TenMHzCal.CalInfo.CalExist && loCal.HighBandCalInfo.CalExist
                && hardwareCal.AlcCal.AlcCalPorts[ObneTec.MTEnum.PortNumberEnum.Port1].HighBandCalInfo.CalExist);
            // The load waits for the instrument's answer to each cal it hands on.
            FactoryCalFiles.LoadEditedAndReadBack(system, hardwareCal.SaveAllHWCal, path =>
                {
                    // Runs the load on a task and waits up to 10 seconds, so a load that never
                    // returns fails the test instead of hanging it; the result counts only if the
                    // wait succeeded.
                    Task<bool> load = Task.Run(() => hardwareCal.LoadAllHWCal(path));
                    return load.Wait(TimeSpan.FromSeconds(10)) && load.Result;
                },
                "//HardwareCal[@CalType='PretuneCal']/Coefficients/Source", "1.5;2;0;0;0",
                "//HardwareCal[@CalType='TenMHzCal']/TimeStamp/Year", "2025", "//HardwareCal[@CalType='TenMHzCal']/TimeStamp/Month", "3",
                "//HardwareCal[@CalType='TenMHzCal']/TimeStamp/Day", "3", "//HardwareCal[@CalType='TenMHzCal']/DacNum", "1234",
                "//HardwareCal[@CalType='LOCal']//TimeStamp/Year", "2025", "//HardwareCal[@CalType='AlcCal']//TimeStamp/Year", "2025",
                "//HardwareCal[@CalType='AlcCal']/P1_AlcCal/LOW_FREQ/TimeStamp/Year", "2025");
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
            ObneTec.IAlcCal alcCal = system.System.Diagnostics.HardwareCal.AlcCal;
            // The ALC cal's own file is saved over an ALC offset cal.
            system.WaitForSweeps();
            // A port 1 high-band offset-detector-only ALC cal is started, then committed, and the
            // test waits up to 30 seconds for it to exist and for the system to be back in MEAS.
            alcCal.PerformOnePortLowOrHighBand(ObneTec.MTEnum.ALCPartialType.AlcOffSetDetectorCalOnly, ObneTec.MTEnum.PortNumberEnum.Port1,
                ObneTec.MTEnum.LowHighCalBand.High, ObneTec.MTEnum.PowerMeterChannel.Channel1, 13);
            system.Channel1.CurrentApplication.Commit();
            Assert.True(SpinWait.SpinUntil(() => alcCal.AlcOffsetCalInfo.CalExist && system.System.SystemState == ObneTec.MTEnum.SystemStateEnum.MEAS,
                TimeSpan.FromSeconds(30)), "the ALC offset cal did not complete");
            // Ports 1 and 2 each get an ALC cal before the round trip.
            KrakatoaHardwareCalTests.RunAlcCal(system, ObneTec.MTEnum.PortNumberEnum.Port1);
            KrakatoaHardwareCalTests.RunAlcCal(system, ObneTec.MTEnum.PortNumberEnum.Port2);
            ObneTec.IMsVesuviusCal cal = system.System.Diagnostics.HardwareCal.KrakatoaCal;
            string held = Path.Combine(Path.GetTempPath(), "AlcCal-" + Guid.NewGuid() + ".xml");
            List<string> heldPoints = new List<string>();
            FactoryCalFiles.LoadEditedAndReadBack(system, cal.SaveAllHardwareCal, path =>
                {
                    // The wrapper runs twice: once for the edited file and once in the finally
                    // block with the original save. So heldPoints[0] is the point read after the
                    // edited load.
                    bool loaded = cal.LoadAllHardwareCal(path);
                    // Port 1's ALC table in the instrument after the load, as the ALC cal's own file saves it: the DAC;power of its fourth point.
                    Assert.True(alcCal.SaveCal(held));
                    XmlDocument doc = new XmlDocument();
                    doc.Load(held);
                    heldPoints.Add(doc.SelectSingleNode("//P1_AlcCal/HIGH_FREQ/AlcCalData/*[1]/PowerCal/Point_3").InnerText);
                    FactoryCalFiles.Delete(held);
                    return loaded;
                },
                "//HardwareCal[@CalType='IFFilterCal']/B2", "9",
                "//HardwareCal[@CalType='TimeBaseCal']/DacNum", "4321",
                "/AllHardwareCal/HardwareCal[@CalType='LO']/Temperature", "31.5",
                "/AllHardwareCal/HardwareCal[@CalType='ALC']/PowerAndDacTable[1]/Index3", "-1.5, 3, 0, 1",
                "/AllHardwareCal/HardwareCal[@CalType='ALC']/PowerAndDacTable[2]/Index3", "-2.5, 3, 0, 2");
            // The edited first ALC table's Index3 entry is expected to show in the ALC cal's own
            // file as the DAC;power pair "3;-1.5".
            Assert.Equal("3;-1.5", heldPoints[0]);
        }

        [Fact]
        public void VcoCalLoadedFromItsFileIsHeldByTheInstrument()
        {
            ObneTec.IMsVesuviusCal cal = system.System.Diagnostics.HardwareCal.KrakatoaCal;
            // Uses the VCO cal's own save/load pair, so only the VCO entries go through the round
            // trip.
            FactoryCalFiles.LoadEditedAndReadBack(system, cal.SaveVCOCal, cal.LoadVCOCal,
                "//HardwareCal[@CalType='VCO']/SrcVoltageTuning/Point_6", "3000000000;66",
                "//HardwareCal[@CalType='VCO']/LOVoltageTuning/Point_4", "4000000000;77");
        }
    }

    /// <summary>Factory cal files of the tests: values set in and read from their XML.</summary>
    internal static class FactoryCalFiles
    {
        /// <summary>
        /// Saves the instrument's cals, loads a copy with the given path/value pairs set, saves again and finds the values
        /// held; the instrument gets its own cals back afterwards.
        /// </summary>
        internal static void LoadEditedAndReadBack(StartedSystem system, Func<string, bool> save, Func<string, bool> load, params string[] pathsAndValues)
        {
            // Three unique temp files: the original save, the edited copy and the read-back.
            string saved = NewPath(), edited = NewPath(), readBack = NewPath();
            try
            {
                Assert.True(save(saved));
                Edit(saved, edited, pathsAndValues);
                Assert.True(load(edited));
                Assert.True(save(readBack));
                AssertHolds(readBack, pathsAndValues);
            }
            finally
            {
                // Reloads the original save even when an assert failed, but its result is not
                // checked; Delete skips any file that was never written.
                load(saved);
                Delete(saved, edited, readBack);
            }
            // Lies outside the finally block, so it is skipped when an assert or the restore
            // throws.
            system.WaitForSweeps();
        }

        private static string NewPath()
        {
            return Path.Combine(Path.GetTempPath(), "FactoryCal-" + Guid.NewGuid() + ".xml");
        }

        /// <summary>Writes a copy of a file with the elements found by each path/value pair set to the value.</summary>
        internal static void Edit(string from, string to, params string[] pathsAndValues)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(from);
            // Even indexes hold XPath expressions and the next index holds their text. Only the
            // first matching node is set, and a path that matches nothing throws on the null
            // result.
            for (int i = 0; i < pathsAndValues.Length; i += 2)
            {
                doc.SelectSingleNode(pathsAndValues[i]).InnerText = pathsAndValues[i + 1];
            }
            doc.Save(to);
        }

        private static void AssertHolds(string path, params string[] pathsAndValues)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            for (int i = 0; i < pathsAndValues.Length; i += 2)
            {
                // Only the first match of each path is compared.
                Assert.Equal(pathsAndValues[i + 1], doc.SelectSingleNode(pathsAndValues[i]).InnerText);
            }
        }

        internal static void Delete(params string[] paths)
        {
            foreach (string path in paths)
            {
                if (File.Exists(path))
                {
                    // Attributes are reset to Normal first, because File.Delete throws on a
                    // read-only file.
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
            }
        }
    }
}
