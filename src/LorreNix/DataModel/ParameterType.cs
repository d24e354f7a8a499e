namespace LorreNix.DataModel
{
    /// <summary>
    /// Kind of value a ParameterValue holds; its getters cast the boxed value by this tag.
    /// </summary>
    public enum ParameterType
    {
        Int,
        Float,
        Bool,
        String,
        Slider,
        Dropdown,
        Vector2,
        Vector3,
        ListString,
        ListFloat,
        ImagePath
    }
}
