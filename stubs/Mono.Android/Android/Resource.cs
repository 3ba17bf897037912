// Stand-in for Mono.Android's Android.Resource: the platform's resource ids that the product names.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Content = 0x01020002;
            public const int Home = 0x0102002c;
        }

        public sealed class String
        {
            public const int Ok = 0x0104000a;
        }
    }
}
