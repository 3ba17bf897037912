// Stand-in for Mono.Android's Android.Widget.TextView, EditText and Button: text that runs the text
// watchers when it changes (a no-op edit of an editable runs none, as on Android), the editor action,
// and the editable's cursor, key handling and input connection.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        string text = "";
        Java.Lang.ICharSequence formatted;

        public TextView(Context context) : base(context)
        {
            Editable = new EditableBuffer(this);
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Editable = new EditableBuffer(this);
            text = ((AttributeSet)attrs)["text"] ?? "";
        }

        public string Text
        {
            get { return text; }
            set { SetText(value, null); }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get { return formatted ?? new Java.Lang.UIString(text); }
            set { SetText(value?.ToString(), value); }
        }

        public Typeface Typeface { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public PaintFlags PaintFlags { get; set; }

        public GravityFlags Gravity { get; set; }

        internal Color? TextColor { get; private set; }

        internal int Selection { get; set; }

        internal IEditable Editable { get; }

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// The buffer type is ignored, and the text is stored the same way for each type.
        /// </summary>
        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetText(int resid)
        {
            Text = Context.Resources.GetString(resid);
        }

        public void SetText(int resid, BufferType type)
        {
            SetText(resid);
        }

        /// <summary>
        /// The style is dropped; Android applies it, faking bold or italic when the typeface lacks
        /// that style.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = tf;
        }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }

        /// <summary>
        /// Does nothing here, where Android changes the drawn text size.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size)
        {
        }

        public void AddTextChangedListener(ITextWatcher watcher)
        {
            watchers.Add(watcher);
        }

        void SetText(string value, Java.Lang.ICharSequence spans)
        {
            Replace(0, text.Length, value ?? "", true);
            formatted = spans;
            Selection = 0;
        }

        /// <summary>Replaces text[start..end] and tells the watchers; an edit that changes nothing tells none unless always.</summary>
        internal void Replace(int start, int end, string insert, bool always)
        {
            int before = end - start, after = insert.Length;
            if (!always && before == 0 && after == 0)
                return;
            foreach (ITextWatcher w in watchers.ToArray())
                w.BeforeTextChanged(Editable, start, before, after);
            text = text.Substring(0, start) + insert + text.Substring(end);
            formatted = null;
            Selection = start + after;
            foreach (ITextWatcher w in watchers.ToArray())
                w.OnTextChanged(Editable, start, before, after);
            TextChanged?.Invoke(this, new TextChangedEventArgs(text, start, before, after));
            foreach (ITextWatcher w in watchers.ToArray())
                w.AfterTextChanged(Editable);
        }

        /// <summary>The keyboard's action key on this field; returns whether a handler handled it.</summary>
        internal bool OnEditorAction(ImeAction action)
        {
            // An unhandled Done leads to nothing more here; Android's TextView then hides the
            // keyboard itself.
            var e = new EditorActionEventArgs(false, action, null);
            EditorAction?.Invoke(this, e);
            return e.Handled;
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }

        /// <summary>The text as an editable: clearing it is an edit.</summary>
        sealed class EditableBuffer : Java.Lang.Object, IEditable
        {
            readonly TextView owner;

            public EditableBuffer(TextView owner)
            {
                this.owner = owner;
            }

            public void Clear()
            {
                owner.Replace(0, owner.text.Length, "", false);
            }

            public override string ToString()
            {
                return owner.text;
            }
        }
    }

    public class EditText : TextView
    {
        readonly int maxLength = int.MaxValue;

        public EditText(Context context) : base(context)
        {
            FocusableInTouchMode = true;
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            FocusableInTouchMode = true;
            maxLength = int.Parse(((AttributeSet)attrs)["maxLength"] ?? int.MaxValue.ToString());
        }

        public EditText(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs)
        {
        }

        public IEditable EditableText => Editable;

        public int SelectionStart => Selection;

        public void SetSelection(int index)
        {
            if (index < 0 || index > Text.Length)
                throw new IndexOutOfRangeException("setSpan (" + index + " ... " + index + ") ends beyond length " + Text.Length);
            Selection = index;
        }

        /// <summary>
        /// Only Text is filled and the request is ignored; Android also fills in the selection and
        /// offsets.
        /// </summary>
        public bool ExtractText(ExtractedTextRequest request, ExtractedText outText)
        {
            outText.Text = new Java.Lang.UIString(Text);
            return true;
        }

        /// <summary>
        /// outAttrs is left unfilled; Android's EditText writes its input type and IME options into
        /// it.
        /// </summary>
        public virtual IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
        {
            return new Connection(this);
        }

        /// <summary>A tap focuses the field, puts the cursor at its end and brings up the keyboard.</summary>
        internal override void OnTap()
        {
            if (RequestFocus())
            {
                Selection = Text.Length;
                InputMethodManager.Instance.Shown = true;
            }
        }

        /// <summary>A typed character goes in at the cursor, unless the field is full (android:maxLength).</summary>
        internal void Type(string s)
        {
            // Only typing checks the limit, and it inserts the whole string while any room
            // remains; Android's length filter also trims text that is set and cuts an insert to
            // fit.
            if (Text.Length < maxLength)
                Replace(Selection, Selection, s, false);
        }

        internal override bool OnKey(KeyEvent e)
        {
            if (e.Action != KeyEventActions.Down || e.KeyCode != Keycode.Del || Selection == 0)
                return false;
            Replace(Selection - 1, Selection, "", false);
            return true;
        }

        /// <summary>The editor's own input connection: deletes around the cursor, sends keys to the field.</summary>
        sealed class Connection : Java.Lang.Object, IInputConnection
        {
            readonly EditText owner;

            public Connection(EditText owner)
            {
                this.owner = owner;
            }

            public bool DeleteSurroundingText(int beforeLength, int afterLength)
            {
                int start = System.Math.Max(0, owner.Selection - beforeLength), end = System.Math.Min(owner.Text.Length, owner.Selection + afterLength);
                owner.Replace(start, end, "", false);
                return true;
            }

            public bool SendKeyEvent(KeyEvent e)
            {
                owner.DispatchKeyEvent(e);
                return true;
            }
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
