// Stand-in for Prime31's p31.api namespace. The game only imports the namespace (GamesScreen:
// `using p31.api;`) and uses nothing in it. A namespace exists only through a type, so this holds
// the least there can be: one empty internal type, which the game can't see or use.
namespace p31.api
{
	internal static class NamespaceOnly
	{
	}
}
