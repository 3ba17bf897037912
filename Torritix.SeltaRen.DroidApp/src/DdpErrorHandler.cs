/*
 * Shows an error dialog with a title string resource and a message that starts with the numeric
 * error code. Its wording, icon and buttons depend on the error type and the app state. The number
 * comes from AppGlobalError on the shared singleton unless the caller passes it, and the type
 * comes from ErrorCodeTable when the caller gives none. The Retry button runs a factory reset of
 * key protection, the secure database and init data, then goes to the home screen. The OK button
 * either only closes the dialog or also goes home, depending on the branch.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Torritix.SeltaRen.PortableLib;
using Torritix.SeltaRen.SecureDatabase;

namespace Torritix.SeltaRen.DroidApp
{
	public class DdpErrorHandler :DialogFragment
	{

        /// <summary>
        /// Activity used as the dialog builder's context; when it is null the buttons only dismiss
        /// and start nothing.
        /// </summary>
        private Activity ParentRef;

        private DdpErrorType ErrorType;

        private ErrorCodes ErrorNum;

        private AppErrorState ErrorState;

        private SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;

        private DBKeyProtection.DBKeyProtection dbKeyProt =DBKeyProtection.DBKeyProtection.Instance();

        /// <summary>
        /// The error type is looked up from the global error number; only the title goes into
        /// Arguments, and the rest stays in fields.
        /// </summary>
        public DdpErrorHandler(int title, AppErrorState appstate, Activity refobj)
		{
            ErrorNum = ddpmsInstance.AppGlobalError;
            ErrorType = Core.MMMLib.ErrorCodeTable.GatherErrorTypesFn(ErrorNum);

            Bundle args = new Bundle();
			args.PutInt ("title", title);
            this.ErrorState = appstate;
            ParentRef = refobj;
			this.Arguments = args;
		}

        /// <summary>
        /// The caller chooses the type; the number still comes from AppGlobalError.
        /// </summary>
        public DdpErrorHandler(int title, AppErrorState appstate, Activity refobj,DdpErrorType errtype)
        {
            ErrorNum = ddpmsInstance.AppGlobalError;
            this.ErrorType = errtype;
            Bundle args = new Bundle();
            args.PutInt("title", title);
            this.ErrorState = appstate;
            ParentRef = refobj;
            this.Arguments = args;
        }

        /// <summary>
        /// Takes both type and number from the caller, so AppGlobalError is not read.
        /// </summary>
        public DdpErrorHandler(int title, AppErrorState appstate, Activity refobj, DdpErrorType errtype, ErrorCodes errnum)
        {
            ErrorNum = errnum;
            this.ErrorType = errtype;
            Bundle args = new Bundle();
            args.PutInt("title", title);
            this.ErrorState = appstate;
            ParentRef = refobj;
            this.Arguments = args;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			// The title is a string resource id and is passed to SetTitle as such.
			int title = Arguments.GetInt ("title");
            AlertDialog.Builder builder;
            Dialog adialog;
            // The message starts as Error: followed by the enum's integer value, e.g. Error: 42,
            // and each branch appends its advice after a blank line.
            String errmsg = "Error: " + (int)ErrorNum;
            if (ErrorType == DdpErrorType.ErrorFatalRestoreOnly)
            {
                errmsg = errmsg + "\n\n" + Resources.GetString(Resource.String.ErrorTryAgain) + " " + Resources.GetString(Resource.String.CancelMsg);
                builder = new AlertDialog.Builder(ParentRef)
                    .SetIcon(Resource.Drawable.ExclamationMarkIcon)
                    .SetMessage(errmsg)
                    .SetPositiveButton(Resource.String.RetryMsg, (sender, args) => { DoPositiveClick(); })
                    .SetTitle(title);
                // The dialog is shown here before GetButton, because AlertDialog buttons are null
                // until the dialog has been shown; the blue color is then applied to Retry.
                adialog = builder.Create();
                adialog.Show();
                ((AlertDialog)adialog).GetButton((int)DialogButtonType.Positive).SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.button_text_blue1));
            }
            else if (ErrorType == DdpErrorType.ErrorFatal)
            {
                // No buttons are added in this branch, so the dialog only carries the message.
                errmsg = errmsg + "\n\n" + Resources.GetString(Resource.String.CriticalErrAppTerm);
                builder = new AlertDialog.Builder(ParentRef)
                    .SetIcon(Resource.Drawable.ExclamationMarkIcon)
                    .SetMessage(errmsg)
                    .SetTitle(title);
                adialog = builder.Create();
            }
            else if (ErrorType == DdpErrorType.ErrorAndroidFatal)
            {
                // The advice text depends on the app state; any state other than OOBE, Upgrading
                // or Generic gets the restore-defaults hint.
                if (ErrorState == AppErrorState.OOBE)
                {
                    errmsg = errmsg + "\n\n" + Resources.GetString(Resource.String.ErrorTryAgain) + " " + Resources.GetString(Resource.String.RebootRetry) + " " + Resources.GetString(Resource.String.RebootSuggestion);
                }
                else if (ErrorState == AppErrorState.Upgrading)
                {
                    errmsg = errmsg + "\n\n" + Resources.GetString(Resource.String.InvalidUpgrade);
                }
                else if (ErrorState == AppErrorState.Generic)
                {
                    errmsg = errmsg + "\n\n" + Resources.GetString(Resource.String.UnexpectedError) + " " + Resources.GetString(Resource.String.RebootSuggestion);
                }
                else
                {
                    errmsg = errmsg + "\n\n" + Resources.GetString(Resource.String.ErrorTryAgain) + " " + Resources.GetString(Resource.String.Restore_Defaults) + " " + Resources.GetString(Resource.String.RebootSuggestion);
                }

                // Uses the alternate icon and a single OK button that only dismisses.
                builder = new AlertDialog.Builder(ParentRef)
                    .SetIcon(Resource.Drawable.ExclamationMarkIcon1)
                    .SetMessage(errmsg)
                    .SetPositiveButton(Resource.String.OKMsg, (sender, args) => { DoNothingClick(); })
                    .SetTitle(title);
                adialog = builder.Create();
            }
            else
            {
                // Every other error type lands here, with OK going home and Retry resetting data.
                if (ErrorState == AppErrorState.OOBE)
                {
                    errmsg = errmsg + "\n\n" + Resources.GetString(Resource.String.ErrorTryAgain) + " " + Resources.GetString(Resource.String.RebootRetry) + " " + Resources.GetString(Resource.String.ContactAdminMsg);
                }
                else
                {
                    errmsg = errmsg + "\n\n" + Resources.GetString(Resource.String.ErrorTryAgain) + " " + Resources.GetString(Resource.String.ContactAdminMsg);
                }
                builder = new AlertDialog.Builder(ParentRef)
                    .SetIcon(Resource.Drawable.ExclamationMarkIcon)
                    .SetMessage(errmsg)
                    .SetNegativeButton(Resource.String.OKMsg, (sender, e) => { DoNegativeClick(); })
                    .SetPositiveButton(Resource.String.RetryMsg, (sender, args) => { DoPositiveClick(); })
                    .SetTitle(title);
                adialog = builder.Create();
                adialog.Show();
                ((AlertDialog)adialog).GetButton((int)DialogButtonType.Positive).SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.button_text_blue1));
            }
            return adialog;
        }

        public void DoNothingClick()
        {
            Dismiss();
        }

        public void DoNegativeClick()
        {
            // Dismiss comes first; navigation uses the fragment's own StartActivity with ParentRef
            // as the package context.
            Dismiss();
            if (ParentRef != null)
            {
                Intent next = new Intent();
                next.SetClass(ParentRef, typeof(HomeScreenWithMenuActivity));
                StartActivity(next);
            }
        }

        public void DoPositiveClick()
        {
            Dismiss();
            if (ParentRef != null)
            {
                // The Retry button leads here, to the full data reset in RestoreDefaultsFn.
                RestoreDefaultsFn();        
            }
        }

        /// <summary>
        /// Resets key protection first; unless that reset reports a crypto error, the secure database
        /// and init data are deleted and the walkthrough marked as not done.
        /// </summary>
        public void RestoreDefaultsFn()
        {
            Core.MMMLib.PersistentDataInitializations PrsistInitData = Core.MMMLib.PersistentDataInitializations.Instance;

            dbKeyProt.FactoryReset();

            if (dbKeyProt.GetLastErrorCode() != DBKeyProtection.ErrorCode.ErrCryptoError)
            {
                SecureDatabaseAccess.DeleteSecureDb();
                PrsistInitData.RemoveInitData();
                ddpmsInstance.WalkthruComplete = false;
            }

            // The home screen is started whatever the reset outcome, using the attached Activity
            // rather than ParentRef.
            Intent next = new Intent();
            next.SetClass(Activity, typeof(HomeScreenWithMenuActivity));
            StartActivity(next);
        }

        /// <summary>
        /// The dialog is closed on pause only when the security level is SecLevelApp; at other levels it
        /// stays up.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (dbKeyProt.GetCurrentSecurity() == DBKeyProtection.SecurityLevel.SecLevelApp)
            {
                Dismiss();//Close the dialog in this case
            }
        }

 
    }
}
