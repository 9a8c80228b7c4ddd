using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace EnterpriseLibraryExtensions.Events.Aggregation
{
	/// <summary>
	/// Abstract event argument comparer.
	/// </summary>
	/// <typeparam name="TEventToCompare">Type of the event to compare.</typeparam>
	public abstract class CompareEvent<[SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes", Justification = "The number of parameters seems reasonable in this case.")] TEventToCompare> :
		IEventComparer<TEventToCompare>
	{
		/// <summary>
		/// Determines if two events are a match.
		/// </summary>
		/// <param name="left">Left operand.</param>
		/// <param name="right">Right operand.</param>
		/// <returns><value>True</value> if the events match and should be considered equals.</returns>
		protected abstract bool IsMatch(TEventToCompare left, TEventToCompare right);

		/// <summary>
		/// Determines if the specified type can be handled by the current comparer.
		/// </summary>
		/// <param name="type">The type to check.</param>
		/// <returns><value>True</value> if the type can be handled by the comparer.</returns>
		public bool CanHandleEventType(Type type)
		{
			// Exact type match only: a subclass of TEventToCompare is not handled.
			return type == typeof(TEventToCompare);
		}

		/// <summary>
		/// <see cref="System.Collections.IComparer" />
		/// </summary>
		public int Compare(object x, object y)
		{
			if (x == null)
			{
				throw new ArgumentNullException("x");
			}

			if (y == null)
			{
				throw new ArgumentNullException("y");
			}

			CheckType(x, "x");
			CheckType(y, "y");

			// Never returns a negative value, so this only tells equal from unequal and cannot
			// sort: 0 when IsMatch holds, 1 otherwise.
			return IsMatch((TEventToCompare) x, (TEventToCompare) y) == false ? 1 : 0;
		}

		private static void CheckType(object instance,
		                              string paramName)
		{
			// The exact runtime type is required, so an instance of a derived class throws
			// ArgumentException even though the cast would succeed.
			if (instance.GetType() != typeof(TEventToCompare))
			{
				throw new ArgumentException("The parameter is of an unexpected type.", paramName);
			}
		}
	}
}
