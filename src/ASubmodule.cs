/*
 * Represents a named unit that owns a ParameterManager: each constructor clones any manager handed
 * in, or creates an empty one for null, and a null name becomes an empty string. Equality and
 * hashing compare only the exact runtime type and Id. The copy constructor gives a new Id, and
 * Clone writes the source Id back so the clone equals its source.
 */
using System;
using UnityEngine;

public class ASubmodule
{
    public string Id;
    public string Name;
    public ParameterManager ParameterManager;

    public ASubmodule()
    {
        this.Id = Guid.NewGuid().ToString("N");
        this.Name = "";
        this.ParameterManager = new ParameterManager();
    }

    public ASubmodule(string name, ParameterManager parameterManager = null)
    {
        this.Id = Guid.NewGuid().ToString("N");
        this.Name = name != null ? name.Clone() as string : "";
        if (parameterManager != null)
        {
            // Keeps a clone, so parameters added later through AddParameter go into this
            // submodule's own manager, not the caller's.
            this.ParameterManager = parameterManager.Clone();
        }
        else
        {
            this.ParameterManager = new ParameterManager();
        }
    }

    public ASubmodule(ASubmodule other)
    {
        this.Id = Guid.NewGuid().ToString("N");
        this.Name = other.Name != null ? other.Name.Clone() as string : "";

        if (other.ParameterManager != null)
        {
            this.ParameterManager = other.ParameterManager.Clone();
        }
        else
        {
            this.ParameterManager = new ParameterManager();
        }
    }

    public void AddParameter(string key, AParameter value)
    {
        // Forwards to this submodule's own manager, which the constructors never leave null.
        this.ParameterManager.AddParameter(key, value);
    }

    public ASubmodule Clone()
    {
        var ret = new ASubmodule(this);
        if (ret != null)
        {
            // A null source Id becomes an empty string, not a new GUID.
            ret.Id = this.Id != null ? this.Id.Clone() as string : "";
        }

        return ret;
    }

    public static bool operator ==(ASubmodule _this, ASubmodule other)
    {
        if (_this as object == null)
            return other as object == null ? true : false;

        return _this.Equals(other);
    }

    public static bool operator !=(ASubmodule _this, ASubmodule other)
    {
        return !(_this == other);
    }

    public override bool Equals(object obj)
    {
        // If parameter cannot be cast to ASubmodule return false.
        if ((obj == null) || this.GetType() != obj.GetType())
        {
            return false;
        }

        var p = obj as ASubmodule;
        // Same Id on a different runtime type still compares unequal.
        return Id == p.Id;
    }

    public override int GetHashCode()
    {
        return this.Id.GetHashCode();
    }
}
