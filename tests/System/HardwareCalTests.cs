using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ObneTec;
using ObneTec.VNAException;
using VallaLio.Impl;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// The hardware cals the caller starts through the diagnostics: the automatic and the manual 10 MHz reference cal and the source cal.
    /// </summary>
    [Collection("System")]
    public class HardwareCalTests
    {
        private readonly VesuviusSystem system;

        public HardwareCalTests(VesuviusSystem system)
        {
            this.system = system;
        }

        /// <summary>
        /// Runs an automatic reference cal to the status it logs; the system measures and sweeps afterwards. The check given
        /// runs while the cal is in progress.
        /// </summary>
        internal static void RunAutoCal(StartedSystem system, IAutoSystemReferenceCal autoCal, MTEnum.CalStatus logged, Action whileRunning)
        {
            IHardwareCal hardwareCal = system.System.Diagnostics.HardwareCal;
            autoCal.Perform();
            Assert.True(hardwareCal.CalInProgress);
            whileRunning();
            system.Channel1.CurrentApplication.Commit();

            Assert.True(autoCal.CalCompleteAutoEvent.WaitOne(TimeSpan.FromSeconds(10)), "reference cal did not finish");
            // The status is logged just after the completion event is set.
            Assert.True(SpinWait.SpinUntil(() => autoCal.CalInfo.CalExist, TimeSpan.FromSeconds(5)));
            Assert.Equal(logged, autoCal.CalInfo.LastCalPerformStatus);
            Assert.Equal(100f, autoCal.PercentageComplete);
            Assert.False(hardwareCal.CalInProgress);
            Assert.Equal(MTEnum.SystemStateEnum.MEAS, system.System.SystemState);
            system.WaitForSweeps();
        }

        [Fact]
        public void AutoTenMHzCalRunsOnTheInstrumentAndSweepingResumes()
        {
            IAutoSystemReferenceCal autoCal = system.System.Diagnostics.HardwareCal.TenMHzCal.AutoCal;
            // A second cal is refused while this one runs.
            RunAutoCal(system, autoCal, MTEnum.CalStatus.DONE, () => Assert.Throws<VNASystemException>(() => autoCal.Perform()));
        }

        /// <summary>
        /// Runs a manual reference cal at the DAC number the caller entered: the instrument runs the cal at it and sweeping
        /// resumes. The entered number is given back afterwards.
        /// </summary>
        internal static void RunManualCalAtEnteredDac(StartedSystem system, IManualSystemReferenceCal manualCal, Action perform, Func<uint> queryDac)
        {
            IHardwareCal hardwareCal = system.System.Diagnostics.HardwareCal;
            uint dac = manualCal.DacNumber;
            try
            {
                manualCal.DacNumber = 1500;
                perform();
                Assert.True(hardwareCal.CalInProgress);
                system.Channel1.CurrentApplication.Commit();

                Assert.True(SpinWait.SpinUntil(() => !hardwareCal.CalInProgress, TimeSpan.FromSeconds(10)), "manual cal did not finish: " + system.System.SystemState + " at " + ((HardwareCal)hardwareCal).PercentageComplete + " %");
                Assert.Equal(1500u, queryDac());
                Assert.Equal(MTEnum.SystemStateEnum.MEAS, system.System.SystemState);
                system.WaitForSweeps();
            }
            finally
            {
                manualCal.DacNumber = dac;
            }
        }

        [Fact]
        public void ManualTenMHzCalRunsAtTheEnteredDacAndSweepingResumes()
        {
            Manual10MHzCal manualCal = (Manual10MHzCal)system.System.Diagnostics.HardwareCal.TenMHzCal.ManualCal;
            RunManualCalAtEnteredDac(system, manualCal, manualCal.Perform, manualCal.QueryDACNum);
        }

        [Fact]
        public void AbortingTheRunningAutoTenMHzCalEndsItAndSweepingResumes()
        {
            AbortWhileRunning(autoCal =>
            {
                autoCal.AbortCal();
                system.Channel1.CurrentApplication.Commit();
            });
        }

        [Fact]
        public void AbortingTheCurrentHardwareCalEndsTheRunningAutoTenMHzCal()
        {
            AbortWhileRunning(autoCal => system.System.Diagnostics.HardwareCal.AbortCurrentHardwareCal());
        }

        /// <summary>Starts the automatic 10 MHz cal and aborts it as given (the abort sent with a commit) once it runs: the abort is reported, the cal does not complete.</summary>
        private void AbortWhileRunning(Action<Auto10MHzCal> abort)
        {
            IHardwareCal hardwareCal = system.System.Diagnostics.HardwareCal;
            Auto10MHzCal autoCal = (Auto10MHzCal)hardwareCal.TenMHzCal.AutoCal;
            bool abortSent = false, completed = false;
            // Aborted from the progress report, so the abort reaches the instrument while the cal runs.
            EventHandler<OneParamEventArg<float>> abortWhileRunning = (sender, e) =>
            {
                if (e.Arg1 > 0 && !abortSent)
                {
                    abortSent = true;
                    abort(autoCal);
                }
            };
            EventHandler<OneParamEventArg<MTEnum.CalStatus>> onCompleted = (sender, e) => completed = true;
            using (ManualResetEventSlim aborted = new ManualResetEventSlim())
            {
                EventHandler<OneParamEventArg<MTEnum.CalStatus>> onAborted = (sender, e) => aborted.Set();
                autoCal.PercentageCompleteChangeEvent += abortWhileRunning;
                autoCal.CalAbortCompleteEvent += onAborted;
                autoCal.CalStatusEvent += onCompleted;
                try
                {
                    autoCal.Perform();
                    system.Channel1.CurrentApplication.Commit();

                    Assert.True(aborted.Wait(TimeSpan.FromSeconds(10)), "the abort was not reported");
                    Assert.False(hardwareCal.CalInProgress);
                    Assert.Equal(MTEnum.SystemStateEnum.MEAS, system.System.SystemState);
                    system.WaitForSweeps();
                    Assert.False(completed, "the aborted cal completed");
                }
                finally
                {
                    autoCal.PercentageCompleteChangeEvent -= abortWhileRunning;
                    autoCal.CalAbortCompleteEvent -= onAborted;
                    autoCal.CalStatusEvent -= onCompleted;
                }
            }
        }

        /// <summary>
        /// Runs a reference cal's automatic cal, saves it to a file and loads the file back with another DAC number: the
        /// loaded cal's status carries the time stamp of the run that was saved and the instrument holds the loaded DAC.
        /// </summary>
        internal static void SavedCalLoadsBack(StartedSystem system, ISystemReferenceCal cal)
        {
            IHardwareCal hardwareCal = system.System.Diagnostics.HardwareCal;
            cal.CalInfo.TimeStamp = DateTime.MinValue;
            cal.AutoCal.Perform();
            system.Channel1.CurrentApplication.Commit();
            Assert.True(cal.AutoCal.CalCompleteAutoEvent.WaitOne(TimeSpan.FromSeconds(10)), "reference cal did not finish");
            // The run's status and time stamp are logged just after the completion event is set.
            Assert.True(SpinWait.SpinUntil(() => !hardwareCal.CalInProgress && cal.CalInfo.TimeStamp != DateTime.MinValue && cal.CalInfo.CalExist, TimeSpan.FromSeconds(5)));
            DateTime calTime = cal.CalInfo.TimeStamp;
            string path = Path.Combine(Path.GetTempPath(), "ReferenceCal-" + Guid.NewGuid() + ".xml"), edited = path + ".xml";
            try
            {
                Assert.True(cal.SaveCal(path));
                cal.CalInfo.TimeStamp = DateTime.MinValue;
                uint dac = cal.ManualCal.QueryDACNum() + 1234;
                FactoryCalFiles.Edit(path, edited, "//DacNum", dac.ToString());

                Task<bool> load = Task.Run(() => cal.LoadCal(edited));
                Assert.True(load.Wait(TimeSpan.FromSeconds(10)), "the instrument did not answer the loaded cal");
                Assert.True(load.Result);
                Assert.Equal(calTime, cal.CalInfo.TimeStamp);
                Assert.Equal(dac, cal.ManualCal.QueryDACNum());
                system.WaitForSweeps();
            }
            finally
            {
                FactoryCalFiles.Delete(path, edited);
            }
        }

        [Fact]
        public void TenMHzCalSavedAfterARunLoadsBackAsTheLoadedCal()
        {
            SavedCalLoadsBack(system, system.System.Diagnostics.HardwareCal.TenMHzCal);
        }

        [Fact]
        public void TenMHzCalFileWithAnEmptyCalElementFailsToLoad()
        {
            ISystemReferenceCal cal = system.System.Diagnostics.HardwareCal.TenMHzCal;
            string path = Path.Combine(Path.GetTempPath(), "ReferenceCal-" + Guid.NewGuid() + ".xml");
            try
            {
                File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<HardwareCal CalType=\"TenMHzCal\" />\n");
                Task<bool> load = Task.Run(() => cal.LoadCal(path));
                Assert.True(load.Wait(TimeSpan.FromSeconds(10)), "the load of the empty cal did not end");
                Assert.False(load.Result);
            }
            finally
            {
                FactoryCalFiles.Delete(path);
            }
        }

        [Fact]
        public void ACalLoadTheInstrumentDoesNotAnswerFailsAndUnlocksTheFrontPanel()
        {
            HardwareCal hardwareCal = (HardwareCal)system.System.Diagnostics.HardwareCal;
            // A cal name the controller sends nothing for: the instrument gets no load, so it never answers.
            hardwareCal.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.None;
            Task load = Task.Run(() => hardwareCal.LoadCalFile((TenMHzCal)hardwareCal.TenMHzCal));
            AggregateException failed = Assert.Throws<AggregateException>(() => load.Wait(TimeSpan.FromSeconds(20)));
            Assert.IsType<VNASystemException>(failed.InnerException);
            Assert.False(system.System.FrontPanelLockedOut, "the front panel stayed locked");
            system.WaitForSweeps();
        }

        [Fact]
        public void SourceCalRunsOnTheInstrumentAndSweepingResumes()
        {
            IHardwareCal hardwareCal = system.System.Diagnostics.HardwareCal;
            SourceCal sourceCal = (SourceCal)hardwareCal.SourceCal;

            sourceCal.Perform();
            Assert.True(hardwareCal.CalInProgress);
            system.Channel1.CurrentApplication.Commit();

            Assert.True(sourceCal.CalCompleteAutoEvent.WaitOne(TimeSpan.FromSeconds(10)), "source cal did not finish");
            // The status is logged just after the completion event is set.
            Assert.True(SpinWait.SpinUntil(() => sourceCal.CalInfo.CalExist, TimeSpan.FromSeconds(5)), "source cal logged " + sourceCal.CalInfo.LastCalPerformStatus);
            Assert.False(hardwareCal.CalInProgress);
            Assert.Equal(MTEnum.SystemStateEnum.MEAS, system.System.SystemState);
            system.WaitForSweeps();

            // The saved cal loads back; a file with six source coefficients (the cal holds five) is a failed load.
            ISourceCal cal = hardwareCal.SourceCal;
            Func<string, bool> load = file =>
            {
                Task<bool> loading = Task.Run(() => cal.LoadCal(file));
                Assert.True(loading.Wait(TimeSpan.FromSeconds(10)), "the instrument did not answer the loaded cal");
                return loading.Result;
            };
            string path = Path.Combine(Path.GetTempPath(), "SourceCal-" + Guid.NewGuid() + ".xml"), edited = path + ".xml";
            try
            {
                Assert.True(cal.SaveCal(path));
                FactoryCalFiles.Edit(path, edited, "//HardwareCal[@CalType='PretuneCal']/Coefficients/Source", "1.5;2;0;0;0;0");
                Assert.False(load(edited));
                Assert.True(load(path));
            }
            finally
            {
                FactoryCalFiles.Delete(path, edited);
            }
            system.WaitForSweeps();
        }

        [Fact]
        public void AFlatPowerCalTheVesuviusChannelCannotRunLeavesTheFrontPanelUnlocked()
        {
            IFlatTestPortCalibration flatCal = system.Channel1.CurrentApplication.LinearFrequencySweep.PortPowerCollection[MTEnum.PortNumberEnum.Port1].FlatTestPort;
            // The cal enters its power cal state, which locks the front panel, before its sweep fails on Vesuvius's channel configuration.
            Assert.Throws<InvalidCastException>(() => flatCal.Perform());
            Assert.False(system.System.FrontPanelLockedOut, "the front panel stayed locked");
            system.WaitForSweeps();
        }

        [Fact]
        public void PowerMeterCalsTheVesuviusChannelCannotRunLeaveItMeasuring()
        {
            IHardwareCal hardwareCal = system.System.Diagnostics.HardwareCal;
            FlatTestPortCalibration flatCal = (FlatTestPortCalibration)system.Channel1.CurrentApplication.LinearFrequencySweep.PortPowerCollection[MTEnum.PortNumberEnum.Port1].FlatTestPort;
            LoCal loCal = (LoCal)hardwareCal.LoCals[MTEnum.IntSrcEnum.INT_SOURCE_1];
            AlcCal alcCal = (AlcCal)hardwareCal.AlcCal;
            // The power meter sweeps are built on the Krakatoa channel's cal tables; Vesuvius's channel configuration has none.
            Assert.Throws<InvalidCastException>(() => flatCal.Perform());
            Assert.Throws<InvalidCastException>(() => loCal.Perform(MTEnum.HardwareCalBand.HighBand));
            alcCal.PerformOnePortLowOrHighBand(MTEnum.ALCPartialType.CalibratePower, MTEnum.PortNumberEnum.Port1, MTEnum.LowHighCalBand.High,
                MTEnum.PowerMeterChannel.Channel1, 13);
            Assert.False(hardwareCal.CalInProgress);
            Assert.Equal(MTEnum.SystemStateEnum.MEAS, system.System.SystemState);
            SourceCalRunsOnTheInstrumentAndSweepingResumes();
        }

        /// <summary>
        /// The board's info messages go to the handler of their display id: an external phase cal's completion on the channel
        /// overview to the plain message handler, a power id's message to the external source handler.
        /// </summary>
        [Fact]
        public void DspInfoMessagesReachTheHandlerOfTheirDisplayId()
        {
            InfoHam ham = new InfoHam();
            ham.Dispatch(AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.CH_OVERVIEW, AC_ManagedDspTypes.DspConst.STATUS_TYPE.EXT_SRC_FPC_DONE);
            ham.Dispatch(AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.DSI_PW, AC_ManagedDspTypes.DspConst.STATUS_TYPE.START_GETING_POINT_SCANS_EXT_SRC_DATA);
            // The handlers run on pool threads, in no set order.
            string[] raised = new string[2];
            Assert.True(ham.Raised.TryTake(out raised[0], 5000) && ham.Raised.TryTake(out raised[1], 5000));
            Array.Sort(raised, StringComparer.Ordinal);
            Assert.Equal(new[] { "external source DSI_PW", "object EXT_SRC_FPC_DONE" }, raised);
        }

        private class InfoHam : VallaLio.Impl.HardwareAbstraction.HardwareAbstractionClass
        {
            internal readonly BlockingCollection<string> Raised = new BlockingCollection<string>();

            internal InfoHam()
            {
                DspInfoAsObject += (sender, e) => Raised.Add("object " + e.m_Status);
                DspExtSrcInfo += (sender, e) => Raised.Add("external source " + e.m_Id);
            }

            /// <summary>Dispatches a message of a bare PCMSG_HEADER: status, sub statuses, id, channel, value type, value.</summary>
            internal void Dispatch(AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID id, AC_ManagedDspTypes.DspConst.STATUS_TYPE status)
            {
                MemoryStream m = new MemoryStream();
                BinaryWriter w = new BinaryWriter(m);
                foreach (uint field in new uint[] { (uint)status, 0, 0, (uint)id, 0, (uint)AC_ManagedDspTypes.DspConst.DSP_DATA_TYPE.TYPE_VOID, 0 })
                {
                    w.Write(field);
                }
                DispatchDspInfoEvent(new AC_Ham.DspInfoEventArgs { byteData = m.ToArray() });
            }
        }
    }
}
