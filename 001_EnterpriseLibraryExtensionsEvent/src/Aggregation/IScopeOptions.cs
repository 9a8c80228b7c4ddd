using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EnterpriseLibraryExtensions.Events.Aggregation
{
	/// <summary>
	/// Filtering options used by the <see cref="EventAggregationScope"/> to group, filter and raise enlisted events when the scope is finished.
	/// </summary>
	public interface IScopeOptions
	{
		/// <summary>
		/// Removes duplicates from <see cref="IEnlistedEventHandler"/> events.
		/// </summary>
		/// <param name="enlistedEventHandlers">The enlisted event handlers.</param>
		/// <returns><see cref="ReadOnlyCollection{T}" /></returns>
		ReadOnlyCollection<IEnlistedEventHandler>RemoveDuplicates(IEnumerable<IEnlistedEventHandler> enlistedEventHandlers);
	}
}
