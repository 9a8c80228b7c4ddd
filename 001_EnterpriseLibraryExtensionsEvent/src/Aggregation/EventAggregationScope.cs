using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace EnterpriseLibraryExtensions.Events.Aggregation
{
	/// <summary>
	/// Event aggregation scope, used to enclose a block of code and enlist all events that are raised within.
	/// The encapsulation of the code in a block is used to avoid having more events related methods in other components (Begin, End) and potential 'exception paths' to not close them properly.
	/// Event aggregation scopes can be nested and developers can specify the filtering behavior. It allows to keep the implementation of different components within the same assembly
	/// unaware of this event aggregation behavior.
	/// </summary>
	public sealed class EventAggregationScope : IDisposable
	{
		//Thread-safety: The scope works on a stack-alike fashion (last in first out). This list is never accessed more than once at the same time 
		//because a scope can only be accessed once the previous scope has been completed and disposed. 
		//Moreover there are no asynchronous methods that act on this class, so there are no race conditions containing scopes.
		/// <summary>
		/// Used to make the event aggregation thread safe.
		/// </summary>
		[ThreadStatic] //Put the stack in thread local storage for thread safety.
		private static Stack<EventAggregationScope> _enlistedScopes = new Stack<EventAggregationScope>();

		/// <summary>
		/// Entries enlisted directly or handed over by completed nested Required scopes; they are
		/// raised or passed outward only when this scope is disposed.
		/// </summary>
		private readonly List<IEnlistedEventHandler> _enlistedEventHandlers;

		private bool _scopeCompleted;
		/// <summary>
		/// Set by a nested Required scope that was disposed without Complete; an invalidated scope
		/// never raises or passes on its entries.
		/// </summary>
		private bool _invalidated;

		private IScopeOptions _options;

		/// <summary>
		/// The <see cref="NoFilteringOptions"/> singleton instance.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1052:StaticHolderTypesShouldBeSealed", Justification = "The NoFilteringOptions type is implicitly sealed.")]
		public static readonly NoFilteringOptions NoFiltering = new NoFilteringOptions();

		/// <summary>
		/// Initializes a new instance of the <see cref="EventAggregationScope"/> class.
		/// </summary>
		public EventAggregationScope()
			: this(EventAggregationMode.Required)
		{
			EventAggregationTracer.TraceInformation("EventAggregationScope created");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EventAggregationScope"/> class.
		/// </summary>
		/// <param name="eventAggregationMode"><see cref="EventAggregationMode"/></param>
		public EventAggregationScope(EventAggregationMode eventAggregationMode)
		{
			Mode = eventAggregationMode;
			Options = NoFiltering;
			_invalidated = false;
			_scopeCompleted = false; //Can be completed afterwards
			_enlistedEventHandlers = new List<IEnlistedEventHandler>();

			// A ThreadStatic initializer runs only on the first thread that touches the class, so
			// every other thread starts with null here.
			if (_enlistedScopes == null)
			{
				_enlistedScopes = new Stack<EventAggregationScope>();
			}

			//The stack represents a queue of scopes, each new scope is pushed to it.
			//When disposed, this new scope will be the first item in the stack (last in first out).
			_enlistedScopes.Push(this);

			EventAggregationTracer.TraceInformation("EventAggregationScope created. Mode = {0}, Options = {1}", Mode, Options);
		}

		/// <summary>
		/// Gets the current event aggregation scope for the thread.
		/// </summary>
		public static EventAggregationScope Current
		{
			get
			{
				//The stack can be empty if there are no scopes enlisted, 
				//in that case we don't to enlist the events for later raising.
				return _enlistedScopes == null || _enlistedScopes.Count <= 0 ? null : _enlistedScopes.Peek();
			}
		}

		/// <summary>
		/// Gets the <see cref="EventAggregationMode"/> property.
		/// </summary>
		public EventAggregationMode Mode { get; private set; }

		/// <summary>
		/// Gets or sets the <see cref="IScopeOptions"/> property.
		/// </summary>
		public IScopeOptions Options
		{
			get { return _options; }
			set
			{
				// Null is rejected, so RemoveDuplicates can always be called on Options during
				// Dispose.
				if (value == null)
				{
					throw new InvalidOperationException(Properties.Resources.EventAggregationScopeOptionsCannotBeNull);
				}
				_options = value;
				EventAggregationTracer.TraceInformation("Options property set. New value: {0}", _options);
			}
		}

		/// <summary>
		/// Completes the event aggregation scope.
		/// The full using block must be completed error-free to call this method, 
		/// otherwise it will be called multiple times for each scope and will cause event handlers to be called multiple times.
		/// </summary>
		public void Complete()
		{
			// Only sets the flag; whether to raise, pass on or invalidate is decided in Dispose.
			_scopeCompleted = true;
			EventAggregationTracer.TraceInformation("Scope has been marked completed");
		}

		/// <summary>
		/// <see cref="System.IDisposable" />
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails", Justification = "A stackdump is not necessary here. The call to the top-most stack is the enough.")]
		public void Dispose()
		{
			EventAggregationTracer.TraceInformation("Scope dispose beginning");
			GC.SuppressFinalize(this);
			// Popping first means this scope is no longer Current while the handlers below run, so
			// events they raise go to the outer scope or are raised at once.
			EventAggregationScope outerScope = PopAndPeekNextInStack();

			//Only analyze the complete operation when the mode is NOT disable (Disable mode has no logic attached, it is just used to mark migration scopes).
			if (Mode == EventAggregationMode.Disable || (_scopeCompleted && !_invalidated))
			{
				//If outer scope...
				bool isOuterScope = outerScope == null;

				//or scope is disabled or required new...
				if (Mode == EventAggregationMode.Disable || Mode == EventAggregationMode.RequireNew)
				{
					// RequireNew and Disable never hand entries outward; they raise their own,
					// even when nested. Disable gets here even when Complete was never called.
					isOuterScope = true;
				}

				//Put the list of enlisted event-handlers in the next event aggregation scope in the 'deque' if it exists.
				if (outerScope != null && !isOuterScope)
				{
					// Example: a completed Required scope inside a completed Required scope adds
					// its entries to the outer list, and they run only when the outer scope is
					// disposed. A completed Required scope inside a Disable scope also lands here,
					// so the Disable scope raises those entries on its dispose.
					outerScope._enlistedEventHandlers.AddRange(_enlistedEventHandlers);
				}

				if (isOuterScope)
				{
					EventAggregationTracer.TraceInformation("Scope will raise events.");
					//The outer scope raises the events so the event handlers are invoked.

					//Remove the duplicates if the scope options support event filtering.
					ReadOnlyCollection<IEnlistedEventHandler> distinctEventHandlers = Options.RemoveDuplicates(_enlistedEventHandlers);
					// Replaced in place with the filtered entries, keeping the order
					// RemoveDuplicates returns.
					_enlistedEventHandlers.Clear();
					_enlistedEventHandlers.AddRange(distinctEventHandlers);

					//Call the event handlers. Possibly multiple times if the events were enclosed in multiple event aggregation scopes.
					foreach (var enlistedEventHandler in _enlistedEventHandlers)
					{
						// Handlers run one by one on the disposing thread, in enlistment order,
						// whatever their ExecuteAsync; an exception stops the remaining ones.
						EventAggregationTracer.TraceInformation("Raising event handler " + enlistedEventHandler.EventHandler);

						//Don't raise the event here, otherwise new events produced during event handling would be raised in nested scopes 
						//of the event handling implementation instead of its own top scope
						enlistedEventHandler.EventHandler.OnEvent(enlistedEventHandler.Sender, enlistedEventHandler.Args);
					}
				}
			}
			else
			{
				// Only an uncompleted or invalidated Required scope invalidates its outer scope;
				// an uncompleted RequireNew scope just drops its own entries.
				if (Mode == EventAggregationMode.Required)
				{
					if (outerScope != null)
					{
						//Invalidate the outer scope so it doesn't try to raise incomplete events.
						InvalidateOuterScope(outerScope);
					}
				}

				EventAggregationTracer.TraceInformation("Scope was not completed or was invalidated. No further actions.");
			}
		}

		/// <summary>
		/// Enlists an event raising from certain sender and args for all event handlers.
		/// The raising of the events will be delayed until the innermost using block is closed.
		/// If there is no current event aggregation scope, the events are raised immediately.
		/// </summary>
		/// <param name="sender">The sender of the event to raise.</param>
		/// <param name="args">The arguments of the event to raise.</param>
		/// <param name="eventHandlers">Container-resolved event-handlers.</param>
		internal static void Enlist(object sender,
		                            object args,
		                            IEnumerable<IHandlesEvent> eventHandlers)
		{
			EventAggregationTracer.TraceInformation("Enlisting event handlers");

			// Only the innermost scope on this thread decides; a Disable scope raises at once even
			// when a Required scope encloses it.
			if (Current != null &&
			    Current.Mode == EventAggregationMode.Disable)
			{
				EventAggregationTracer.TraceInformation("Scope is disabled. Raising events at once.");

				//Event raising is disabled.
				Raise(sender, args, eventHandlers);
			}
			else if (Current != null)
			{
				//Current scope enlistment.

				foreach (IHandlesEvent eventHandler in eventHandlers)
				{
					//The sender, the args and the event handlers are enlisted as a union together.
					//This way any event argument implementation can be used and there is no cohesion to a BCL class that exposes the event and the arguments.
					//Other combinations would cause a correlation nightmare when enlisting the events for delayed raising.
					Current._enlistedEventHandlers.Add(new EnlistedEventHandler(sender, args, eventHandler));
				}

				EventAggregationTracer.TraceInformation("Event handlers enlisted.");
			}
			else
			{
				//No scope, just raise the events.
				Raise(sender, args, eventHandlers);
			}
		}

		/// <summary>
		/// Raises an event to all specified event handlers.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The args.</param>
		/// <param name="eventHandlers">The event handlers.</param>
		internal static void Raise(object sender,
		                           object args,
		                           IEnumerable<IHandlesEvent> eventHandlers)
		{
			EventAggregationTracer.TraceInformation("Raising async event handlers.");

			// Parallel.ForEach returns only after every async handler has finished, so all async
			// handlers complete before the first sync one starts. The sequence is enumerated
			// twice, once per pass.
			Parallel.ForEach(eventHandlers.Where(eh => eh.ExecuteAsync), 
				handlesEvent => handlesEvent.OnEvent(sender, args));

			EventAggregationTracer.TraceInformation("Raising sync event handlers.");

			foreach (IHandlesEvent eventHandler in 
				from eh in eventHandlers
				where !eh.ExecuteAsync 
				select eh)
			{
				eventHandler.OnEvent(sender, args);
			}
		}

		private static void InvalidateOuterScope(EventAggregationScope nextInStack)
		{
			//A scope was not completed, c'mon! do not call events forward.
			nextInStack._invalidated = true;
			EventAggregationTracer.TraceInformation("Outer scope invalidated");
		}

		/// <summary>
		/// Pop on an empty stack, as on a thread that never created a scope, throws
		/// InvalidOperationException.
		/// </summary>
		private EventAggregationScope PopAndPeekNextInStack()
		{
			//Pop removes the closed scope from the 'queue'
			EventAggregationScope scope = _enlistedScopes.Pop();

			//Check that scopes are closed or exceptions will be raised in ordered sequence.
			if (scope != this)
			{
				// Scopes must be disposed in reverse order of creation, on the thread that created
				// them, since each thread has its own stack.
				throw new
					InvalidOperationException(Properties.Resources.EventAggregationScopeInconsistentDisposeOrder);
			}

			EventAggregationTracer.TraceInformation("Popped and peeked next scope in stack");
			//Peek returns the last item in the stack (the next outer scope).
			return _enlistedScopes.Count == 0 ? null : _enlistedScopes.Peek();
		}
	}
}
