using System;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// Handles an event of certain type composed by two event args: sender and args.
	/// </summary>
	public interface IHandlesEvent
	{
		/// <summary>
		/// Gets the type of event handled.
		/// </summary>
		Type EventType { get; }

		/// <summary>
		/// Gets a value indicating if this event handler is executed synchronously or asynchronously.
		/// </summary>
		bool ExecuteAsync { get; }

		/// <summary>
		/// Responds to a certain event.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="args">The event arguments.</param>
		void OnEvent(object sender, object args);
	}
}
