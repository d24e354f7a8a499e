using System.Collections.Generic;

/// <summary>
/// Parameters by key. Clone gives a new manager holding a clone of each parameter.
/// </summary>
public class ParameterManager
{
    public Dictionary<string, AParameter> Parameters;

    public ParameterManager()
    {
        this.Parameters = new Dictionary<string, AParameter>();
    }

    /// <summary>
    /// A key that is already present gets the new parameter.
    /// </summary>
    public void AddParameter(string key, AParameter value)
    {
        this.Parameters[key] = value;
    }

    public ParameterManager Clone()
    {
        var ret = new ParameterManager();
        foreach (var item in this.Parameters)
        {
            ret.Parameters.Add(item.Key, item.Value as object != null ? item.Value.Clone() : null);
        }
        return ret;
    }
}
