// Stand-in for Mono.Android's Android.App.Dialog, AlertDialog (with its Builder) and DialogFragment:
// a dialog window over its activity on the stand-in device; an alert's buttons are real Buttons that
// exist once it is shown, run their handler and dismiss it. A DialogFragment shows the dialog that
// OnCreateDialog makes while it is started, and is removed when the dialog goes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        bool created;

        public Dialog(Context context)
        {
            Context = context;
        }

        internal Context Context { get; }

        internal bool Showing { get; private set; }

        internal bool Cancelable { get; set; } = true;

        internal IDialogInterfaceOnDismissListener DismissListener { get; set; }

        public void Show()
        {
            Device.RunOnUiThread(() =>
            {
                if (!created)
                    OnCreate();
                created = true;
                Showing = true;
                if (!Device.Dialogs.Contains(this))
                    Device.Dialogs.Add(this);
            });
        }

        public void Hide()
        {
            Device.RunOnUiThread(() => Showing = false);
        }

        /// <summary>Closes the dialog; if it was showing, its dismiss listener is told later on the UI thread.</summary>
        public void Dismiss()
        {
            Device.RunOnUiThread(() =>
            {
                bool was = Showing;
                Showing = false;
                Device.Dialogs.Remove(this);
                if (was && DismissListener != null)
                    Device.Post(() => DismissListener.OnDismiss(this));
            });
        }

        /// <summary>
        /// Cancel only dismisses here; Android first tells the dialog's cancel listener, which a
        /// DialogFragment uses to call its OnCancel.
        /// </summary>
        public void Cancel()
        {
            Dismiss();
        }

        internal virtual void OnCreate()
        {
        }

        /// <summary>The views of the dialog window.</summary>
        internal virtual IEnumerable<View> Views => new View[0];
    }

    public class AlertDialog : Dialog
    {
        readonly string[] texts = new string[2];
        readonly EventHandler<DialogClickEventArgs>[] handlers = new EventHandler<DialogClickEventArgs>[2];
        Button[] buttons;

        AlertDialog(Context context) : base(context)
        {
        }

        internal string Title { get; private set; }

        internal string Message { get; private set; }

        internal View View { get; private set; }

        /// <summary>The button of DialogButtonType whichButton; none before the dialog is shown.</summary>
        public Button GetButton(int whichButton)
        {
            // Only the positive (-1, index 0) and negative (-2, index 1) buttons are kept, at
            // index -1 - whichButton; Android also has a neutral button (-3), which here falls
            // outside the two-slot array.
            return buttons?[-1 - whichButton];
        }

        internal override void OnCreate()
        {
            buttons = new Button[2];
            for (int i = 0; i < 2; i++)
                if (texts[i] != null)
                {
                    int which = -1 - i;
                    EventHandler<DialogClickEventArgs> handler = handlers[i];
                    buttons[i] = new Button(Context) { Text = texts[i], ClickListener = () => { handler?.Invoke(this, new DialogClickEventArgs(which)); Dismiss(); } };
                }
        }

        internal override IEnumerable<View> Views => View == null ? new View[0] : new[] { View };

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog p;

            public Builder(Context context)
            {
                p = new AlertDialog(context);
            }

            public Builder SetTitle(int titleId)
            {
                return SetTitle(p.Context.GetString(titleId));
            }

            public Builder SetTitle(string title)
            {
                p.Title = title;
                return this;
            }

            public Builder SetMessage(int messageId)
            {
                return SetMessage(p.Context.GetString(messageId));
            }

            public Builder SetMessage(string message)
            {
                p.Message = message;
                return this;
            }

            public Builder SetIcon(int iconId)
            {
                // The icon is only looked up, never kept or shown, unlike Android, which shows it
                // beside the title.
                p.Context.Resources.Name("drawable", iconId);
                return this;
            }

            public Builder SetView(View view)
            {
                p.View = view;
                return this;
            }

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(0, textId, handler);
            }

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(1, textId, handler);
            }

            /// <summary>A new dialog with what was set so far.</summary>
            public AlertDialog Create()
            {
                var dialog = new AlertDialog(p.Context) { Title = p.Title, Message = p.Message, View = p.View };
                Array.Copy(p.texts, dialog.texts, 2);
                Array.Copy(p.handlers, dialog.handlers, 2);
                return dialog;
            }

            public AlertDialog Show()
            {
                AlertDialog dialog = Create();
                dialog.Show();
                return dialog;
            }

            Builder SetButton(int index, int textId, EventHandler<DialogClickEventArgs> handler)
            {
                p.texts[index] = p.Context.GetString(textId);
                p.handlers[index] = handler;
                return this;
            }
        }
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener
    {
        Dialog dialog;
        bool cancelable = true, dismissed, viewDestroyed;

        public bool Cancelable
        {
            get { return cancelable; }
            set
            {
                cancelable = value;
                if (dialog != null)
                    dialog.Cancelable = value;
            }
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(Activity);
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            dismissed = viewDestroyed = false;
            return transaction.Add(this, tag).Commit();
        }

        public void Show(FragmentManager manager, string tag)
        {
            Show(manager.BeginTransaction(), tag);
        }

        /// <summary>Closes the dialog and removes the fragment.</summary>
        public void Dismiss()
        {
            if (dismissed)
                return;
            dismissed = true;
            dialog?.Dismiss();
            viewDestroyed = true;
            FragmentManager?.BeginTransaction().RemoveFragment(this).Commit();
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!viewDestroyed)
                Dismiss();
        }

        public override void OnStart()
        {
            base.OnStart();
            dialog?.Show();
        }

        public override void OnStop()
        {
            base.OnStop();
            dialog?.Hide();
        }

        internal override void CreateView()
        {
            dialog = OnCreateDialog(null);
            dialog.Cancelable = cancelable;
            dialog.DismissListener = this;
        }

        internal override void DestroyView()
        {
            viewDestroyed = true;
            dialog?.Dismiss();
            dialog = null;
        }
    }
}
