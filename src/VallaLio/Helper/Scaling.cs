/*
 * Static autoscale entry points for a trace, a channel or all channels. The trace and channel
 * forms come with and without a number.
 */
using System;

namespace VallaLio.Helper
{
	[Serializable]
	public class Scaling
	{
        public static void AutoscaleTrace(int traceNum) {}

        public static void AutoscaleTrace(){}

        public static void AutoscaleChannel(){}

        public static void AutoscaleChannel(int chanNum) {}

        public static void AutoscaleAllChannels(){
        }
   }
}
