/*
 * Shows the terms of service as HTML built from the string resources TermsD0 to TermsD34, rendered
 * with the custom font in the shared InformationHolder layout. OnResume handles a session timeout
 * first: it logs out and opens PIN entry marked "Inactive". Otherwise it asks SecureKpAccess
 * whether the database key can be used, then sends the user to PIN entry on AUTH_REQUIRED or
 * records an error and shows DdpErrorHandler on SEC_ERROR_CASE. OnUserInteraction extends the
 * session on every interaction and repeats the timeout handling.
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
    [Activity(Label = "@string/TermsH", Theme = "@style/CustomActionBarTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TermsOfServiceActivity : Android.Support.V7.App.AppCompatActivity
    {
        DBKeyProtection.DBKeyProtection dbKeyProt = Torritix.SeltaRen.DBKeyProtection.DBKeyProtection.Instance();
        /// <summary>
        /// Used only to record the global error code before the error dialog appears.
        /// </summary>
        SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;
        DroidActiveSession DroidSession = DroidActiveSession.Instance;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.InformationHolder);

            Android.Widget.TextView myTerms = this.FindViewById<Android.Widget.TextView>(Resource.Id.informationHolder);
            // The font is loaded from the assets folder by file name, the same file the legal
            // notice and no-enrollments page use.
            Android.Graphics.Typeface custom_font = Android.Graphics.Typeface.CreateFromAsset(Assets, "MuseoSansForTorritix-300.otf");
            myTerms.Typeface = custom_font;
            
            // Thirty-five resources are joined in order. TermsD0 is followed by one break and
            // TermsD1 by three, setting the heading apart. TermsD2 to TermsD32 each end a
            // paragraph with two breaks. TermsD33 takes one break and TermsD34 two. The strings
            // are not escaped, so markup inside a resource is rendered.
            string termsHtml = GetString(Resource.String.TermsD0) + "<br>" +
                             GetString(Resource.String.TermsD1) + "<br><br><br>" +
                             GetString(Resource.String.TermsD2) + "<br><br>" +
                             GetString(Resource.String.TermsD3) + "<br><br>" +
                             GetString(Resource.String.TermsD4) + "<br><br>" +
                             GetString(Resource.String.TermsD5) + "<br><br>" +
                             GetString(Resource.String.TermsD6) + "<br><br>" +
                             GetString(Resource.String.TermsD7) + "<br><br>" +
                             GetString(Resource.String.TermsD8) + "<br><br>" +
                             GetString(Resource.String.TermsD9) + "<br><br>" +
                             GetString(Resource.String.TermsD10) + "<br><br>" +
                             GetString(Resource.String.TermsD11) + "<br><br>" +
                             GetString(Resource.String.TermsD12) + "<br><br>" +
                             GetString(Resource.String.TermsD13) + "<br><br>" +
                             GetString(Resource.String.TermsD14) + "<br><br>" +
                             GetString(Resource.String.TermsD15) + "<br><br>" +
                             GetString(Resource.String.TermsD16) + "<br><br>" +
                             GetString(Resource.String.TermsD17) + "<br><br>" +
                             GetString(Resource.String.TermsD18) + "<br><br>" +
                             GetString(Resource.String.TermsD19) + "<br><br>" +
                             GetString(Resource.String.TermsD20) + "<br><br>" +
                             GetString(Resource.String.TermsD21) + "<br><br>" +
                             GetString(Resource.String.TermsD22) + "<br><br>" +
                             GetString(Resource.String.TermsD23) + "<br><br>" +
                             GetString(Resource.String.TermsD24) + "<br><br>" +
                             GetString(Resource.String.TermsD25) + "<br><br>" +
                             GetString(Resource.String.TermsD26) + "<br><br>" +
                             GetString(Resource.String.TermsD27) + "<br><br>" +
                             GetString(Resource.String.TermsD28) + "<br><br>" +
                             GetString(Resource.String.TermsD29) + "<br><br>" +
                             GetString(Resource.String.TermsD30) + "<br><br>" +
                             GetString(Resource.String.TermsD31) + "<br><br>" +
                             GetString(Resource.String.TermsD32) + "<br><br>" +
                             GetString(Resource.String.TermsD33) + "<br>" +
                             GetString(Resource.String.TermsD34) + "<br><br>";
            // Html.FromHtml parses the tags into a styled Spanned. Assigning TextFormatted shows
            // the styling, while Text would display the tags literally.
            myTerms.TextFormatted = Html.FromHtml(termsHtml);
          }

        protected override void OnResume()
        {
            base.OnResume();

            // This will check if we have timed out and logged ourselves off...
            if (!DroidSession.ExtendSession())
            {
                // After a timeout, the key protection is logged out first, and PIN entry then
                // opens marked as an inactivity return.
                dbKeyProt.Logout();
                Android.Content.Intent newview = new Android.Content.Intent(this, typeof(PINEntryActivity));
                // "fromref" HomeScreenActivityRef marks the information screens as the caller of PIN entry.
                newview.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                newview.PutExtra("Inactive", true);
                StartActivityForResult(newview, 0);
                // The return skips the database check, which cannot succeed right after logout.
                return;
            }

            SecureKpAccess.SecResultCode err;
            // On a false result, err tells the cases apart. Only AUTH_REQUIRED leads to PIN
            // entry without the "Inactive" extra.
            bool ret = SecureKpAccess.IsDBAccessPossibleNormalOp(out err);
            // AUTH_REQUIRED means the key must be unlocked again, so PIN entry opens with this
            // screen's calling reference.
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
                // The error code goes into the app-wide singleton, then the error dialog is shown
                // through a fragment transaction under a fixed tag. Other result codes leave the
                // terms on screen unchanged.
                FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                DdpErrorHandler dlg = new DdpErrorHandler(Resource.String.ApplicationName, AppErrorState.Generic, this, DdpErrorType.ErrorWarning);
                dlg.Show(ft, "IsDBAccessPossibleNormalOp Error");
                return;
            }
        }

        /// <summary>
        /// Each touch or key press extends the session. On expiry it logs out and opens PIN entry
        /// as OnResume does, and only a live session reaches the base call.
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
