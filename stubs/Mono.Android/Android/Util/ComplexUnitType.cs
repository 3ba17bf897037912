// Stand-in for Mono.Android's Android.Util.ComplexUnitType.
namespace Android.Util
{
    public enum ComplexUnitType
    {
        Sp = 2,
    }
}
