// Stand-in for Mono.Android's Java.Math.BigInteger.
namespace Java.Math
{
    public class BigInteger : Java.Lang.Object
    {
        /// <summary>
        /// The value is kept only in managed code, so Handle stays zero, whereas Mono.Android's
        /// BigInteger wraps a Java object.
        /// </summary>
        readonly System.Numerics.BigInteger value;

        BigInteger(System.Numerics.BigInteger value)
        {
            this.value = value;
        }

        public static BigInteger ValueOf(long val)
        {
            return new BigInteger(val);
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
