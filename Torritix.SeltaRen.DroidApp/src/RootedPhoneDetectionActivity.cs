/*
 * Shows a single message screen in the bundled font; with the back key disabled, the user cannot
 * leave it by going back.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using Torritix.SeltaRen.PortableLib;
using Android.Content.PM;

namespace Torritix.SeltaRen.DroidApp
{
    [Activity(Theme = "@style/Theme.DDPNoTitleBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RootedPhoneDetectionActivity : Activity
    {

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.rooted_tablet_detection);

            TextView RootDevMsg = FindViewById<TextView>(Resource.Id.RootedDeviceMsg);
            // The font file must be present in Assets, because CreateFromAsset throws when it
            // cannot load it.
            Typeface font = Typeface.CreateFromAsset(this.Assets, "MuseoSansForTorritix-300.otf");
            RootDevMsg.Typeface = font;
        }

        // The back key does nothing on this screen.
        public override void OnBackPressed()
        {
        }
    }
}
