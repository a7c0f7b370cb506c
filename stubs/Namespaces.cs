// Namespaces of plug-ins that game files import but whose types they never name (TouchScript,
// store and game-service libraries); each holds only this marker so that those imports resolve.
namespace TouchScript.Gestures { internal static class NamespaceMarker { } }
namespace GameServices { internal static class NamespaceMarker { } }
namespace Ecom { internal static class NamespaceMarker { } }
namespace Stores { internal static class NamespaceMarker { } }
namespace Stores.DataBank { internal static class NamespaceMarker { } }
namespace Ktools { internal static class NamespaceMarker { } }
namespace DataTypes { internal static class NamespaceMarker { } }
