// Stand-in for Mono.Android's Android.Views input types: KeyEvent, Keycode, MotionEvent and their
// actions, GravityFlags and SoftInput.
namespace Android.Views
{
    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    /// <summary>
    /// Only Enter and Del exist here, with Android's values; the other key codes are missing.
    /// </summary>
    public enum Keycode
    {
        Enter = 66,
        Del = 67,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
    }

    [System.Flags]
    public enum GravityFlags
    {
        Left = 3,
        CenterVertical = 16,
    }

    [System.Flags]
    public enum SoftInput
    {
        AdjustNothing = 48,
    }
}
