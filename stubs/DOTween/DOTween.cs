// Stand-in for the DOTween plug-in (Demigiant) (plain headless engine replacement): the game only names
// the DG.Tweening namespace in using lines (its tweens all go through LeanTween). A namespace with no
// type is not written into the assembly, so it holds one internal, empty marker class, invisible to the game.
namespace DG.Tweening { internal static class EmptyNamespaceMarker { } }
