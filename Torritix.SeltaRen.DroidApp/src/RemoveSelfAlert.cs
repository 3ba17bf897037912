/*
 * Confirmation dialog for removing the current computer. The title resource id travels in
 * Arguments. Remove dismisses the dialog and then calls RemoveCurrentPc on the host
 * HomeScreenWithMenuActivity, while Cancel only dismisses. The dialog closes itself on pause when
 * security is at the app-PIN level.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;

using Torritix.SeltaRen.DBKeyProtection;

namespace Torritix.SeltaRen.DroidApp
{
    public class RemoveSelfAlert : DialogFragment
    {
        const string TAG = "RemoveSelfAlert";
        // The hosting activity, also after the framework has recreated the dialog.
        HomeScreenWithMenuActivity parentref => (HomeScreenWithMenuActivity)Activity;

        /// <summary>
        /// The framework uses this parameterless form when recreating the dialog; the title then
        /// comes from the restored Arguments.
        /// </summary>
        public RemoveSelfAlert()
        {
        }

        public RemoveSelfAlert(int title)
        {
            Bundle b = new Bundle();
            b.PutInt("title", title);
            this.Arguments = b;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The title is read from Arguments rather than a field, so it is still available after
            // recreation.
            int title = Arguments.GetInt("title");
            var builder = new AlertDialog.Builder(Activity)
              .SetMessage(Resource.String.pcname_remove_warning)
              .SetNegativeButton(Resource.String.DialogCancel, delegate { DoNegativeClick(); })
              .SetPositiveButton(Resource.String.Remove, (s, args) => DoPositiveClick())
              .SetTitle(title);
            AlertDialog theDialog = builder.Create();
            // The dialog is shown here because GetButton returns its buttons only after that.
            // Showing it first lets the Remove button be recolored.
            theDialog.Show();
            // The Remove button is tinted with TorritixBlue through
            // HomeScreenWithMenuActivity.ddpIntToColor.
            theDialog.GetButton((int)DialogButtonType.Positive).SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.TorritixBlue));

            return theDialog;
        }

        public void DoNegativeClick()
        {
            Log.Info(TAG, "Negative click!");
            Dismiss();
        }

        public void DoPositiveClick()
        {
            Log.Info(TAG, "Positive click!");
            Dismiss();
            // parentref reads Activity at call time, so the removal goes to whichever host is
            // attached now, also after recreation.
            parentref.RemoveCurrentPc();
        }

        public override void OnPause()
        {
            base.OnPause();
            DBKeyProtection.DBKeyProtection dbKeyProt = Torritix.SeltaRen.DBKeyProtection.DBKeyProtection.Instance();
            // Closed on pause only at the app-PIN level. Otherwise it survives a
            // pause.
            if (dbKeyProt.GetCurrentSecurity() == SecurityLevel.SecLevelApp)
            {
                // At the app-PIN level the dialog does not survive a pause. At other levels it
                // stays up.
                Dismiss();
            }
        }
    }
}
