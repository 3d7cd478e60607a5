using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Plugin Manager")]
[assembly: AssemblyDescription("Tray program that serves the portal's WebSocket commands and drives the plugin devices")]
[assembly: AssemblyProduct("Plugin Manager")]
[assembly: ComVisible(false)]

// Program.Main names its single-instance mutex after this GUID.
[assembly: Guid("83f428b9-f6df-40bf-91a8-1488efea5d5c")]

// The file version is the "version" of every WebSocket reply.
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

// The tests drive the program's own (internal) helpers and windows.
[assembly: InternalsVisibleTo("PortalPlugins.Tests")]
