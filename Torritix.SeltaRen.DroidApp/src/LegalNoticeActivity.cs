/*
 * Shows the legal notice as one HTML string assembled from string resources, rendered with a
 * custom font in the shared InformationHolder layout. OnResume first checks the session timeout:
 * on expiry it logs out and opens PIN entry with "Inactive". Otherwise it asks
 * SecureKpAccess.IsDBAccessPossibleNormalOp whether the database key can be used. An AUTH_REQUIRED
 * result sends the user to PIN entry, and SEC_ERROR_CASE records a global error and shows an error
 * dialog. OnUserInteraction repeats the timeout handling on every interaction. Apart from its
 * content, the class has the same structure as TermsOfServiceActivity.
 */
using Android.App;
using Android.Content;
using Android.Text;
using Android.Content.PM;

using Torritix.SeltaRen.Core.MMMLib;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.PortableLib;


namespace Torritix.SeltaRen.DroidApp
{
    [Activity(Label = "@string/LegalH", Theme = "@style/CustomActionBarTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LegalNoticeActivity : Android.Support.V7.App.AppCompatActivity
    {
        DBKeyProtection.DBKeyProtection dbKeyProt = Torritix.SeltaRen.DBKeyProtection.DBKeyProtection.Instance();
        /// <summary>
        /// Used only to record the global error code before the database-access error dialog is
        /// shown.
        /// </summary>
        SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;
        DroidActiveSession DroidSession = DroidActiveSession.Instance;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            string legalHtml;
            // Read once because the same policy text is inserted twice, once in each section of
            // the notice.
            string mygpol = GetString(Resource.String.gpol);

            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.InformationHolder);

            Android.Widget.TextView myLegalNotice = this.FindViewById<Android.Widget.TextView>(Resource.Id.informationHolder);
            // The font is loaded by file name from the app's assets folder, and the same file is
            // used by the other information screens.
            Android.Graphics.Typeface custom_font = Android.Graphics.Typeface.CreateFromAsset(Assets, "MuseoSansForTorritix-300.otf");
            myLegalNotice.Typeface = custom_font;

            // The resource strings are joined with HTML markup: <b> around section headings,
            // <br><br> between paragraphs and a single <br> between listed lines. The gpol,
            // gpolL2, gpolL3 and legal13–legal15 blocks appear in both sections. Strings are
            // inserted as they are, so any markup inside a resource is interpreted as well, and a
            // literal '<' or '&' in the text would be read as HTML.
            legalHtml = "<b>"+ GetString(Resource.String.legalbold1) + "</b><br><br>" +
                             GetString(Resource.String.legal1) + "<br><br>" +
                             GetString(Resource.String.AppName) + " " + GetString(Resource.String.Version) + "<br><br>" +
                             mygpol + "<br><br>" +
                             GetString(Resource.String.gpolL2) + "<br><br>" +
                             GetString(Resource.String.gpolL3) + "<br><br>" +
                             GetString(Resource.String.legalbold2) + " " + GetString(Resource.String.SeltaRen) + " " +  GetString(Resource.String.legal2) + "<br><br>" +
                             GetString(Resource.String.AppName) + " " + GetString(Resource.String.legal3) + "<br><br>" +
                             GetString(Resource.String.legal13) + "<br><br>" +
                             GetString(Resource.String.legal14) + "<br><br>" +
                             GetString(Resource.String.legal15) + "<br><br><br><b>" +
                             GetString(Resource.String.legalbold3) + "</b><br><br>" +
                             GetString(Resource.String.AppName) + " " + GetString(Resource.String.legal5) + "<br>" +
                             GetString(Resource.String.AppName) + " " + GetString(Resource.String.legal6) + "<br>" +
                             GetString(Resource.String.AppName) + " " + GetString(Resource.String.legal7) + "<br>" +
                             GetString(Resource.String.AppName) + " " + GetString(Resource.String.legal8) + "<br><br>" +
                             mygpol + "<br><br>" +
                             GetString(Resource.String.gpolL2) + "<br><br>" +
                             GetString(Resource.String.gpolL3) + "<br><br>" +
                             GetString(Resource.String.AppName) + " " + GetString(Resource.String.legal4) + " " + GetString(Resource.String.legal9) + "<br>" +
                             GetString(Resource.String.AppName) + " " + GetString(Resource.String.legal12) + " " + GetString(Resource.String.legal10) + "<br>" +
                             GetString(Resource.String.AppName) + " " + GetString(Resource.String.gpolLegal1) + "<br>" +
                             GetString(Resource.String.AppName) + " " + GetString(Resource.String.gpolLegal5) + " " + GetString(Resource.String.legal11) + "<br><br>" +
                              GetString(Resource.String.legal13) + "<br><br>" +
                              GetString(Resource.String.legal14) + "<br><br>" +
                              GetString(Resource.String.legal15) + "<br><br>" +
                             GetString(Resource.String.gpolLegal2) + "<br>" +
                             GetString(Resource.String.gpolLegal3) + "<br><br>";

            // Html.FromHtml turns the markup into a styled Spanned. TextFormatted is needed
            // because assigning Text would show the raw tags.
            myLegalNotice.TextFormatted = Html.FromHtml(legalHtml);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // This will check if we have timed out and logged ourselves off...
            if (!DroidSession.ExtendSession())
            {
                // On timeout, the key protection is logged out before PIN entry is opened with
                // "Inactive" set.
                dbKeyProt.Logout();
                Android.Content.Intent newview = new Android.Content.Intent(this, typeof(PINEntryActivity));
                // "fromref" HomeScreenActivityRef marks the information screens as the caller of
                // PIN entry, the same value used in TermsOfServiceActivity.
                newview.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                newview.PutExtra("Inactive", true);
                StartActivityForResult(newview, 0);
                // The return skips the database access check below, because the key has just been
                // logged out.
                return;
            }

            SecureKpAccess.SecResultCode err;
            // Only the AUTH_REQUIRED failure leads to PIN entry, and without the "Inactive"
            // extra.
            bool ret = SecureKpAccess.IsDBAccessPossibleNormalOp(out err);
            // A false result with AUTH_REQUIRED means the session is alive but the key must be
            // unlocked again, so PIN entry is started without the inactivity flag.
            if ((ret == false) && (err == SecureKpAccess.SecResultCode.AUTH_REQUIRED))
            {
                Android.Content.Intent newview = new Android.Content.Intent(this, typeof(PINEntryActivity));
                newview.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                StartActivityForResult(newview, 0);
            }
            else if (err == SecureKpAccess.SecResultCode.SEC_ERROR_CASE)
            {
                //Check if we have a bad access code error
                ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbKeyNormalOperror;
                // The error code is stored in the app-wide singleton first, then DdpErrorHandler
                // is shown as a dialog through a fragment transaction with a fixed tag. Result
                // codes other than the two handled here leave the screen as it is.
                FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                DdpErrorHandler dlg = new DdpErrorHandler(Resource.String.ApplicationName, AppErrorState.Generic, this, DdpErrorType.ErrorWarning);
                dlg.Show(ft, "IsDBAccessPossibleNormalOp Error");
                return;
            }
        }

        /// <summary>
        /// The timeout handling is the same as in OnResume, using HomeScreenActivityRef as the
        /// calling reference. The base call happens only while the session is valid.
        /// </summary>
        public override void OnUserInteraction()
        {
            //This method will be called any time the user interacts with the device in any way
            
            if (!DroidSession.ExtendSession())
            {
                dbKeyProt.Logout();
                Android.Content.Intent newview = new Android.Content.Intent(this, typeof(PINEntryActivity));
                newview.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                newview.PutExtra("Inactive", true);
                StartActivityForResult(newview, 0);
            }
            else
            {
                base.OnUserInteraction();
            }
        }
    }
}
