// Stand-in for Mono.Android's Java.Lang.ICharSequence: text as Android's text types carry it.
namespace Java.Lang
{
    public interface ICharSequence
    {
    }
}
