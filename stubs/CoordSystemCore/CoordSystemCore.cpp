// Stand-in for the map system's native core CoordSystemCore.dll, built as libCoordSystemCore.so.
// Its entry points follow the DllImport signatures in src/TorvoRo/ws_CoordSystem.cs.
