// Stand-in for Microsoft.Xna.Framework (XNA 4.0): namespaces the callers import without using any of their types.
namespace Microsoft.Xna.Framework.Input { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Input.Touch { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Audio { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Content { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Media { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Xml { internal static class NamespaceMarker { } }
