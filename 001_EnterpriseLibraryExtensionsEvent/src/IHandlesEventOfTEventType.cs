using System.Diagnostics.CodeAnalysis;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// Handles an event of type <typeparamref name="TEventType"/>.
	/// </summary>
	/// <typeparam name="TEventType">The type of the event handled.</typeparam>
	[SuppressMessage("Microsoft.Design", "CA1040:AvoidEmptyInterfaces", Justification = "The type parameter is used to register and resolve the event handlers by event type.")]
	public interface IHandlesEvent<TEventType> :
		IHandlesEvent
	{
	}
}
