// Stand-in for Mono.Android's Android.OS.Handler and Message: messages are queued to the device's UI
// thread (the main looper) and handled there.
using Android.Host;

namespace Android.OS
{
    public class Handler : Java.Lang.Object
    {
        public virtual void HandleMessage(Message msg)
        {
        }

        public Message ObtainMessage(int what, int arg1, int arg2, Java.Lang.Object obj)
        {
            return new Message { What = what, Arg1 = arg1, Arg2 = arg2, Obj = obj };
        }

        public bool SendMessage(Message msg)
        {
            Device.Post(() => HandleMessage(msg));
            return true;
        }
    }

    public sealed class Message : Java.Lang.Object
    {
        public int What { get; set; }

        internal int Arg1 { get; set; }

        internal int Arg2 { get; set; }

        public Java.Lang.Object Obj { get; set; }

        public void CopyFrom(Message o)
        {
            What = o.What;
            Arg1 = o.Arg1;
            Arg2 = o.Arg2;
            Obj = o.Obj;
        }
    }
}
