using System;
using System.Diagnostics.CodeAnalysis;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// <see cref="EventArgs" />
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes", Justification = "The number of parameters seems reasonable.")]
	public class EventArgs<T> :
		System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EventArgs{T}"/> class.
		/// </summary>
		/// <param name="value">The event handled value.</param>
		public EventArgs(T value)
		{
			// Value is the raised event object itself; HandlesEvent creates one per handler call
			// from the args passed to OnEvent.
			Value = value;
		}

		/// <summary>
		/// Gets the event handled value.
		/// </summary>
		public T Value { get; private set; }
	}
}
