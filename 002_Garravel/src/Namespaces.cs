// Parts of the Garravel library that game files import but whose types they never name; each
// namespace holds only this marker so that those imports resolve.
namespace Garravel.Helpers
{
	internal static class NamespaceMarker { }
}

namespace Garravel.Components.Command
{
	internal static class NamespaceMarker { }
}

namespace GarravelEditor
{
	internal static class NamespaceMarker { }
}
