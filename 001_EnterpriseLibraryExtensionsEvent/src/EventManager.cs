using System;
using System.Collections.Generic;
using System.Linq;
using Unity;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// Registry and producer of events.
	/// This is a lightweight implementation that aims to decouple producers and consumers of events within and process.
	/// </summary>
	public sealed class EventManager :
		IEventRegistration,
		IEventProducer
	{
		private readonly IUnityContainer _unityContainer;

		/// <summary>
		/// Initializes a new instance of the <see cref="EventManager"/> class.
		/// </summary>
		/// <param name="unityContainer">The unity container used to resolve the event handlers and comparers.</param>
		internal EventManager(IUnityContainer unityContainer)
		{
			if (unityContainer == null)
			{
				throw new ArgumentNullException("unityContainer");
			}

			_unityContainer = unityContainer;
			EventsTracer.TraceInformation("EventManager constructed with valid Unity container.");
		}

		/// <summary>
		/// Registers as <see cref="IEventRegistration"/> and <see cref="IEventProducer"/> in Unity IoC container (singleton instance).
		/// </summary>
		/// <param name="unityContainer">The unity container used to resolve the event handlers and comparers.</param>
		public static void RegisterInContainer(IUnityContainer unityContainer)
		{
			if (unityContainer == null)
			{
				throw new ArgumentNullException("unityContainer");
			}

			var eventManager = new EventManager(unityContainer);
			// The same instance is registered under both interfaces, so producers and
			// registrations share one manager and one container.
			unityContainer.RegisterInstance<IEventRegistration>(eventManager);
			unityContainer.RegisterInstance<IEventProducer>(eventManager);
			EventsTracer.TraceInformation("EventManager registered as IEventRegistration and IEventProducer in Unity container.");
		}

		/// <summary>
		/// <see cref="EnterpriseLibraryExtensions.Events.IEventRegistration" />
		/// </summary>
		void IEventRegistration.Register<TEventType, TEventHandler>()
		{
			// A fresh name per registration keeps earlier handlers for the same event type from
			// being overwritten, so ResolveAll returns them all; registering one handler type
			// twice makes it run twice.
			_unityContainer.RegisterType<IHandlesEvent<TEventType>, TEventHandler>(Guid.NewGuid().ToString());
			EventsTracer.TraceInformation("EventHandler {0} registered for handling {1}", typeof(TEventHandler), typeof(TEventType));
		}

		/// <summary>
		/// <see cref="EnterpriseLibraryExtensions.Events.IEventRegistration" />
		/// </summary>
		void IEventRegistration.Register<TEventType>(Action<object, EventArgs<TEventType>> action)
		{
			// Registered as an instance, so every raise reuses this InlineEvent, unlike handler
			// classes, which the container builds anew on each resolve.
			_unityContainer.RegisterInstance(Guid.NewGuid().ToString(), (IHandlesEvent<TEventType>) new InlineEvent<TEventType>(action));
			EventsTracer.TraceInformation("Inline EventHandler {0} registered for handling {1}", action.Method.Name, typeof(TEventType));
		}

		/// <summary>
		/// <see cref="EnterpriseLibraryExtensions.Events.IEventProducer" />
		/// </summary>
		/// <typeparam name="TEventType">The type of the event to raise.</typeparam>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="args">The args of the event.</param>
		void IEventProducer.Raise<TEventType>(object sender,
			TEventType args)
		{
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

			//Log all events within the same thread.
			System.Diagnostics.Trace.CorrelationManager.ActivityId = Guid.NewGuid();
			EventsTracer.TraceInformation("Raising event. Sender: {0}, Arguments: {1}", sender ?? "null", args);

			IEnumerable<IHandlesEvent<TEventType>> eventHandlers = ResolveEventHandlers<TEventType>();
			// Count() enumerates the resolved handlers once more before Enlist does.
			EventsTracer.TraceInformation("Event handlers resolved. Count: {0}", eventHandlers.Count());
			// The innermost scope on this thread decides whether handlers run now or when that
			// scope is disposed.
			Aggregation.EventAggregationScope.Enlist(sender, args, eventHandlers);
			EventsTracer.TraceInformation("Sender and arguments enlisted to event handlers.");
		}

		private IEnumerable<IHandlesEvent<TEventType>> ResolveEventHandlers<TEventType>()
		{
			return _unityContainer.ResolveAll<IHandlesEvent<TEventType>>();
		}
	}
}
