// Stand-in for the Facebook SDK for Unity (namespaces Facebook.Unity and Facebook.MiniJSON): the game only
// names them in `using` lines and calls nothing from them (sign-in is never asked, so it is never
// signed in), so each is a bare declaration. A namespace with no type is not written into the assembly,
// so each holds one internal, empty marker class that the game cannot see.
namespace Facebook.Unity { internal static class EmptyNamespaceMarker { } }
namespace Facebook.MiniJSON { internal static class EmptyNamespaceMarker { } }
