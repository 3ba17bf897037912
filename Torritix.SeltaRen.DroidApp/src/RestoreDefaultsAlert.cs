/*
 * Confirmation dialog for restoring default settings. The title resource id is passed in
 * Arguments. Choosing restore dismisses the dialog and then calls RestoreDefaultsFn on the host
 * HomeScreenWithMenuActivity, while Cancel only dismisses. When the current security level is the
 * app-PIN level, a pause closes the dialog.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;

using Torritix.SeltaRen.DBKeyProtection;

namespace Torritix.SeltaRen.DroidApp
{
    public class RestoreDefaultsAlert : DialogFragment
    {
        const string TAG = "RestoreDefAlert";
        // The hosting activity, also after the framework has recreated the dialog.
        HomeScreenWithMenuActivity homeScref => (HomeScreenWithMenuActivity)Activity;
        /// <summary>
        /// The framework calls this when rebuilding the dialog, and the saved Arguments supply the
        /// title.
        /// </summary>
        public RestoreDefaultsAlert()
        {
        }
        public RestoreDefaultsAlert(int title)
        {
            Bundle b = new Bundle();
            b.PutInt("title", title);
            this.Arguments = b;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The title comes from Arguments, which the framework restores, so it is not lost when
            // the dialog is recreated.
            int title = Arguments.GetInt("title");
            var builder = new AlertDialog.Builder(Activity)
              .SetMessage(Resources.GetString(Resource.String.restoredefalerttext))
              .SetNegativeButton(Resource.String.DialogCancel, delegate { DoNegativeClick(); })
              .SetPositiveButton(Resource.String.restoredefaults, (s, args) => DoPositiveClick())
              .SetTitle(title);
            AlertDialog theDialog = builder.Create();
            // Showing the dialog before returning it makes its buttons exist, so the positive
            // button can be recolored on the next line.
            theDialog.Show();
            // The restore button gets TorritixBlue by way of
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
            // The host is looked up through Activity when the click happens, so a recreated host
            // receives the call.
            homeScref.RestoreDefaultsFn();
        }

        public override void OnPause()
        {
            base.OnPause();
            DBKeyProtection.DBKeyProtection dbKeyProt = Torritix.SeltaRen.DBKeyProtection.DBKeyProtection.Instance();
            // Closed on pause only at the app-PIN level.
            if (dbKeyProt.GetCurrentSecurity() == SecurityLevel.SecLevelApp)
            {
                // The dialog is dismissed only at the app-PIN level. At any other level it stays
                // open across the pause.
                Dismiss();
            }
        }
    }
}
