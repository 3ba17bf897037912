// Stand-in for Mono.Android's Android.Util.IAttributeSet: the attributes of a layout element, which
// a view reads in its constructor.
namespace Android.Util
{
    public interface IAttributeSet
    {
    }
}
