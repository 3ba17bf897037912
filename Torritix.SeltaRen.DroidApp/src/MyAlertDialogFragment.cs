using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Util;
using Torritix.SeltaRen.DBKeyProtection;

namespace Torritix.SeltaRen.DroidApp
{
	/// <summary>
	/// This dialog fragment asks the user to confirm the verification code before the secure update
	/// </summary>
	public class MyAlertDialogFragment : DialogFragment
	{
		// The verification page under the dialog, also after the framework has recreated it.
		EnrollManualEntryVerificationFragment parentRef => (EnrollManualEntryVerificationFragment)Activity.FragmentManager.FindFragmentById (Android.Resource.Id.Content);

		public MyAlertDialogFragment ()
		{
		}

		public MyAlertDialogFragment (int title, string verifCode)
		{
			// Title and code go into Arguments so OnCreateDialog reads them back from the bundle,
			// which is kept when the fragment is recreated.
			Bundle arguments = new Bundle ();
			arguments.PutInt ("title", title);
			arguments.PutString ("verifCode", verifCode);
			Arguments = arguments;
		}

		public override Dialog OnCreateDialog (Bundle savedInstanceState)
		{
			int title = Arguments.GetInt ("title");
			string verifCode = Arguments.GetString ("verifCode");

			var builder = new AlertDialog.Builder (Activity)
				.SetMessage (Resources.GetString (Resource.String.com_alert_verify_credentials) + "\n\n" + verifCode)
				.SetNegativeButton (Resource.String.com_app_cancel, (sender, e) => {
					DoNegativeClick ();
				})
				.SetPositiveButton (Resource.String.com_alert_message_ok, (sender, args) => {
					DoPositiveClick ();
				})
				.SetTitle (title); 
			return builder.Create ();  
		}

		public void DoNegativeClick ()
		{
			Log.Info ("FragmentAlertDialog", "Negative click!");             
			Dismiss ();
		}

		public void DoPositiveClick ()
		{
			Log.Info ("FragmentAlertDialog", "Positive click!");    
			Dismiss ();
			// Dismiss runs before SecureUpdate, so the dialog is already closing when the parent
			// starts the update.
			parentRef.SecureUpdate (); 
		}

		public override void OnPause ()
		{
			base.OnPause ();
			DBKeyProtection.DBKeyProtection protectionObj = DBKeyProtection.DBKeyProtection.Instance ();
			// Whenever the app pauses at the app security level the dialog is closed, so it is
			// not showing again on return; at any lower level it stays up.
			if (protectionObj.GetCurrentSecurity () == SecurityLevel.SecLevelApp) {
				Dismiss ();          // (problem) Security Level changed when dialog still up
			}

		}
	}
}
