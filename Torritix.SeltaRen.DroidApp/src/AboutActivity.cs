using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Torritix.SeltaRen.PortableLib;
using Torritix.SeltaRen.Core;
using Android.Support.V7.App;
using Android.Content.PM;
using Torritix.SeltaRen.Core.MMMLib;

namespace Torritix.SeltaRen.DroidApp
{
    [Activity(Label = "@string/About", Theme = "@style/CustomActionBarTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AboutActivity : AppCompatActivity
   {
        TextView TermsTV; 

        TextView LegalTV;

        /// <summary>
        /// Shared key protection object; Logout is called on it whenever the session has expired.
        /// </summary>
        DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();

        /// <summary>
        /// App-wide singleton; AppGlobalError set on it is the value the error dialog reads for its
        /// number.
        /// </summary>
        private SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;

        private DroidActiveSession DroidSession = DroidActiveSession.Instance;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_about_phone);

            // The static flag is set first, then InvalidateOptionsMenu asks Android to rebuild the
            // options menu.
            HomeScreenWithMenuActivity.NeedShortOptionMenu = true;
            InvalidateOptionsMenu();

            TermsTV = FindViewById<TextView>(Resource.Id.TermsTV);
            LegalTV = FindViewById<TextView>(Resource.Id.LegalTV);

            // Flags 0 return the basic package info, which is enough to read VersionName.
            var pkgInfo = PackageManager.GetPackageInfo(PackageName, 0);
            TextView BldRevName = FindViewById<TextView>(Resource.Id.BldRevName);
            TextView AppVerBD = FindViewById<TextView>(Resource.Id.VersionString);

            BldRevName.Text = Resources.GetString(Resource.String.ScreenAboutTitle) + " | "
                + Resources.GetString(Resource.String.DDetailsBldRevname);

            Typeface font = Typeface.CreateFromAsset(Assets, "MuseoSansForTorritix-300.otf");
            BldRevName.Typeface = font;
            AppVerBD.Typeface = font;
            TermsTV.Typeface = font;
            LegalTV.Typeface = font;

            string AppVerCode = Resources.GetString(Resource.String.VersionCode);
            string CopyrightMsg = Resources.GetString(Resource.String.AboutDDPCopyrightMessage);
            string[] VerParts = pkgInfo.VersionName.Split(new char[] { '.' });
            string AppVerName = VerParts[0]+"."+VerParts[1]+"."+VerParts[2];
            AppVerBD.Text = AppVerCode + " " + AppVerName;
            AppVerBD.Text = AppVerBD.Text + "\n" + CopyrightMsg;

            TermsTV.Click += (sender, e) =>
            {
                ShowTerms();
            };

            LegalTV.Click += (sender, e) =>
            {
                ShowLegalNotice();
            };

        }

        void ShowTerms()
        {
            Intent next = new Intent(this, typeof(TermsOfServiceActivity));
            StartActivity(next);
        }

        void ShowLegalNotice()
        {
            Intent next = new Intent(this, typeof(LegalNoticeActivity));
            StartActivity(next);
        }

        /// <summary>
        /// Called after onCreate , onRestart, or when popped out from a pended activity.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // ExtendSession also stamps the current time, so a passing check restarts the
            // inactivity timer.
            if (!DroidSession.ExtendSession())
            {
                dbKeyProt.Logout();
                Intent next = new Intent(this, typeof(PINEntryActivity));
                next.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                next.PutExtra("Inactive", true);
                // Request code 0; whatever PIN entry returns, OnActivityResult sends the user
                // home.
                StartActivityForResult(next, 0);
            }
            else
            {
                SecureKpAccess.SecResultCode ErrCode;
                bool dbResult = SecureKpAccess.IsDBAccessPossibleNormalOp(out ErrCode);
                // An AUTH_REQUIRED result asks for the PIN again without the Inactive flag.
                if (!dbResult && ErrCode == SecureKpAccess.SecResultCode.AUTH_REQUIRED)
                {
                    var next = new Intent(this, typeof(PINEntryActivity));
                    next.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                    StartActivityForResult(next, 0);
                }
                else if (ErrCode == SecureKpAccess.SecResultCode.SEC_ERROR_CASE)
                {
            
                    // This must be set before the dialog is built, because that constructor copies
                    // AppGlobalError into the number it shows.
                    ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbKeyNormalOperror;
                    FragmentTransaction ft = FragmentManager.BeginTransaction();
                    // ErrorFatal gives a dialog with no buttons and the critical-error message.
                    DdpErrorHandler CPErrBox = new DdpErrorHandler(Resource.String.message, AppErrorState.Generic, this, DdpErrorType.ErrorFatal);
                    CPErrBox.Show(ft, "IsDBAccessPossibleNormalOp Error");
                    
                }
            }
        }

        public override void OnUserInteraction()
        {
            // Runs on every touch or key event, so each interaction either extends the session or,
            // once it has lapsed, forces the PIN screen; the base call is skipped in that case.
            if (!DroidSession.ExtendSession())
            {
                dbKeyProt.Logout();
                Intent next = new Intent(this, typeof(PINEntryActivity));
                next.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                next.PutExtra("Inactive", true);
                StartActivityForResult(next, 0);
            }
            else
            {
                base.OnUserInteraction();
            }
        }

        /// <summary>
        /// Any result, including a cancelled PIN entry, goes back to the home screen in the home
        /// state.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            Intent next = new Intent();
            next.SetClass(this, typeof(HomeScreenWithMenuActivity));
            next.PutExtra("nextstate", (int)AppState.HomeScreenState);
            StartActivity(next);
        }
   }


}
