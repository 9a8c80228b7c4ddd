/*
 * Demonstrates the event library and the policy-injection bridge from a console entry point. Main
 * wires the event manager into a Unity container and registers two handlers for OrderPlaced: a
 * handler class and an inline lambda. It then raises one event without a scope and one inside an
 * aggregation scope that is completed before disposal. Finally it resolves IPriceList from a
 * second container, prints whether the result is a transparent proxy, and prices an item through
 * it.
 */
using System;
using System.Runtime.Remoting;
using EnterpriseLibraryExtensions.Events;
using EnterpriseLibraryExtensions.Events.Aggregation;
using EnterpriseLibraryExtensions.PolicyInjection.UnityBridge;
using Unity;

namespace EnterpriseLibraryExtensions.Example
{
	public class OrderPlaced
	{
		public string Id { get; set; }
	}

	public class OrderMailer : HandlesEvent<OrderPlaced>
	{
		protected override void Handle(object sender, EventArgs<OrderPlaced> args)
		{
			Console.WriteLine("OrderMailer: order {0} placed by {1}", args.Value.Id, sender);
		}
	}

	public interface IPriceList
	{
		decimal PriceOf(string item);
	}

	public class PriceList : IPriceList
	{
		public decimal PriceOf(string item)
		{
			// The price is 1.5 per character, so "book" gives 4 * 1.5 = 6.0.
			return item.Length * 1.5m;
		}
	}

	public static class Program
	{
		public static void Main()
		{
			IUnityContainer container = new UnityContainer();
			EventManager.RegisterInContainer(container);

			var registration = container.Resolve<IEventRegistration>();
			registration.Register<OrderPlaced, OrderMailer>();
			registration.Register<OrderPlaced>((sender, e) => Console.WriteLine("Inline handler: order {0} placed by {1}", e.Value.Id, sender));

			var producer = container.Resolve<IEventProducer>();
			Console.WriteLine("Raising order 1 without a scope:");
			producer.Raise("shop", new OrderPlaced { Id = "1" });

			Console.WriteLine("Raising order 2 inside a scope:");
			using (var scope = new EventAggregationScope())
			{
				producer.Raise("shop", new OrderPlaced { Id = "2" });
				Console.WriteLine("Scope completed, not yet disposed.");
				// Complete runs inside the using block, so it always precedes the scope's
				// disposal.
				scope.Complete();
			}

			IUnityContainer policyContainer = UnityPolicyExtension.CreateUnityContainer();
			policyContainer.RegisterType<IPriceList, PriceList>();
			var priceList = policyContainer.Resolve<IPriceList>();
			Console.WriteLine("IPriceList resolved as a transparent proxy: {0}", RemotingServices.IsTransparentProxy(priceList));
			Console.WriteLine("Price of 'book' through the proxy: {0}", priceList.PriceOf("book"));
		}
	}
}
