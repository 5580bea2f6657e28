// Stand-in for Prime31's P31RestKit namespace (its REST/HTTP helpers). The game only imports the
// namespace (GamesScreen, SaveLoadProcess: `using P31RestKit;`) and uses nothing in it. A namespace
// exists only through a type, so this holds the least there can be: one empty internal type, which
// the game can't see or use.
namespace P31RestKit
{
	internal static class NamespaceOnly
	{
	}
}
