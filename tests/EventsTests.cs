/*
 * Exercises the event manager through a Unity container. Each test registers handler classes or
 * inline delegates for an event type, raises events through the producer interface, and checks
 * what the handlers wrote into the event's own log. The scope tests nest EventAggregationScope
 * instances and check that raised events are held, dropped or delivered depending on the mode, on
 * Complete and on the order of disposal. The filtering tests check which duplicates the scope
 * options remove before delivery.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using EnterpriseLibraryExtensions.Events;
using EnterpriseLibraryExtensions.Events.Aggregation;
using Unity;
using Xunit;

namespace EnterpriseLibraryExtensions.Tests
{
	public class OrderPlaced
	{
		public OrderPlaced(string id)
		{
			Id = id;
		}

		public string Id { get; private set; }

		/// <summary>
		/// A ConcurrentQueue lets handlers on several threads append at once, and Assert.Equal
		/// reads its items in enqueue order.
		/// </summary>
		public ConcurrentQueue<string> Log = new ConcurrentQueue<string>();

		/// <summary>
		/// Only the asynchronous test sets this. With a participant count of 2, each SignalAndWait
		/// returns true only if the other handler reaches it within the timeout.
		/// </summary>
		public Barrier Barrier;
	}

	public class Shipped
	{
		public ConcurrentQueue<string> Log = new ConcurrentQueue<string>();
	}

	public class OrderHandler : HandlesEvent<OrderPlaced>
	{
		protected override void Handle(object sender, EventArgs<OrderPlaced> args)
		{
			args.Value.Log.Enqueue("order " + args.Value.Id + " from " + sender);
		}
	}

	public class ShippedHandler : HandlesEvent<Shipped>
	{
		protected override void Handle(object sender, EventArgs<Shipped> args)
		{
			args.Value.Log.Enqueue("shipped");
		}
	}

	public class AsyncOrderHandler : HandlesEventAsync<OrderPlaced>
	{
		protected override void Handle(object sender, EventArgs<OrderPlaced> args)
		{
			// Both asynchronous handlers must be running at the same time to pass the barrier.
			bool together = args.Value.Barrier.SignalAndWait(TimeSpan.FromSeconds(10));
			// If the ten-second wait expires, this logs "async False", which fails the test's
			// equality check.
			args.Value.Log.Enqueue("async " + together);
		}
	}

	public class SameOrderId : CompareEvent<OrderPlaced>
	{
		protected override bool IsMatch(OrderPlaced left, OrderPlaced right)
		{
			// Matching is by id, not by reference, so two separate OrderPlaced objects with id "6"
			// count as duplicates.
			return left.Id == right.Id;
		}
	}

	public class EventsTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts with its own container
		/// and no registrations.
		/// </summary>
		private readonly IUnityContainer _container = new UnityContainer();
		private readonly IEventRegistration _registration;
		private readonly IEventProducer _producer;

		public EventsTests()
		{
			EventManager.RegisterInContainer(_container);
			_registration = _container.Resolve<IEventRegistration>();
			_producer = _container.Resolve<IEventProducer>();
		}

		[Fact]
		public void RegisterInContainerGivesOneManagerForBothInterfaces()
		{
			Assert.IsType<EventManager>(_registration);
			// Both interfaces resolve to one manager, so handlers registered through one are
			// called when raising through the other.
			Assert.Same(_registration, _producer);
		}

		[Fact]
		public void RaiseCallsTheHandlerClassesOfTheEventTypeOnly()
		{
			_registration.Register<OrderPlaced, OrderHandler>();
			_registration.Register<Shipped, ShippedHandler>();
			var order = new OrderPlaced("1");

			_producer.Raise("shop", order);

			Assert.Equal(new[] { "order 1 from shop" }, order.Log);
			// A null event is refused with ArgumentNullException rather than raised.
			Assert.Throws<ArgumentNullException>(() => _producer.Raise<OrderPlaced>("shop", null));
		}

		[Fact]
		public void RaiseCallsInlineHandlers()
		{
			_registration.Register<OrderPlaced>((sender, e) => e.Value.Log.Enqueue("inline " + e.Value.Id + " from " + sender));
			var order = new OrderPlaced("2");

			_producer.Raise("shop", order);

			Assert.Equal(new[] { "inline 2 from shop" }, order.Log);
		}

		[Fact]
		public void AsynchronousHandlersRunInParallelAndAreDoneWhenRaiseReturns()
		{
			_registration.Register<OrderPlaced, AsyncOrderHandler>();
			// The same handler class registered twice runs twice, and the barrier of 2 needs both
			// runs to be live together.
			_registration.Register<OrderPlaced, AsyncOrderHandler>();
			var order = new OrderPlaced("3") { Barrier = new Barrier(2) };

			_producer.Raise("shop", order);

			// Both entries are present as soon as Raise returns, which shows that Raise waits for
			// the asynchronous handlers to finish.
			Assert.Equal(new[] { "async True", "async True" }, order.Log);
		}

		[Fact]
		public void RequiredScopeHoldsEventsUntilTheCompletedOutermostScopeIsDisposed()
		{
			_registration.Register<OrderPlaced, OrderHandler>();
			var held = new OrderPlaced("held");
			var notCompleted = new OrderPlaced("not completed");
			var invalidated = new OrderPlaced("invalidated");

			using (var outer = new EventAggregationScope())
			{
				using (var inner = new EventAggregationScope())
				{
					_producer.Raise("shop", held);
					inner.Complete();
				}

				// The completed inner scope joins the outer one, so nothing is delivered until the
				// outer scope is disposed.
				Assert.Empty(held.Log);
				outer.Complete();
			}

			using (new EventAggregationScope())
			{
				// This scope is disposed without Complete, so its event is discarded.
				_producer.Raise("shop", notCompleted);
			}

			using (var outer = new EventAggregationScope())
			{
				_producer.Raise("shop", invalidated);
				// An inner scope disposed without Complete makes the outer scope's later Complete
				// deliver nothing.
				using (new EventAggregationScope())
				{
				}

				outer.Complete();
			}

			Assert.Equal(new[] { "order held from shop" }, held.Log);
			Assert.Empty(notCompleted.Log);
			Assert.Empty(invalidated.Log);
		}

		[Fact]
		public void RequireNewScopeRaisesAtItsOwnDisposeInsideAnotherScope()
		{
			_registration.Register<OrderPlaced, OrderHandler>();
			var order = new OrderPlaced("4");

			using (new EventAggregationScope())
			{
				using (var scope = new EventAggregationScope(EventAggregationMode.RequireNew))
				{
					_producer.Raise("shop", order);
					scope.Complete();
				}

				// A RequireNew scope delivers at its own disposal even inside another scope, and
				// the second check shows the outer scope does not deliver the event again.
				Assert.Single(order.Log);
			}

			Assert.Single(order.Log);
		}

		[Fact]
		public void DisabledScopeRaisesAtOnce()
		{
			_registration.Register<OrderPlaced, OrderHandler>();
			var order = new OrderPlaced("5");

			using (new EventAggregationScope(EventAggregationMode.Disable))
			{
				_producer.Raise("shop", order);
				// The event is delivered immediately, inside the disabled scope.
				Assert.Single(order.Log);
			}

			Assert.Single(order.Log);
		}

		[Fact]
		public void TypeFilteringKeepsTheFirstHandlerOfEachEventType()
		{
			_registration.Register<OrderPlaced, OrderHandler>();
			var first = new OrderPlaced("first");
			var second = new OrderPlaced("second");

			using (var scope = new EventAggregationScope { Options = new TypeFilteringScopeOptions() })
			{
				_producer.Raise("shop", first);
				// The second event has the same type as the first, so type filtering drops it.
				_producer.Raise("shop", second);
				scope.Complete();
			}

			Assert.Single(first.Log);
			Assert.Empty(second.Log);
		}

		[Fact]
		public void FilteringDropsEventsThatTheComparerMatches()
		{
			_registration.Register<OrderPlaced, OrderHandler>();
			_registration.Register<OrderPlaced>((sender, e) => e.Value.Log.Enqueue("inline one"));
			_registration.Register<OrderPlaced>((sender, e) => e.Value.Log.Enqueue("inline two"));
			_registration.Register<Shipped, ShippedHandler>();
			var options = new FilteringScopeOptions();
			options.RegisterComparer(new SameOrderId());
			var shipped = new Shipped();
			var first = new OrderPlaced("6");
			var duplicate = new OrderPlaced("6");
			var other = new OrderPlaced("7");

			using (var scope = new EventAggregationScope { Options = options })
			{
				_producer.Raise("shop", shipped);
				_producer.Raise("shop", first);
				_producer.Raise("shop", duplicate);
				_producer.Raise("shop", other);
				scope.Complete();
			}

			Assert.Single(shipped.Log);
			// The count of 3 is one handler class plus two inline delegates. Shipped has no
			// comparer registered, so its event passes through unfiltered.
			Assert.Equal(3, first.Log.Count);
			Assert.Empty(duplicate.Log);
			Assert.Equal(3, other.Log.Count);
			// A second comparer for an event type that already has one is refused.
			Assert.Throws<InvalidOperationException>(() => options.RegisterComparer(new SameOrderId()));
		}

		[Fact]
		public void MisuseIsRefusedWithTheResourceTexts()
		{
			var first = new EventAggregationScope();
			var second = new EventAggregationScope();

			var nullOptions = Assert.Throws<InvalidOperationException>(() => first.Options = null);
			// The second scope, created after the first, is still open, so disposing the first is
			// out of order.
			var outOfOrder = Assert.Throws<InvalidOperationException>(() => first.Dispose());
			Assert.Throws<InvalidOperationException>(() => second.Dispose());

			Assert.Equal("Cannot set EventAggregationScope.Options to null.", nullOptions.Message);
			Assert.StartsWith("Event aggregation scope disposed in an in consistent state.", outOfOrder.Message);
			// The failed disposals leave no current scope.
			Assert.Null(EventAggregationScope.Current);
		}
	}
}
