using System.Runtime.CompilerServices;

namespace EnterpriseLibraryExtensions.Events
{
	/// <summary> This is a dummy class included so that all additional files in this namespace are covered
	/// by the <see cref="NamespaceDoc"/> specifications on the namespace documentation properties.</summary>
#pragma warning disable 1591
	[CompilerGenerated]
	internal class NamespaceDoc
	{
	}
#pragma warning restore 1591
}
