using System.Diagnostics.CodeAnalysis;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// Raises events to subscribers.
	/// </summary>
	public interface IEventProducer
	{
		/// <summary>
		/// Raises the specified event with the given sender.
		/// </summary>
		/// <typeparam name="TEventType">The type of the event to raise.</typeparam>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="args">The args of the event.</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "sender can be null.")]
		void Raise<TEventType>(object sender, TEventType args)

			where TEventType : class;
	}
}
