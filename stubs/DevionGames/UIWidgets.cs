// Stand-in for DevionGames UI Widgets: the game only imports the namespace.
namespace DevionGames.UIWidgets {
    // A namespace without a type is not written to Stubs.dll, so the game's `using` would not find it.
    internal static class NamespaceMarker { }
}
