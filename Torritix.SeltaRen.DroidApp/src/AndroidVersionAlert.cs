using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Util;
using Torritix.SeltaRen.DBKeyProtection;

namespace Torritix.SeltaRen.DroidApp
{
	/// <summary>
	/// This dialog fragment is being created to explain android version incompatibility
	/// </summary>
	public class AndroidVersionAlert : DialogFragment
	{
		EnrollManualEntryVerificationFragment parentRef;

		public AndroidVersionAlert (int title, EnrollManualEntryVerificationFragment refobj)
		{
			// Only the title is bundled; the message comes from a fixed resource, so no code is
			// needed here.
			Bundle arguments = new Bundle ();
			arguments.PutInt ("title", title);
			Arguments = arguments;
			parentRef = refobj;
		}

		public override Dialog OnCreateDialog (Bundle savedInstanceState)
		{
			int title = Arguments.GetInt ("title");
			var builder = new AlertDialog.Builder (Activity)
				.SetIcon (Resource.Drawable.ic_alert)
				.SetMessage (Resource.String.com_alert_android_version)
				.SetPositiveButton (Resource.String.com_alert_message_ok, (sender, args) => {
					DoPositiveClick ();
				})
				.SetTitle (title); 
			return builder.Create ();  
		}

		public void DoPositiveClick ()
		{
			Log.Info ("FragmentAlertDialog", "Positive click!");    
			Dismiss ();
			// On OK the dialog closes and the parent moves on to its next fragment; there is no
			// cancel button, so this is the only way forward from the dialog.
			parentRef.ShowNextFragment (); 
		}


		public override void OnPause ()
		{
			base.OnPause ();
			DBKeyProtection.DBKeyProtection protectionObj = DBKeyProtection.DBKeyProtection.Instance ();
			// As in MyAlertDialogFragment, the alert is closed on pause only at the app
			// security level.
			if (protectionObj.GetCurrentSecurity () == SecurityLevel.SecLevelApp) {
				Dismiss ();          // (problem) Security Level changed when dialog still up
			}

		}
	}
}
