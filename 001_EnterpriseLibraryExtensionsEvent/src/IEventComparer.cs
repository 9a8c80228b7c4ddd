using System;
using System.Collections;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary>
	/// Provides a way to compare to instances of events. Used by <see cref="Aggregation.IScopeOptions"/> to filter duplicate events.
	/// </summary>
	/// <typeparam name="TEventType">Type of the event.</typeparam>
	public interface IEventComparer<[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes", Justification = "The number of parameters seems reasonable in this case.")] TEventType> :
		IComparer
	{
		/// <summary>
		/// Determines if the specified type can be handled by the current comparer.
		/// </summary>
		/// <param name="type">The type to check.</param>
		/// <returns><value>True</value> if the type can be handled by the comparer.</returns>
		bool CanHandleEventType(Type type);
	}
}
