namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// Enlisted event handler to be raised when using <see cref="Aggregation.EventAggregationScope"/>.
	/// </summary>
	public interface IEnlistedEventHandler
	{
		/// <summary>
		/// The object that raised the event.
		/// </summary>
		object Sender { get; }

		/// <summary>
		/// The event arguments.
		/// </summary>
		object Args { get; }

		/// <summary>
		/// The <see cref="IHandlesEvent"/>.
		/// </summary>
		IHandlesEvent EventHandler { get; }
	}
}
