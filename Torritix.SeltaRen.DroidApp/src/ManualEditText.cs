/*
 * An EditText whose input connection is wrapped so that a soft-keyboard deletion of one character
 * before the cursor arrives as Del key events, which key listeners can see; other deletions pass
 * through unchanged.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Torritix.SeltaRen.DroidApp
{
	public class ManualEditText: EditText
	{
		public ManualEditText (Context context) : base (context)
		{
		}

		public ManualEditText (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		public ManualEditText (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
		}

		public override IInputConnection  OnCreateInputConnection (Android.Views.InputMethods.EditorInfo outAttrs)
		{
			return new ManualETInputConnection (base.OnCreateInputConnection (outAttrs), true);
		}

        public class ManualETInputConnection : InputConnectionWrapper 
		{
			public ManualETInputConnection (IInputConnection target, bool mutable) : base (target, mutable)
			{
			}
			public override bool DeleteSurroundingText (int beforeLength, int afterLength)
			{
				// Returns true only if both events are sent; if the Down event fails, && skips the
				// Up event.
				if ((beforeLength == 1) && (afterLength == 0))
				{
					// backspace
					return this.SendKeyEvent (new KeyEvent (KeyEventActions.Down, Keycode.Del)) && this.SendKeyEvent (new KeyEvent (KeyEventActions.Up, Keycode.Del));
				}
				return base.DeleteSurroundingText (beforeLength, afterLength);
			}
		}
	}
}
