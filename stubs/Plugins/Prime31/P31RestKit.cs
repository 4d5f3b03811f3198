// Stand-in for Prime31: the P31RestKit namespace (the game only imports it; a namespace needs a type to exist in an assembly).
namespace P31RestKit
{
	internal static class NamespaceMarker
	{
	}
}
