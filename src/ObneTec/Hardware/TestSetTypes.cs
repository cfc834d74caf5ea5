using System;

namespace ObneTec
{
    #region Test sets
    /// <summary>Constants of the millimetre-wave test sets.</summary>
    public static class TestSetConst
    {
        /// <summary>Test set bands; the value is the band's slot in the test set collection.</summary>
        public enum TestSetBand
        {
            /// <summary>Broadband mode.</summary>
            BROADBAND,
            /// <summary>Band II.</summary>
            BandII,
            /// <summary>Band II via D.</summary>
            BandIIviaD,
            /// <summary>Band II ia D.</summary>
            BandIIiaD,
            /// <summary>Band IV.</summary>
            BandIV,
            /// <summary>Band V via D.</summary>
            BandVviaD,
            /// <summary>Band V.</summary>
            BandV,
            /// <summary>Band VI.</summary>
            BandVI,
            /// <summary>Band VI via D.</summary>
            BandVIviaD,
            /// <summary>Band VIII.</summary>
            BandVIII,
            /// <summary>Band VIII via D.</summary>
            BandVIIIviaD,
            /// <summary>Band IX.</summary>
            BandIX,
            /// <summary>Broadband BB4 module.</summary>
            BB4
        }
    }
    #endregion

    #region Triggers
    /// <summary>Whether a trigger assignment is valid.</summary>
    public enum ValidTriggerAssignment
    {
        /// <summary>Valid.</summary>
        Yes,
        /// <summary>Not valid.</summary>
        No
    }

    /// <summary>Assignment of one trigger signal to a backplane line and line type.</summary>
    [Serializable]
    public struct TriggerAssignment
    {
        /// <summary>Creates an assignment on no line, marked valid or not.</summary>
        public TriggerAssignment(bool isValid)
        {
            Trigger = MTEnum.Triggers.BackPlaneTrigger0;
            TriggerLine = MTEnum.BackPlaneTriggerLines.NA;
            TriggerLineType = MTEnum.TriggerPXILineType.NA;
            IsTriggerAssignmentValid = isValid ? ValidTriggerAssignment.Yes : ValidTriggerAssignment.No;
        }

        /// <summary>Gets or sets the trigger signal.</summary>
        public MTEnum.Triggers Trigger { get; set; }

        /// <summary>Gets or sets the backplane line.</summary>
        public MTEnum.BackPlaneTriggerLines TriggerLine { get; set; }

        /// <summary>Gets or sets the line type.</summary>
        public MTEnum.TriggerPXILineType TriggerLineType { get; set; }

        /// <summary>Gets or sets whether the assignment is valid.</summary>
        public ValidTriggerAssignment IsTriggerAssignmentValid { get; set; }

        /// <summary>Gets Output for the output signals, Input for the others.</summary>
        public MTEnum.TriggerCategory TriggerCategory
        {
            get
            {
                switch (Trigger)
                {
                    case MTEnum.Triggers.Output0:
                    case MTEnum.Triggers.Output1:
                    case MTEnum.Triggers.Output2:
                    case MTEnum.Triggers.Output3:
                        return MTEnum.TriggerCategory.Output;
                    default:
                        return MTEnum.TriggerCategory.Input;
                }
            }
        }
    }
    #endregion

    #region Limit output
    /// <summary>Polarity of the rear-panel limit output.</summary>
    public enum OutputPolarityEnum
    {
        /// <summary>Active high.</summary>
        ActiveHigh,
        /// <summary>Pass drives the line high.</summary>
        Positive,
        /// <summary>Pass drives the line low.</summary>
        Negative
    }
    #endregion
}
