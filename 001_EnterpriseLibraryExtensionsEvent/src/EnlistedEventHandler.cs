using System;
using System.Diagnostics.CodeAnalysis;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// <see cref="EnterpriseLibraryExtensions.Events.IEnlistedEventHandler"/>
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1813:AvoidUnsealedAttributes", Justification = "Internal class in the scope of the API. The flexibility provided justifies the non-sealed class.")]
	internal class EnlistedEventHandler : IEnlistedEventHandler
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EnlistedEventHandler"/> class.
		/// </summary>
		/// <param name="sender">The event <paramref name="sender"/>.</param>
		/// <param name="args">The event <paramref name="args"/>.</param>
		/// <param name="eventHandler">The event <paramref name="eventHandler"/>.</param>
		public EnlistedEventHandler(object sender, object args, IHandlesEvent eventHandler)
		{
			// Sender may be null; args and handler may not, since OnEvent rejects null args and
			// the filtering options read the handler's EventType.
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

			if (eventHandler == null)
			{
				throw new ArgumentNullException("eventHandler");
			}

			// Immutable once built, so an entry handed to an outer scope still carries the sender
			// and args of the original raise.
			Sender = sender;
			Args = args;
			EventHandler = eventHandler;
		}

		/// <summary>
		/// <see cref="EnterpriseLibraryExtensions.Events.IEnlistedEventHandler" />
		/// </summary>
		public object Sender { get; private set; }

		/// <summary>
		/// <see cref="EnterpriseLibraryExtensions.Events.IEnlistedEventHandler" />
		/// </summary>
		public object Args { get; private set; }

		/// <summary>
		/// <see cref="EnterpriseLibraryExtensions.Events.IEnlistedEventHandler" />
		/// </summary>
		public IHandlesEvent EventHandler { get; private set; }
	}
}
