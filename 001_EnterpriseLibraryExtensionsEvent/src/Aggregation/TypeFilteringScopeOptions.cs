/*
 * Keeps the first enlisted entry for each event type and drops every later one, whatever its
 * sender, args or handler class; the scope passes its collected entries here before raising them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EnterpriseLibraryExtensions.Events.Aggregation
{
	/// <summary>
	/// Filters repeated events by comparing event types.
	/// </summary>
	public class TypeFilteringScopeOptions :
		IScopeOptions
	{
		/// <summary>
		/// <see cref="IScopeOptions.RemoveDuplicates" />
		/// </summary>
		/// <param name="enlistedEventHandlers">The enlisted event handlers.</param>
		/// <returns>The distinct enlisted events.</returns>
		public ReadOnlyCollection<IEnlistedEventHandler> RemoveDuplicates(IEnumerable<IEnlistedEventHandler> enlistedEventHandlers)
		{
			if (enlistedEventHandlers == null)
			{
				throw new ArgumentNullException("enlistedEventHandlers");
			}

			var distinctEventHandlers = new List<IEnlistedEventHandler>();

			foreach (IEnlistedEventHandler enlistedEventHandler in enlistedEventHandlers)
			{
				IEnlistedEventHandler handler = enlistedEventHandler;

				// Matching uses the event type alone and rescans the kept list for each entry. For
				// example, entries of types A, B, A keep A and B, and the second A is dropped.
				if (!distinctEventHandlers.Any(feh => feh.EventHandler.EventType == handler.EventHandler.EventType))
				{
					distinctEventHandlers.Add(enlistedEventHandler);
				}
				else
				{
					EventAggregationTracer.TraceInformation("Removed duplicate event handler {0}", enlistedEventHandler);
				}
			}

			return new ReadOnlyCollection<IEnlistedEventHandler>(distinctEventHandlers);
		}
	}
}
