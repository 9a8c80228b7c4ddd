using System;
using System.Diagnostics.CodeAnalysis;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// <see cref="EnterpriseLibraryExtensions.Events.IHandlesEvent{TEventType}" />
	/// </summary>
	public abstract class HandlesEvent<TEventType> :
		IHandlesEvent<TEventType>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HandlesEvent{TEventType}"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "The HandlesEvent<TEventType> has an specific control when a class inherits from it.")]
		protected HandlesEvent()
			: this(false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HandlesEvent{TEventType}"/> class with specific <paramref name="executeAsync"/> option.
		/// </summary>
		/// <param name="executeAsync">Indicates if the event handler should be executed in another thread (asynchronously).</param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "The HandlesEvent<TEventType> has an specific control when a class inherits from it.")]
		protected HandlesEvent(bool executeAsync)
		{
			// Fixed at construction. Only the immediate Raise path honors it; entries raised on
			// scope dispose run synchronously whatever this says.
			ExecuteAsync = executeAsync;
		}

		/// <summary>
		/// Handles the event raised.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="args">The event arguments.</param>
		protected abstract void Handle(object sender,
			EventArgs<TEventType> args);

		/// <summary>
		/// <see cref="IHandlesEvent.EventType" />
		/// </summary>
		public Type EventType
		{
			// The filtering options group entries by this value, so it must be the event type, not
			// the handler type.
			get { return typeof(TEventType); }
		}

		/// <summary>
		/// <see cref="IHandlesEvent.ExecuteAsync" />
		/// </summary>
		public bool ExecuteAsync { get; private set; }

		/// <summary>
		/// <see cref="EnterpriseLibraryExtensions.Events.IHandlesEvent.OnEvent" />
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The args.</param>
		public void OnEvent(object sender,
		                    object args)
		{
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

			EventsTracer.TraceInformation("Responding to event. Sender: {0}, Arguments: {1}", sender, args);

			// args must be a TEventType instance; anything else throws InvalidCastException. The
			// object is wrapped in a new EventArgs on every call.
			Handle(sender,
				new EventArgs<TEventType>((TEventType) args));

			EventsTracer.TraceInformation("Event handled.");
		}
	}
}
