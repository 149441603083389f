using System;

namespace QUARAREN
{
	public static class QUARARENConstants
	{
		/// <summary>
		/// Ticks of TimeSpan and Stopwatch.Elapsed in one second.
		/// </summary>
		public const long TICKS_IN_SECONDS = TimeSpan.TicksPerSecond;
	}
}
