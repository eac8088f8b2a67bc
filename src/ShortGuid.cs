using System;

/// <summary>
/// A unique id in short text form: a Guid written as 22 URL-safe base64 characters
/// ('-' and '_' instead of '+' and '/', no "==" padding). Ids read back from text (save files,
/// data) are kept as the text they were written with, so ids that are plain names also work.
/// Two ShortGuids are equal when their text is equal. The default value is Empty.
/// </summary>
public struct ShortGuid : IEquatable<ShortGuid>
{
    public static readonly ShortGuid Empty = new ShortGuid(Guid.Empty);

    private static readonly string EmptyValue = Encode(Guid.Empty);

    private readonly string mValue;

    public ShortGuid(Guid guid)
    {
        mValue = Encode(guid);
    }

    public ShortGuid(string value)
    {
        mValue = value;
    }

    public string Value
    {
        get { return mValue ?? EmptyValue; }
    }

    public static ShortGuid NewGuid()
    {
        return new ShortGuid(Guid.NewGuid());
    }

    /// <summary>
    /// Guid 00000000-0000-0000-0000-000000000000 gives "AAAAAAAAAAAAAAAAAAAAAA".
    /// </summary>
    public static string Encode(Guid guid)
    {
        string base64 = Convert.ToBase64String(guid.ToByteArray());
        return base64.Replace('/', '_').Replace('+', '-').Substring(0, 22);
    }

    public override string ToString()
    {
        return Value;
    }

    public bool Equals(ShortGuid other)
    {
        return string.Equals(Value, other.Value, StringComparison.Ordinal);
    }

    public override bool Equals(object obj)
    {
        if (obj is ShortGuid)
        {
            return Equals((ShortGuid)obj);
        }
        if (obj is string)
        {
            return Equals(new ShortGuid((string)obj));
        }
        return false;
    }

    public override int GetHashCode()
    {
        return Value.GetHashCode();
    }

    public static bool operator ==(ShortGuid a, ShortGuid b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(ShortGuid a, ShortGuid b)
    {
        return !a.Equals(b);
    }

    public static bool operator ==(ShortGuid a, string b)
    {
        return a.Equals(new ShortGuid(b));
    }

    public static bool operator !=(ShortGuid a, string b)
    {
        return !(a == b);
    }

    public static bool operator ==(string a, ShortGuid b)
    {
        return b == a;
    }

    public static bool operator !=(string a, ShortGuid b)
    {
        return !(b == a);
    }

    public static implicit operator string(ShortGuid id)
    {
        return id.Value;
    }

    public static implicit operator ShortGuid(string value)
    {
        return new ShortGuid(value);
    }

    public static implicit operator ShortGuid(Guid guid)
    {
        return new ShortGuid(guid);
    }
}
