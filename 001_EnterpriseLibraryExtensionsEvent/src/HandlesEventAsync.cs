using System.Diagnostics.CodeAnalysis;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// <see cref="HandlesEvent{TEventType}" />
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes", Justification = "The number of parameters seems reasonable.")]
	public abstract class HandlesEventAsync<TEventType> :
		HandlesEvent<TEventType>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HandlesEventAsync{TEventType}"/> class.
		/// The event handled will not be executed in the caller thread, but in a separate one.
		/// </summary>
		protected HandlesEventAsync() : base(true)
		{
		}
	}
}
