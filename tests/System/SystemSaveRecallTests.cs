/*
 * Saves and recalls the whole system setup and the state file on the shared Vesuvius fixture, and
 * checks the helper that stores dictionaries under names. Each recall test records the current
 * values, saves, changes and commits them, recalls the file, and checks that the recorded values
 * are back. Its finally block then sets the values back and deletes the file, so later tests in
 * the collection start from the original setup. The temp file names are fixed, which relies on
 * xUnit running the tests of one collection one after another.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using ObneTec;
using ObneTec.Sweep;
using VallaLio.Impl;
using VNAException = ObneTec.VNAException;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// Saving the setup of the whole system (all channels and the system settings) to a file and recalling it.
    /// </summary>
    [Collection("System")]
    public class SystemSaveRecallTests
    {
        private readonly VesuviusSystem system;

        public SystemSaveRecallTests(VesuviusSystem system)
        {
            this.system = system;
        }

        /// <summary>
        /// Read again on each use through the current application, so after a recall it points at
        /// whatever sweep is current then.
        /// </summary>
        private IFrequencySweep Sweep
        {
            get { return system.Channel1.CurrentApplication.AppAccessPoint.FrequencySweep; }
        }

        [Fact]
        public void RecallBringsBackPointsFormatAndSystemSettingsAndTheChannelSweeps()
        {
            ISystemControl sysCtrl = system.System;
            string file = Path.Combine(Path.GetTempPath(), "tsys-system-recall.zip");
            int points = Sweep.NumPoints;
            MTEnum.GraphTypeEnum format = system.Channel1.CurrentApplication.TraceCollection[0].GraphType;
            MTEnum.ConvMode conv = sysCtrl.SparamConvMode;
            Color marker = sysCtrl.ColorConfig.MarkerNormal;
            // The save writes the system settings only over a system file already in the
            // serialization folder (a first recall writes one); write it as that recall does.
            new SystemConfigurationManager().SaveSystemControl(sysCtrl);
            // Saved before anything is changed, so the file holds the values recorded just above.
            sysCtrl.SaveAllChannelSetup(file);
            try
            {
                // Adding 10 makes the value differ from the saved one, for example 201 saved
                // against 211 live.
                Sweep.NumPoints = points + 10;
                system.Channel1.CurrentApplication.TraceCollection[0].GraphType = MTEnum.GraphTypeEnum.Phase;
                sysCtrl.SparamConvMode = MTEnum.ConvMode.MA;
                sysCtrl.ColorConfig.MarkerNormal = Color.Red;
                system.Channel1.CurrentApplication.Commit();
                // Committing and waiting means the recall has to replace a setup that is already
                // applied and sweeping, not just pending edits.
                system.WaitForSweeps();

                sysCtrl.RecallAllChannelSetup(file);

                Assert.Equal(points, Sweep.NumPoints);
                Assert.Equal(format, system.Channel1.CurrentApplication.TraceCollection[0].GraphType);
                Assert.Equal(conv, sysCtrl.SparamConvMode);
                Assert.Equal(marker, sysCtrl.ColorConfig.MarkerNormal);
                // The recalled setup is committed and swept so it is applied before the finally
                // block changes anything.
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
            }
            finally
            {
                // Restores each changed value whether or not the recall passed, then commits once.
                Sweep.NumPoints = points;
                system.Channel1.CurrentApplication.TraceCollection[0].GraphType = format;
                sysCtrl.SparamConvMode = conv;
                sysCtrl.ColorConfig.MarkerNormal = marker;
                system.Channel1.CurrentApplication.Commit();
                File.Delete(file);
            }
        }

        [Fact]
        public void StateRecallBringsBackTheSavedPointsAndRefusesABlankNameOrAMissingFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "tsys-state-recall.zip");
            int points = Sweep.NumPoints;
            system.System.SaveState(file);
            try
            {
                Sweep.NumPoints = points + 10;
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();

                // The state recall alone must bring back the saved point count.
                system.System.RecallState(file);

                Assert.Equal(points, Sweep.NumPoints);
                // A name of only spaces is refused with an argument exception, while a path that
                // does not exist fails at recall with a system exception.
                Assert.Throws<VNAException.VNAArgumentException>(() => system.System.SaveState("  "));
                Assert.Throws<VNAException.VNASystemException>(() => system.System.RecallState(Path.Combine(Path.GetTempPath(), "tsys-no-such-state.zip")));
                // Commits and waits so the recalled state is applied and swept before the finally
                // block.
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
            }
            finally
            {
                Sweep.NumPoints = points;
                system.Channel1.CurrentApplication.Commit();
                File.Delete(file);
            }
        }

        [Fact]
        public void TwoDictionariesWithTheSameKeysAreSavedIntoOneObjectAndReadBack()
        {
            // One SerializationInfo receives both dictionaries, so the entries are kept apart only
            // by the names "First" and "Second".
            SerializationInfo info = new SerializationInfo(typeof(object), new FormatterConverter());
            Dictionary<int, string> first = new Dictionary<int, string> { { 1, "a" } };
            Dictionary<int, string> second = new Dictionary<int, string> { { 1, "b" } };
            SerializerHelper.SerializeGenericCollection(info, new StreamingContext(), ref first, "First");
            SerializerHelper.SerializeGenericCollection(info, new StreamingContext(), ref second, "Second");

            // Both dictionaries use key 1, so reading "a" and "b" back shows that neither entry
            // overwrote the other.
            Assert.Equal("a", SerializerHelper.DeSerializeGenericCollection<int, string>(info, new StreamingContext(), "First")[1]);
            Assert.Equal("b", SerializerHelper.DeSerializeGenericCollection<int, string>(info, new StreamingContext(), "Second")[1]);
        }
    }
}
