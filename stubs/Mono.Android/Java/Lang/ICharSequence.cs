// Stand-in for Mono.Android's Java.Lang.ICharSequence (java.lang.CharSequence).
namespace Java.Lang
{
    public interface ICharSequence
    {
    }
}
