/*
 * Dialog shown after a failed QR scan, with the error text as its title. Cancel only dismisses.
 * Retry sets a flag that OnDismiss consumes by passing the dismiss event to the fragment in the
 * content area, which must implement IDialogInterfaceOnDismissListener. The body holds a blue,
 * underlined, clickable text that replaces the content with EnrollManualEntryFragment on the back
 * stack. Any pause closes the dialog.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

namespace Torritix.SeltaRen.DroidApp
{
    public class ScanErrorAlert : DialogFragment
    {
        /// <summary>
        /// True only between a Retry click and the OnDismiss it triggers. It is cleared before
        /// forwarding, so a later dismiss is not passed on again.
        /// </summary>
        private bool launchQRagain;

        /// <summary>
        /// The error text is stored in Arguments so OnCreateDialog can read it back as the title.
        /// </summary>
        public ScanErrorAlert(string errorMsg)
        {
            Bundle b = new Bundle();
            b.PutString("errorMsg", errorMsg);
            Arguments = b;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            LayoutInflater inflater = Activity.LayoutInflater;
            View v = inflater.Inflate(Resource.Layout.RetryQrCode, null);

            var scanErrorV = v.FindViewById<TextView>(Resource.Id.scanErrorMessage);

            var scanErrorDialog = new AlertDialog.Builder(this.Activity)
                .SetTitle(Arguments.GetString("errorMsg"))
                .SetNegativeButton(Resource.String.DialogCancel, delegate { DoNegativeClick(); })
                .SetPositiveButton(Resource.String.Retry, delegate { DoPositiveClick(); });

            MyClickableSpan clickableSpan = new MyClickableSpan();
            clickableSpan.Click += delegate(View widget)
            {
                PrepForManualEntry();
            };

            var linkText = new SpannableString(Activity.Resources.GetString(Resource.String.EnrollQRcodeManualReEntry2));
            // The span covers the whole string, so all of the text is clickable.
            // ExclusiveExclusive keeps text inserted at either edge out of the span.
            linkText.SetSpan(clickableSpan, 0, linkText.Length(), SpanTypes.ExclusiveExclusive);
            linkText.SetSpan(new ForegroundColorSpan(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.TorritixBlue)), 0, linkText.Length(), SpanTypes.ExclusiveExclusive);

            scanErrorV.TextFormatted = linkText;
            // This underlines the whole TextView so the text reads as a link.
            scanErrorV.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;
            // LinkMovementMethod is required for touches to reach the ClickableSpan. Without it,
            // OnClick is never called.
            scanErrorV.MovementMethod = LinkMovementMethod.Instance;

            scanErrorDialog.SetView(v);
            return scanErrorDialog.Create();
        }

        public void DoNegativeClick()
        {
            Dismiss();
        }

        public void DoPositiveClick()
        {
            launchQRagain = true;
            Dismiss(); 
        }

        public override void OnPause()
        {
            base.OnPause();
            // Unlike the other dialogs, this one is dismissed on every pause, whatever the
            // security level.
            Dismiss();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            if (launchQRagain)
            {
                launchQRagain = false;
                // The fragment currently in the content area receives the retry. If it does not
                // implement IDialogInterfaceOnDismissListener, the cast below throws.
                Fragment fragment = Activity.FragmentManager.FindFragmentById(Android.Resource.Id.Content);
                ((IDialogInterfaceOnDismissListener) fragment).OnDismiss(dialog);
            }
        }

        private void PrepForManualEntry()
        {
            EnrollManualEntryFragment emef = new EnrollManualEntryFragment();

            FragmentTransaction ft = Activity.FragmentManager.BeginTransaction();
            ft.Replace(Android.Resource.Id.Content, emef);
            ft.AddToBackStack(null);
            ft.Commit();

            // The dismiss comes after the replace. launchQRagain is still false here, so OnDismiss
            // does not forward it.
            Dismiss();
        }

        /// <summary>
        /// Adapts ClickableSpan's virtual OnClick to a C# delegate field, so the dialog can attach
        /// a lambda. A null Click makes the click do nothing.
        /// </summary>
        private class MyClickableSpan : ClickableSpan
        {
            public Action<View> Click;

            public override void OnClick(View widget)
            {
                if (Click != null)
                {
                    Click(widget);
                }
            }
        }
    }
}
