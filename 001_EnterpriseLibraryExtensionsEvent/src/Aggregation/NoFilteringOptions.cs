using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EnterpriseLibraryExtensions.Events.Aggregation
{
	/// <summary>
	/// Keeps every enlisted event. Default <see cref="EventAggregationScope.Options"/> of every scope.
	/// </summary>
	public sealed class NoFilteringOptions :
		IScopeOptions
	{
		/// <summary>
		/// <see cref="IScopeOptions.RemoveDuplicates" />
		/// </summary>
		/// <param name="enlistedEventHandlers">The enlisted event handlers.</param>
		/// <returns>All the enlisted events.</returns>
		public ReadOnlyCollection<IEnlistedEventHandler> RemoveDuplicates(IEnumerable<IEnlistedEventHandler> enlistedEventHandlers)
		{
			if (enlistedEventHandlers == null)
			{
				throw new ArgumentNullException("enlistedEventHandlers");
			}

			return new ReadOnlyCollection<IEnlistedEventHandler>(enlistedEventHandlers.ToList());
		}
	}
}
