// Stand-in for Yarn Spinner's Yarn.Value (a Yarn 1.x variable value: number, string, bool or null).
using System;
using System.Globalization;

namespace Yarn
{
    /// <summary>
    /// Unlike Yarn Spinner 1.x's Value, this stub defines no arithmetic or comparison operators and
    /// no Equals override. BinaryExpression relies on EqualsValue and CompareTo instead.
    /// </summary>
    public class Value : IComparable<Value>
    {
        /// <summary>
        /// This enum has no Variable member, unlike the Value.Type of Yarn Spinner 1.x, which lists
        /// Variable alongside Number, String, Bool and Null.
        /// </summary>
        public enum Type
        {
            Number,
            String,
            Bool,
            Null
        }

        public static readonly Value NULL = new Value();

        public Type type { get; private set; }

        private float numberValue;
        private string stringValue;
        private bool boolValue;

        public Value() : this(null)
        {
        }

        public Value(object value)
        {
            if (value == null)
            {
                type = Type.Null;
                return;
            }
            if (value is Value other)
            {
                type = other.type;
                numberValue = other.numberValue;
                stringValue = other.stringValue;
                boolValue = other.boolValue;
                return;
            }
            if (value is string s)
            {
                type = Type.String;
                stringValue = s;
                return;
            }
            if (value is bool b)
            {
                type = Type.Bool;
                boolValue = b;
                return;
            }
            if (value is int || value is float || value is double || value is long || value is short || value is decimal)
            {
                type = Type.Number;
                numberValue = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                return;
            }
            throw new ArgumentException("Attempted to create a Value using a " + value.GetType().Name + "; currently, Values can only be numbers, strings, bools or null.");
        }

        public float AsNumber
        {
            get
            {
                switch (type)
                {
                    case Type.Number:
                        return numberValue;
                    case Type.String:
                        float parsed;
                        return float.TryParse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : 0f;
                    case Type.Bool:
                        return boolValue ? 1f : 0f;
                    default:
                        return 0f;
                }
            }
        }

        public bool AsBool
        {
            get
            {
                switch (type)
                {
                    case Type.Number:
                        return !float.IsNaN(numberValue) && numberValue != 0f;
                    case Type.String:
                        return !string.IsNullOrEmpty(stringValue);
                    case Type.Bool:
                        return boolValue;
                    default:
                        return false;
                }
            }
        }

        public string AsString
        {
            get
            {
                switch (type)
                {
                    case Type.Number:
                        return float.IsNaN(numberValue) ? "NaN" : numberValue.ToString(CultureInfo.InvariantCulture);
                    case Type.String:
                        return stringValue;
                    case Type.Bool:
                        return boolValue.ToString();
                    default:
                        return "null";
                }
            }
        }

        // Equality as the language's == sees it: by the left value's type, null equal to null or anything false.
        public bool EqualsValue(Value other)
        {
            if (type == Type.Null || other.type == Type.Null)
            {
                Value notNull = type == Type.Null ? other : this;
                return notNull.type == Type.Null || !notNull.AsBool;
            }
            switch (type)
            {
                case Type.Number:
                    return AsNumber == other.AsNumber;
                case Type.String:
                    return AsString == other.AsString;
                default:
                    return AsBool == other.AsBool;
            }
        }

        public int CompareTo(Value other)
        {
            if (type == Type.String && other.type == Type.String)
            {
                return string.CompareOrdinal(stringValue, other.stringValue);
            }
            return AsNumber.CompareTo(other.AsNumber);
        }

        public override string ToString()
        {
            return string.Format("[Value: type={0}, AsNumber={1}, AsBool={2}, AsString={3}]", type, AsNumber, AsBool, AsString);
        }
    }
}
