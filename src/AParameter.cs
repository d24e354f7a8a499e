/*
 * Holds one parameter's data: a string-keyed name map, an untyped content object, display flags,
 * prefix and suffix text, and a flag set of the roles it may take. Every constructor assigns a
 * fresh Id, and equality and hashing use only that Id. Clone therefore yields a copy that equals
 * its source, while the copy constructor yields a distinct parameter. Copies build their own Name
 * dictionary but keep the same Content object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AParameter
{
    /// <summary>
    /// The values are separate bits so roles combine with |; the constructors default to all three,
    /// numeric value 7.
    /// </summary>
    public enum Type { INPARAMETER = 1, OUTPARAMETER = 2, RESULTPARAMETER = 4 }

    public string Id;
    public Dictionary<string, string> Name;
    public object Content;
    public bool Visibility;
    public Type ParamType;
    public string Suffix;
    public string Prefix;
    public bool IsDirector;

    public AParameter()
    {
        // Format "N" gives 32 hexadecimal digits with no hyphens.
        this.Id = Guid.NewGuid().ToString("N");
        this.Name = new Dictionary<string, string>();
        this.Content = null;
        this.Visibility = true;
        this.ParamType = Type.INPARAMETER | Type.OUTPARAMETER | Type.RESULTPARAMETER;
        this.Suffix = "";
        this.Prefix = "";
        this.IsDirector = false;
    }

    public AParameter(Dictionary<string, string> name, object content = null, bool visibility = true, Type paramType = Type.INPARAMETER | Type.OUTPARAMETER | Type.RESULTPARAMETER, string suffix = "", string prefix = "", bool isDirector = false)
    {
        this.Id = Guid.NewGuid().ToString("N");
        // The new map keeps the source map's key comparer, so a case-insensitive name map stays
        // case-insensitive; a null map becomes an empty one.
        this.Name = name != null ? new Dictionary<string, string>(name.Count, name.Comparer) : new Dictionary<string, string>();

        if (name != null)
        {
            foreach (var item in name)
            {
                this.Name.Add(item.Key, item.Value.Clone() as string);
            }
        }
        
        // Content is assigned, not copied, so the caller and this parameter hold the same object.
        this.Content = content;
        this.Visibility = visibility;
        this.ParamType = paramType;
        this.Suffix = suffix != null ? suffix.Clone() as string : "";
        this.Prefix = prefix != null ? prefix.Clone() as string : "";
        this.IsDirector = isDirector;
    }

    public AParameter(AParameter other)
    {
        // clone other
        this.Id = Guid.NewGuid().ToString("N");
        this.Name = other.Name != null ? new Dictionary<string, string>(other.Name.Count, other.Name.Comparer) : new Dictionary<string, string>();

        if (other.Name != null)
        {
            foreach (var item in other.Name)
            {
                this.Name.Add(item.Key, item.Value.Clone() as string);
            }
        }
        
        // Content is shared with other, so changes to a mutable content object show through both
        // parameters.
        this.Content = other.Content;
        this.Visibility = other.Visibility;
        this.ParamType = other.ParamType;
        this.Suffix = other.Suffix != null ? other.Suffix.Clone() as string : "";
        this.Prefix = other.Prefix != null ? other.Prefix.Clone() as string : "";
        this.IsDirector = other.IsDirector;
    }

    public AParameter Clone()
    {
        var ret = new AParameter(this);
        if (ret != null)
        {
            // Writes the source Id over the fresh one from the copy constructor, so the clone
            // compares equal to this; a null Id gets a new GUID instead.
            ret.Id = this.Id != null ? this.Id.Clone() as string : Guid.NewGuid().ToString("N");
        }
        return ret;
    }

    public static bool operator ==(AParameter _this, AParameter other)
    {
        // A null left side equals only a null right side; the casts to object keep the null tests
        // from calling this operator again.
        if (_this as object == null)
            return other as object == null ? true : false;

        return _this.Equals(other);
    }

    public static bool operator !=(AParameter _this, AParameter other)
    {
        return !(_this == other);
    }

    public override bool Equals(object obj)
    {
        // If parameter cannot be cast to AParameter return false.
        if ((obj == null) || this.GetType() != obj.GetType())
        {
            return false;
        }

        var p = obj as AParameter;
        // Equal only when the runtime types match exactly and the Ids match, so a subclass
        // instance with the same Id is not equal.
        return Id == p.Id;
    }

    public override int GetHashCode()
    {
        // Matches Equals by hashing only Id; changing Id while the object sits in a hash set or as
        // a dictionary key makes it unreachable there.
        return this.Id.GetHashCode();
    }
}
