using System.Drawing;

namespace ObneTec
{
    /// <summary>
    /// Default display colors of the analyzer.
    /// </summary>
    public static class MTConstants
    {
        #region Display colors
        /// <summary>Default background.</summary>
        public static readonly Color DfltBackGroundColor = Color.Black;
        /// <summary>Default background in inverted colors.</summary>
        public static readonly Color DfltBackGroundColorInvert = Color.White;
        /// <summary>Default main graticule.</summary>
        public static readonly Color DfltMainGraticuleColor = Color.Gray;
        /// <summary>Default main graticule in inverted colors.</summary>
        public static readonly Color DfltMainGraticuleColorInvert = Color.DimGray;
        /// <summary>Default sub graticule.</summary>
        public static readonly Color DfltSubGraticuleColor = Color.FromArgb(64, 64, 64);
        /// <summary>Default limit line.</summary>
        public static readonly Color DfltLimitLineColor = Color.Red;
        /// <summary>Default marker.</summary>
        public static readonly Color DfltMarkerColor = Color.White;
        /// <summary>Default marker in inverted colors.</summary>
        public static readonly Color DfltMarkerColorInvert = Color.Black;
        /// <summary>Default gain compression indicator.</summary>
        public static readonly Color DfltGCIndicatorColor = Color.Orange;
        /// <summary>Default gain compression indicator in inverted colors.</summary>
        public static readonly Color DfltGCIndicatorColorInvert = Color.DarkOrange;

        /// <summary>Default data trace colors, one per trace.</summary>
        public static readonly Color[] DfltDataTraceColor = new Color[]
        {
            Color.Yellow, Color.LightGreen, Color.Cyan, Color.Magenta,
            Color.FromArgb(255, 127, 0), Color.FromArgb(127, 191, 0), Color.FromArgb(0, 191, 127), Color.FromArgb(0, 127, 255),
            Color.FromArgb(127, 0, 255), Color.FromArgb(255, 63, 127), Color.FromArgb(191, 159, 0), Color.FromArgb(191, 191, 63),
            Color.FromArgb(0, 159, 191), Color.FromArgb(63, 63, 255), Color.FromArgb(191, 31, 191), Color.FromArgb(127, 0, 255)
        };

        /// <summary>Default memory trace colors: the data trace colors at half brightness.</summary>
        public static readonly Color[] DfltMemoryTraceColor = Dim(DfltDataTraceColor);
        #endregion

        private static Color[] Dim(Color[] colors)
        {
            Color[] result = new Color[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                result[i] = Color.FromArgb(colors[i].R / 2, colors[i].G / 2, colors[i].B / 2);
            }
            return result;
        }
    }
}
