// Stand-in for the UnityEngine.SocialPlatforms namespace (plain headless engine replacement): the game only
// names it in a `using` line; nothing of it is used. (A namespace with no type at all does not
// reach the assemblies that reference this one, so it holds one internal marker.)
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
