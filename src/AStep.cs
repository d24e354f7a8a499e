/*
 * Represents a step that owns its own ParameterManager: the constructors clone any manager handed
 * in and create an empty one for null. Identity rests on Id alone, through Equals, the operators
 * and GetHashCode. The copy constructor gives a new Id, and Clone then writes the source Id back
 * so the clone equals its source.
 */
using System;
using UnityEngine;

public class AStep
{
    public string Id;
    public ParameterManager ParameterManager;

    public AStep()
    {
        this.Id = Guid.NewGuid().ToString("N");
        this.ParameterManager = new ParameterManager();
    }

    public AStep(ParameterManager parameterManager)
    {
        this.Id = Guid.NewGuid().ToString("N");

        if (parameterManager != null)
        {
            // Stores a clone, so this step never holds the caller's manager instance.
            this.ParameterManager = parameterManager.Clone();
        }
        else
        {
            this.ParameterManager = new ParameterManager();
        }
    }

    public AStep(AStep other)
    {
        this.Id = Guid.NewGuid().ToString("N");

        if (other.ParameterManager != null)
        {
            this.ParameterManager = other.ParameterManager.Clone();
        }
        else
        {
            this.ParameterManager = new ParameterManager();
        }
    }

    public AStep Clone()
    {
        var ret = new AStep(this);
        if (ret != null)
        {
            // A null source Id becomes an empty string here rather than a new GUID.
            ret.Id = this.Id != null ? this.Id.Clone() as string : "";
        }
        return ret;
    }

    public static bool operator ==(AStep _this, AStep other)
    {
        // A null left side equals only a null right side; the object casts keep this operator from
        // calling itself.
        if (_this as object == null)
            return other as object == null ? true : false;

        return _this.Equals(other);
    }

    public static bool operator !=(AStep _this, AStep other)
    {
        return !(_this == other);
    }

    public override bool Equals(object obj)
    {
        // If parameter cannot be cast to AStep return false.
        if ((obj == null) || this.GetType() != obj.GetType())
        {
            return false;
        }

        var p = obj as AStep;
        return Id == p.Id;
    }

    public override int GetHashCode()
    {
        return this.Id.GetHashCode();
    }
}
