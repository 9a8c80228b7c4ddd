using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Unity;

namespace EnterpriseLibraryExtensions.Events.Aggregation
{
	/// <summary>
	/// Filters repeated events using the <see cref="EnterpriseLibraryExtensions.Events.IEventComparer{TEventType}"/> implementation 
	/// specified in <see cref="RegisterComparer{TEventType}"/>.
	/// </summary>
	public sealed class FilteringScopeOptions :
		IScopeOptions
	{
		/// <summary>
		/// <see cref="RegisterComparer{TEventType}"/>
		/// </summary>
		internal const string ComparerId = "{51196B1F-5A6F-4F65-9CC3-01DD5A8687E3}";

		/// <summary>
		/// Comparers are registered under ComparerId as IEventComparer&lt;T&gt;, so the closed
		/// interface type, not the name, tells them apart in the container.
		/// </summary>
		private readonly IUnityContainer _unityContainer;
		/// <summary>
		/// Maps an event type to IEventComparer of that event type; at most one comparer per event
		/// type.
		/// </summary>
		private readonly Dictionary<Type, Type> _registeredComparers;

		/// <summary>
		/// Initializes a new instance of the <see cref="FilteringScopeOptions"/> class with an internal <see cref="IUnityContainer"/>.
		/// </summary>
		public FilteringScopeOptions()
			: this(new UnityContainer())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FilteringScopeOptions"/> class with a specific <see cref="IUnityContainer"/>.
		/// </summary>
		/// <param name="unityContainer">The Unity IoC container.</param>
		public FilteringScopeOptions(IUnityContainer unityContainer)
		{
			if (unityContainer == null)
			{
				throw new ArgumentNullException("unityContainer");
			}

			// With the parameterless constructor the container is private, so comparers exist only
			// in this options instance.
			_unityContainer = unityContainer;
			_registeredComparers = new Dictionary<Type, Type>();
			EventAggregationTracer.TraceInformation("New FilteringScopeOptions instance created");
		}

		/// <summary>
		/// Removes duplicates from the enlisted event handlers.
		/// </summary>
		/// <param name="enlistedEventHandlers">THe event handlers to filter.</param>
		/// <returns>Returns the distinct <paramref name="enlistedEventHandlers"/>.</returns>
		public ReadOnlyCollection<IEnlistedEventHandler> RemoveDuplicates(IEnumerable<IEnlistedEventHandler> enlistedEventHandlers)
		{
			if (enlistedEventHandlers == null)
			{
				throw new ArgumentNullException("enlistedEventHandlers");
			}

			EventAggregationTracer.TraceInformation("Removing duplicates with registered comparers.");

			var distinctEventHandlers = new List<IEnlistedEventHandler>();

			foreach (IEnlistedEventHandler enlistedEventHandler in enlistedEventHandlers)
			{
				// Event types without a registered comparer keep every entry.
				IComparer comparer = GetComparer(enlistedEventHandler.EventHandler.EventType);

				bool isDifferent = true;
				if (comparer != null && distinctEventHandlers.Count > 0)
				{
					IEnlistedEventHandler handler = enlistedEventHandler;
					// An entry is dropped only if an earlier kept entry has the same handler and
					// equal args; the first occurrence survives. Example: handler H enlisted with
					// args a1, a2, a1 keeps a1 and a2. The check is quadratic in the number of
					// entries.
					isDifferent = distinctEventHandlers.Count(feh => IsSameHandler(feh.EventHandler, handler.EventHandler) && comparer.Compare(handler.Args, feh.Args) == 0) == 0;
				}

				if (isDifferent)
				{
					distinctEventHandlers.Add(enlistedEventHandler);
				}
			}

			return new ReadOnlyCollection<IEnlistedEventHandler>(distinctEventHandlers);
		}

		/// <summary>
		/// Registers a <see cref="EnterpriseLibraryExtensions.Events.IEventComparer{TEventType}"/>.
		/// </summary>
		/// <typeparam name="TEventType">The type of event to register the comparer for.</typeparam>
		/// <param name="comparer">The comparer to register for the specified event type.</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "RegisterInstance validates the arguments for us.")]
		public void RegisterComparer<TEventType>(IEventComparer<TEventType> comparer)
		{
			if (comparer == null)
			{
				throw new ArgumentNullException("comparer");
			}

			// A second comparer for the same event type throws instead of replacing the first.
			if (ComparerIsRegistered(typeof(TEventType)))
			{
				throw new InvalidOperationException("A comparer for the specified comparer type already exist.");
			}

			_unityContainer.RegisterInstance(ComparerId, comparer);
			_registeredComparers.Add(typeof(TEventType), typeof(IEventComparer<TEventType>));
		}

		/// <summary>
		/// Gets the <see cref="System.Collections.IComparer" />
		/// </summary>
		/// <param name="eventType">Type of the event.</param>
		/// <returns><value>Null</value> if there is no comparer registered in the container.</returns>
		internal IComparer GetComparer(Type eventType)
		{
			if (!ComparerIsRegistered(eventType))
			{
				EventAggregationTracer.TraceInformation("No comparer registered for event type {0}", eventType);
				return null;
			}

			Type comparerType = _registeredComparers[eventType];
			EventAggregationTracer.TraceInformation("Returning comparer for event type {0}", eventType);
			// Resolved on every call; because of RegisterInstance the container hands back the
			// registered comparer.
			return (IComparer) _unityContainer.Resolve(comparerType, ComparerId);
		}

		private bool ComparerIsRegistered(Type eventType)
		{
			return _registeredComparers.Keys.Any(k => k == eventType);
		}

		/// <summary>
		/// Tells whether two enlisted event handlers stand for the same handler: handler classes are resolved anew for every event,
		/// whereas each inline handler is one registered <see cref="InlineEvent{TEventType}"/> instance.
		/// </summary>
		private static bool IsSameHandler(IHandlesEvent left, IHandlesEvent right)
		{
			Type handlerType = left.GetType();
			return left == right || (handlerType == right.GetType() && !(handlerType.IsGenericType && handlerType.GetGenericTypeDefinition() == typeof(InlineEvent<>)));
		}
	}
}
