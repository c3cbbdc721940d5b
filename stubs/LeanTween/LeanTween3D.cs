// Stand-in for the LeanTween plug-in's LeanTween3D namespace (plain headless engine replacement): the
// game only names it in a using line. A namespace with no type is not written into the assembly, so it
// holds one internal, empty marker class, invisible to the game.
namespace LeanTween3D { internal static class EmptyNamespaceMarker { } }
