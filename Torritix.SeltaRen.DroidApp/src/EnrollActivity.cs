/*
 * Hosts the enrollment flow. OnCreate stores the optional "reenrollpc" extra in the static
 * ReEnrollPc and adds EnrollPg1Fragment as the first page in the activity's content area. OnResume
 * and OnUserInteraction both try to extend the shared DroidActiveSession. When that fails, they
 * log out the DB key protection and start PINEntryActivity, marked with the enrollment calling
 * reference and the "Inactive" flag. Pages can call SetBlockingBackButton, after which
 * OnBackPressed ignores the back key for this instance.
 */
using Java.Interop;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Content.PM;

using Torritix.SeltaRen.SecureDatabase;
using Torritix.SeltaRen.Core.MMMLib;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.PortableLib;

namespace Torritix.SeltaRen.DroidApp
{
    [Activity(Label = "@string/SeltaRen", Theme = "@style/CustomActionBarTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class EnrollActivity : Android.Support.V7.App.AppCompatActivity
    {
        /// <summary>
        /// Static, so the value outlives this instance and is overwritten on each OnCreate. It is
        /// null when the starting intent carries no "reenrollpc" extra, as with the plain start
        /// from NoEnrollmentsFragment.
        /// </summary>
        public static string ReEnrollPc = null;
        public bool WaitQrState;
        public static PcRecord NewEnrollPc = null;
        PersistentDataInitializations InitData = PersistentDataInitializations.Instance;
        DBKeyProtection.DBKeyProtection dbKeyProt = Torritix.SeltaRen.DBKeyProtection.DBKeyProtection.Instance();
        /// <summary>
        /// While true, OnBackPressed skips the base call, so back presses are swallowed.
        /// SetBlockingBackButton only ever sets it to true.
        /// </summary>
        public bool BlockBack = false;

        // Reference to the DroidActiveSession object
        DroidActiveSession DroidSession = DroidActiveSession.Instance;

        public Android.App.FragmentManager GetFragmentManager()
        {
            return FragmentManager;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Create the first page in the form
            ReEnrollPc = Intent.GetStringExtra("reenrollpc");

            EnrollPg1Fragment fragment = new EnrollPg1Fragment();
            FragmentTransaction ft = this.FragmentManager.BeginTransaction();
            // Android.Resource.Id.Content is the activity's root content view, so the first page
            // fills the screen without SetContentView being called.
            ft.Add(Android.Resource.Id.Content, fragment);
            ft.Commit();
        }

        protected override void OnResume()
        {
            base.OnResume();
            SupportActionBar.SetIcon(Resource.Drawable.icon_40);

            // This will check if we have timed out and logged ourselves off...
            if (!DroidSession.ExtendSession())
            {
                // The session has expired, so the key protection is logged out before PIN entry is
                // shown. The return keeps anything added after this check from running on a
                // logged-out session.
                dbKeyProt.Logout();
                Intent newview = new Intent(this, typeof(PINEntryActivity));
                // "fromref" EnrollActivityRef tells PINEntryActivity that the request came from enrollment.
                newview.PutExtra("fromref", (int)PinEntryCallingRef.EnrollActivityRef);
                newview.PutExtra("Inactive", true);
                StartActivityForResult(newview, 0);
                return;
            }
        }

        /// <summary>
        /// Runs on every touch or key event, so activity keeps the session alive. The base call is
        /// made only while the session is still valid.
        /// </summary>
        public override void OnUserInteraction()
        {
            //This method will be called any time the user interacts with the device in any way
            if (!DroidSession.ExtendSession())
            {
                dbKeyProt.Logout();
                Intent newview = new Intent(this, typeof(PINEntryActivity));
                newview.PutExtra("fromref", (int)PinEntryCallingRef.EnrollActivityRef);
                newview.PutExtra("Inactive", true);
                StartActivityForResult(newview, 0);
            }
            else
            {
                base.OnUserInteraction();
            }
        }

        /// <summary>
        /// One-way switch. Once set, back presses stay blocked until this activity instance is
        /// gone.
        /// </summary>
        public void SetBlockingBackButton()
        {
            BlockBack = true;
        }

        public override void OnBackPressed()
        {
            if (BlockBack == false)
            {
                base.OnBackPressed();
            }
        }
    }
}
