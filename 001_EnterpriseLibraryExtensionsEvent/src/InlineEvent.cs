using System;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// Event handler that handles events using an inline <see cref="Action{T, U}" /> implementation.
	/// </summary>
	/// <typeparam name="TEventType">The type of the event handled.</typeparam>
	internal class InlineEvent<TEventType> :
		HandlesEvent<TEventType>
	{
		private Action<object, EventArgs<TEventType>> _action;

		/// <summary>
		/// Initializes a new instance of the <see cref="InlineEvent{TEventType}"/> class.
		/// </summary>
		/// <param name="action">The handling action.</param>
		public InlineEvent(Action<object, EventArgs<TEventType>> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}

			// One instance per registered action serves every raise, so FilteringScopeOptions
			// never treats two different inline handlers as the same handler.
			_action = action;
		}

		/// <summary>
		/// <see cref="EnterpriseLibraryExtensions.Events.HandlesEvent{TEventType}.Handle" />
		/// </summary>
		protected override void Handle(object sender,
		                               EventArgs<TEventType> args)
		{
			_action(sender, args);
		}
	}
}
