/*
 * Asks the user whether to restore defaults, under a title whose resource id is given to the
 * constructor. Yes dismisses the dialog and calls RestoreDefaultsFn on the hosting
 * PINEntryActivity. No only dismisses it.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Content;
using Android.Util;

namespace Torritix.SeltaRen.DroidApp
{
    class MaxPinRestoreAlert : DialogFragment
    {
        /// <summary>
        /// The hosting activity, also after the framework has recreated the dialog.
        /// </summary>
        PINEntryActivity parentref => (PINEntryActivity)Activity;

        /// <summary>
        /// Used by the framework when it recreates the dialog; the title still comes from the saved
        /// Arguments.
        /// </summary>
        public MaxPinRestoreAlert()
        {
        }

        /// <summary>
        /// The title resource id travels through Arguments so the system can rebuild the dialog.
        /// </summary>
        public MaxPinRestoreAlert(int title)
        {
            Bundle bun = new Bundle();
            bun.PutInt("title", title);

            this.Arguments = bun;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // GetInt gives 0 when the "title" key is missing.
            int titleId = Arguments.GetInt("title");

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity)
                .SetMessage(Resources.GetString(Resource.String.max_attempt_reset_message))
                .SetNegativeButton(Resource.String.No, (sender, args) => { DoNegativeClick(); })
                .SetPositiveButton(Resource.String.Yes, (sender, args) => { DoPositiveClick(); })
                .SetTitle(titleId);

            AlertDialog dlg = builder.Create();
            // The dialog is shown here because GetButton only returns the button once the dialog's
            // views exist; the recolouring below depends on that.
            dlg.Show();

            TextView positiveBtn = dlg.GetButton((int)DialogButtonType.Positive);
            positiveBtn.SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.torritix_blue));

            return dlg;
        }

        public void DoNegativeClick()
        {
            Log.Info("MaxPinRestoreAlert", "Negative click!");

            Dismiss();
        }

        public void DoPositiveClick()
        {
             Log.Info("MaxPinRestoreAlert", "Positive click!");

            // The dialog is dismissed first. The restore only runs while the dialog is still
            // attached to its activity, since parentref is null otherwise.
            Dismiss();

            if (parentref!= null)
            {
                parentref.RestoreDefaultsFn();
            }
        }
    }
}
