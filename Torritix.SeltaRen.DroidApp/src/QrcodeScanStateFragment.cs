/*
 * Retained, view-less fragment that keeps one QrCodeHandler alive across activity recreation. It
 * pauses the handler in OnPause, hands it the new activity and replays held messages in OnResume,
 * and clears the activity in OnDestroy.
 */
using Android.App;
using Android.OS;

namespace Torritix.SeltaRen.DroidApp
{
    public class QrcodeScanStateFragment : Fragment
    {
        public static readonly string TagConstant = "State";
        public QrCodeHandler Handler = new QrCodeHandler();

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // RetainInstance keeps this object and its Handler across configuration changes, so
            // queued scan results are not lost when the activity is rebuilt.
            RetainInstance = true;
        }

        public override void OnResume()
        {
            base.OnResume();
            Handler.SetActivity(Activity);
            Handler.Resume();
        }

        public override void OnPause()
        {
            base.OnPause();
            Handler.Pause();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Handler.SetActivity(null);
        }
    }
}
