// Stand-in for Mono.Android's Android.Util.ComplexUnitType.
namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }
}
