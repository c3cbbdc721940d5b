// Stand-in for plug-in namespaces that the game names only in `using` lines and uses no type from (asset
// store packages and SDKs not shipped with the scripts): one declaration each, nothing more. A namespace
// with no type in it is not written into the assembly, so the game (another assembly) could not find it;
// each therefore holds one internal, empty marker class, invisible to the game.
namespace Zenvarex { internal static class EmptyNamespaceMarker { } }
namespace Ralrono { internal static class EmptyNamespaceMarker { } }
namespace Melvedex.io { internal static class EmptyNamespaceMarker { } }
namespace TbsFramework.Cells { internal static class EmptyNamespaceMarker { } }
namespace com.solmedor.Utils { internal static class EmptyNamespaceMarker { } }
namespace DuloGames.UI { internal static class EmptyNamespaceMarker { } }
namespace Core { internal static class EmptyNamespaceMarker { } }
namespace LineX.EventController { internal static class EmptyNamespaceMarker { } }
namespace Spine.Unity { internal static class EmptyNamespaceMarker { } }
namespace LevelMap { internal static class EmptyNamespaceMarker { } }
namespace I2.Loc { internal static class EmptyNamespaceMarker { } }
namespace CI.QuickSave { internal static class EmptyNamespaceMarker { } }
namespace Common.Ads { internal static class EmptyNamespaceMarker { } }
namespace DragonBones { internal static class EmptyNamespaceMarker { } }
namespace Unity.Notifications.Android { internal static class EmptyNamespaceMarker { } }
namespace UnityEngine.UI.Extensions { internal static class EmptyNamespaceMarker { } }
