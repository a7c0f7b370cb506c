// Stand-in for I2 Localization's own copy of SimpleJSON: the game only names the namespace
// (using I2.Loc.SimpleJSON;), so it holds nothing the game uses.
namespace I2.Loc.SimpleJSON
{
    internal static class NamespaceMarker
    {
    }
}
