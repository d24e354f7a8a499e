using UnityEngine;

/// <summary>
/// Color and Color32 are structs, so each method returns a modified copy.
/// </summary>
public static class ColorExtensionMethods
{
    public static Color WithR(this Color c, float r) => new Color(r, c.g, c.b, c.a);
    public static Color WithG(this Color c, float g) => new Color(c.r, g, c.b, c.a);
    public static Color WithB(this Color c, float b) => new Color(c.r, c.g, b, c.a);
    public static Color WithA(this Color c, float a) => new Color(c.r, c.g, c.b, a);
 
    public static Color32 WithR(this Color32 c, byte r) => new Color32(r, c.g, c.b, c.a);
    public static Color32 WithG(this Color32 c, byte g) => new Color32(c.r, g, c.b, c.a);
    public static Color32 WithB(this Color32 c, byte b) => new Color32(c.r, c.g, b, c.a);
    public static Color32 WithA(this Color32 c, byte a) => new Color32(c.r, c.g, c.b, a);
}

public static class TransformExtensionMethods
{
    /// <summary>
    /// Depth-first search that checks a child before its descendants. It returns the first match in
    /// child order, or null. The parent itself is not checked.
    /// </summary>
    public static Transform FindDeepChild(this Transform parent, string name)
    {
        foreach(Transform child in parent)
        {
            if(child.name == name)
                return child;
            
            var found = child.FindDeepChild(name);
            
            if (found != null)
                return found;
        }

        return null;
    }
}

/// <summary>
/// Vector2 and Vector3 are structs, so each method returns a modified copy.
/// </summary>
public static class VectorExtensionMethods
{
    public static Vector3 WithY(this Vector3 v, float y) => new Vector3(v.x, y, v.z);
    public static Vector3 WithZ(this Vector3 v, float z) => new Vector3(v.x, v.y, z);

    public static Vector2 WithX(this Vector2 v, float x) => new Vector2(x, v.y);
}
