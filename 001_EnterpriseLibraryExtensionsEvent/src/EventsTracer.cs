/*
 * Sends event manager and handler trace messages to their own TraceSource, kept apart from the
 * aggregation source so each can be switched on alone.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace EnterpriseLibraryExtensions.Events
{
	[CompilerGenerated]
	internal static class EventsTracer
	{
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "There is no need for validate the given argument here.")]
		internal static void TraceInformation(string message)
		{
			TraceSource.TraceInformation(message);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "There is no need for validate the given argument here.")]
		internal static void TraceInformation(string message, params object[] args)
		{
			TraceSource.TraceInformation(message, args);
		}

		/// <summary>
		/// It is off by default, and only a configured switch for this source name turns output on.
		/// </summary>
		private static readonly TraceSource TraceSource = new TraceSource("EntLibEx.Events", SourceLevels.Off);
	}
}
