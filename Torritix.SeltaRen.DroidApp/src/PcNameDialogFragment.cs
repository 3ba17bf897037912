/*
 * Dialog for renaming a computer. The current name is passed through Arguments so it survives
 * recreation. The OK button is hooked in OnStart rather than through the builder. That lets a name
 * rejected by the host's ValidatePcNameChange keep the dialog open, showing an inline error that
 * hides again as soon as the text changes. An accepted name hides the soft keyboard and dismisses
 * the dialog. OnPause dismisses the dialog at the app-PIN security level.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;

using Torritix.SeltaRen.DBKeyProtection;

namespace Torritix.SeltaRen.DroidApp
{
    public class PcNameDialogFragment : DialogFragment
    {
        // The hosting activity, also after the framework has recreated the dialog.
        HomeScreenWithMenuActivity parentref => (HomeScreenWithMenuActivity)Activity;
        EditText computerName;
        EditText errorET;
        /// <summary>
        /// Kept so OnStart can reach the dialog's buttons after it has been shown.
        /// </summary>
        AlertDialog mDialog;
        /// <summary>
        /// Stays null until the first OnStart and also serves as the flag that the click handler is
        /// already attached.
        /// </summary>
        Button okayButton = null;

        /// <summary>
        /// The framework uses this parameterless constructor when it recreates the fragment,
        /// restoring the saved Arguments onto the new instance.
        /// </summary>
        public PcNameDialogFragment()
        {
        }

        /// <summary>
        /// The name goes into Arguments so the framework can restore it.
        /// </summary>
        public PcNameDialogFragment(string currentName)
        {
            Bundle b = new Bundle();
            b.PutString("currentName", currentName);
            this.Arguments = b;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            LayoutInflater inflater = this.Activity.LayoutInflater;
            var builder = new AlertDialog.Builder(this.Activity)
              .SetNegativeButton(Resource.String.DialogCancel, delegate { DoNegativeClick(); })
              .SetPositiveButton(Resource.String.Okay, (EventHandler<DialogClickEventArgs>)null)
              .SetTitle(Resource.String.PCNameDDPEdit);

            // The root is null because the dialog supplies the parent when the view is passed to
            // SetView.
            View v = inflater.Inflate(Resource.Layout.InputPcname,null);
            computerName = v.FindViewById<EditText> (Resource.Id.computer_name);
            errorET = v.FindViewById<EditText>(Resource.Id.errorTV);

            computerName.Text = Arguments.GetString("currentName");
            // Any edit hides a visible error, so the message only applies to the name that was
            // rejected.
            computerName.TextChanged += delegate(object sender, Android.Text.TextChangedEventArgs e)
            {
                if (errorET.Visibility == ViewStates.Visible)
                {
                    errorET.Visibility = ViewStates.Gone;
                }
            };

            builder.SetView (v);
            mDialog = builder.Create();
            return mDialog;
        }

        public void DoNegativeClick()
        {
            Dismiss();
        }

        public override void OnStart()
        {
            base.OnStart();
            // The buttons exist only after the dialog is shown, which is why GetButton is called
            // here and not in OnCreateDialog; the click is hooked on the first start only.
            if (mDialog != null && okayButton == null)
            {
                okayButton = mDialog.GetButton((int)DialogButtonType.Positive);
                okayButton.Click += delegate(object sender, EventArgs e)
                {
                    // An empty or whitespace-only name does nothing: the dialog stays open and no
                    // error is shown.
                    if (!string.IsNullOrWhiteSpace(computerName.Text))
                    {
                        // A false result from the host keeps the dialog open and shows the error.
                        if (parentref.ValidatePcNameChange(computerName.Text) == false)
                        {
                            // The error is set up only when hidden, so repeated failing clicks do
                            // not redo the text and background.
                            if (errorET.Visibility == ViewStates.Gone)
                            {
                                errorET.Visibility = ViewStates.Visible;
                                errorET.SetText(Resource.String.pcname_give_error, TextView.BufferType.Normal);
                                computerName.SetBackgroundResource(Resource.Drawable.input_valid_error);
                            }
                        }
                        else
                        {
                            // The keyboard is hidden before dismissing, because otherwise it can
                            // stay on screen after the dialog is gone.
                            InputMethodManager inputManager = parentref.GetSystemService(Context.InputMethodService) as InputMethodManager;
                            if (inputManager != null)
                                inputManager.HideSoftInputFromWindow(computerName.WindowToken, 0);
                            Dismiss();
                        }
                    }
                };
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            // At the app-PIN level, where the session can drop, the dialog is closed so it cannot be
            // used after returning to PIN entry.
            DBKeyProtection.DBKeyProtection dbKeyProt = Torritix.SeltaRen.DBKeyProtection.DBKeyProtection.Instance();
            if (dbKeyProt.GetCurrentSecurity() == SecurityLevel.SecLevelApp)
            {
                Dismiss();
            }
        }
    }
}
