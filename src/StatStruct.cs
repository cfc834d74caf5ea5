/*
 * Plain holder for one mean, standard deviation and peak-to-peak set, filled by reference during a
 * statistics update and then read back.
 */
namespace VallaLio.Impl
{
	internal class StatStruct : IIStatStruct
	{
		#region IIStatStruct Members
		float meanVal;
		float stdDevVal;
		float peakToPeak;
		public float PeakToPeakVal
		{
			get { return peakToPeak; }
			set { peakToPeak = value; }
		}

		public float StdDevVal
		{
			get { return stdDevVal; }
			set { stdDevVal = value; }
		}

		public float MeanVal
		{
			get { return meanVal; }
			set { meanVal = value; }
		}
		#endregion
		public StatStruct()
		{ }
	}
}
