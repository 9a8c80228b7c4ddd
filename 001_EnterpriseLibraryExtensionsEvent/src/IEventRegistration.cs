using System;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// Registers event handlers for specific event types to decouple producers and consumers.
	/// </summary>
	public interface IEventRegistration
	{
		/// <summary>
		/// Registers an event handler for the specified event type.
		/// </summary>
		/// <typeparam name="TEventType">The event to register to.</typeparam>
		/// <typeparam name="TEventHandler">The <see cref="EnterpriseLibraryExtensions.Events.IHandlesEvent{TEventType}"/> implementation that will be invoked when the event occurs.</typeparam>
		void Register<TEventType, TEventHandler>()

			where TEventHandler : IHandlesEvent<TEventType>;

		/// <summary>
		/// Registers an event handler for the specified event type.
		/// </summary>
		/// <typeparam name="TEventType">The type of the event to register to.</typeparam>
		/// <param name="action">The action to invoke when the event raisings.</param>
		void Register<TEventType>(Action<object, EventArgs<TEventType>> action);
	}
}
