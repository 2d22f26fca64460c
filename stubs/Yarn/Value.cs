// Stand-in for Yarn Spinner 0.9's Yarn.Value: a story variable's value (number, string, bool or null).
using System;
using System.Globalization;

namespace Yarn
{
    /// <summary>
    /// Unlike Yarn Spinner's Value, this has no arithmetic or comparison operators.
    /// </summary>
    public class Value
    {
        public enum Type { Number, String, Bool, Null }

        public static readonly Value NULL = new Value(null);

        public Type type { get; private set; }

        private readonly float number;
        private readonly string text;
        private readonly bool boolean;

        /// <summary>Takes a Value (copied), null, a string, a bool or any number.</summary>
        public Value(object value)
        {
            switch (value)
            {
                case null: type = Type.Null; break;
                case Value v: type = v.type; number = v.number; text = v.text; boolean = v.boolean; break;
                case string s: type = Type.String; text = s; break;
                case bool b: type = Type.Bool; boolean = b; break;
                default: type = Type.Number; number = Convert.ToSingle(value, CultureInfo.InvariantCulture); break;
            }
        }

        public float AsNumber
        {
            get
            {
                switch (type)
                {
                    case Type.Number: return number;
                    case Type.String: return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0;
                    case Type.Bool: return boolean ? 1 : 0;
                    default: return 0;
                }
            }
        }

        public string AsString
        {
            get
            {
                switch (type)
                {
                    case Type.Number: return number.ToString(CultureInfo.InvariantCulture);
                    case Type.String: return text;
                    case Type.Bool: return boolean.ToString();
                    default: return "null";
                }
            }
        }

        /// <summary>
        /// Private here; Yarn Spinner's Value exposes AsBool publicly.
        /// </summary>
        private bool AsBool
        {
            get
            {
                switch (type)
                {
                    case Type.Number: return number != 0 && !float.IsNaN(number);
                    case Type.String: return !string.IsNullOrEmpty(text);
                    case Type.Bool: return boolean;
                    default: return false;
                }
            }
        }

        /// <summary>Compares as this value's type; null equals null, 0, false and text that reads as 0.</summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Value other)) return false;
            switch (type)
            {
                case Type.Number: return AsNumber == other.AsNumber;
                case Type.String: return AsString == other.AsString;
                case Type.Bool: return AsBool == other.AsBool;
                default: return other.type == Type.Null || other.AsNumber == 0 || !other.AsBool;
            }
        }

        // Values of different types can be equal, so they share one hash.
        public override int GetHashCode() => 0;

        public override string ToString() => AsString;
    }
}
