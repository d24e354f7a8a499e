// Stand-in for TextMeshPro (TMPro) and Odin Inspector (Sirenix.OdinInspector): empty namespaces, for
// the `using` lines in src/.

namespace TMPro
{
    // Placeholder so that `using TMPro;` compiles: src uses no type from this namespace.
    internal static class TMProPlaceholder
    {
    }
}

namespace Sirenix.OdinInspector
{
    // Placeholder so that `using Sirenix.OdinInspector;` compiles: src uses no type from this
    // namespace.
    internal static class OdinInspectorPlaceholder
    {
    }
}
