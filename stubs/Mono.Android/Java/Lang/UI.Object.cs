// Stand-in for Mono.Android's conversions between Java.Lang.Object and string (a java.lang.String
// peer), which the product uses for Message.Obj.
namespace Java.Lang
{
    public partial class Object
    {
        public static implicit operator Object(string value)
        {
            return value == null ? null : new UIString(value);
        }

        public static explicit operator string(Object value)
        {
            return value?.ToString();
        }
    }

    /// <summary>A java.lang.String: the text it holds.</summary>
    sealed class UIString : Object, ICharSequence
    {
        readonly string value;

        public UIString(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }
}
