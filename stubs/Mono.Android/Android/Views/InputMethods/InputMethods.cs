// Stand-in for Mono.Android's Android.Views.InputMethods: the soft keyboard (InputMethodManager,
// which keeps whether it is shown), the input connection through which it edits a field
// (IInputConnection, InputConnectionWrapper, EditorInfo), extracted text and the IME actions.
using Android.OS;

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        internal static InputMethodManager Instance { get; } = new InputMethodManager();

        internal bool Shown { get; set; }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            Shown = view.IsFocused;
            return Shown;
        }

        /// <summary>
        /// The flags are ignored, so ImplicitOnly or NotAlways still hide a keyboard shown with
        /// Forced, which Android keeps up; any non-null token counts.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            bool was = Shown && windowToken != null;
            if (was)
                Shown = false;
            return was;
        }

        /// <summary>
        /// Flips the kept state with both flag arguments ignored.
        /// </summary>
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
            Shown = !Shown;
        }
    }

    public enum ShowFlags
    {
        Forced = 2,
    }

    public enum HideSoftInputFlags
    {
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    public enum ImeAction
    {
        Done = 6,
    }

    public interface IInputConnection
    {
        bool DeleteSurroundingText(int beforeLength, int afterLength);

        bool SendKeyEvent(KeyEvent e);
    }

    public class InputConnectionWrapper : Java.Lang.Object, IInputConnection
    {
        readonly IInputConnection target;

        public InputConnectionWrapper(IInputConnection target, bool mutable)
        {
            this.target = target;
        }

        public virtual bool DeleteSurroundingText(int beforeLength, int afterLength)
        {
            return target.DeleteSurroundingText(beforeLength, afterLength);
        }

        public virtual bool SendKeyEvent(KeyEvent e)
        {
            return target.SendKeyEvent(e);
        }
    }

    public class EditorInfo : Java.Lang.Object
    {
    }

    public class ExtractedTextRequest : Java.Lang.Object
    {
    }

    public class ExtractedText : Java.Lang.Object
    {
        public Java.Lang.ICharSequence Text { get; set; }
    }
}
