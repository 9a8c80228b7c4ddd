using System.Diagnostics.CodeAnalysis;

namespace EnterpriseLibraryExtensions.Events.Aggregation
{
	/// <summary>
	/// Event aggregation mode to specify when events are raised synchronized when there are other instances of <see cref="EventAggregationScope"/> enlisted.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "The embedded values are not related to be used as flags.")]
	public enum EventAggregationMode
	{
		/// <summary>
		/// Required scope in order to avoid raising events from current scope. If the scope is nested in another scope, the events are passed to the outer scope.
		/// </summary>
		Required,
		
		/// <summary>
		/// The scope is required to be new each time. Events raised in it are raised synchronously during the dispose of the scope.
		/// </summary>
		RequireNew,

		/// <summary>
		/// The scope is used to mark a piece of code as excluded of normal event processing. Events are raised at once.
		/// </summary>
		Disable
	}
}
