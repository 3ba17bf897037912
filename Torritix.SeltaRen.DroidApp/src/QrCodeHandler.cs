using Android.App;
using Android.OS;
using Android.Views;

using AndroidHUD;
using ZXing.Mobile;

namespace Torritix.SeltaRen.DroidApp
{
    /// <summary>
    /// A PauseHandler that turns QR-scan results into screens on the current activity. The
    /// message's What value selects the action. ShowVerificationPage opens
    /// EnrollManualEntryVerificationFragment with the computer name taken from Obj.
    /// ShowScanErrorDlg opens ScanErrorAlert with the error text taken from Obj. StoreMessage keeps
    /// every message, so results that arrive while paused wait for Resume. Any message processed
    /// while no activity is set is dropped.
    /// </summary>
    public class QrCodeHandler : PauseHandler
    {
        public enum Msg
        {
            ShowVerificationPage = 1,
            ShowScanErrorDlg = 2
        }

        /// <summary>
        /// Set from outside through SetActivity. While it is null, ProcessMessage drops messages
        /// instead of queueing them.
        /// </summary>
        Activity context = null;

        public void SetActivity(Activity activity)
        {
            context = activity;
        }

        protected override bool StoreMessage(Message message)
        {
            return true;
        }

        protected override void ProcessMessage(Message message)
        {
            if (context != null)
            {
                Android.App.FragmentManager fragManager = context.FragmentManager;

                // Values of What outside Msg fall through the switch and are ignored.
                switch ((Msg)message.What)
                {
                    case Msg.ShowVerificationPage:
                        EnrollManualEntryVerificationFragment verFrag = new EnrollManualEntryVerificationFragment();

                        Bundle bundle = new Bundle();
                        // For both message kinds, Obj must be a string; it is cast directly.
                        bundle.PutString("pcname", (string)message.Obj);
                        verFrag.Arguments = bundle;

                        FragmentTransaction ft = fragManager.BeginTransaction();
                        ft.Replace(Android.Resource.Id.Content, verFrag);
                        // The page is added to the back stack, so pressing back returns to the
                        // page it replaced.
                        ft.AddToBackStack(null);
                        ft.Commit();
                        break;
                    case Msg.ShowScanErrorDlg:
                        FragmentTransaction ft2 = fragManager.BeginTransaction();
                        ScanErrorAlert scanErrorAlert = new ScanErrorAlert((string)message.Obj);
                        scanErrorAlert.Show(ft2, "Remove Self Dialog");
                        break;
                }
            }
        }
    }
}
