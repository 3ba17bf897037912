/*
 * Shows the last enrollment screen, where the user names the PC just enrolled. OnCreateView fills
 * in a suggested name, loads the stored record at index PcIndex - 1 into PcInfo, and wires both
 * the Done button and the keyboard's Done action to Nav2HomePage. Nav2HomePage reads the edited
 * name into pcName. It then either asks for the PIN first, resuming in OnActivityResult, or goes
 * straight on to UpdateNShowNext. UpdateNShowNext rejects a name already in use, saves it into
 * PcInfo, and opens the home screen. PcInfo and pcName carry the state between these steps.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Torritix.SeltaRen.PortableLib;
using Torritix.SeltaRen.SecureDatabase;

namespace Torritix.SeltaRen.DroidApp
{
    public class EnrollManualEntryDoneFragment : Fragment
    {
        private EditText pcNameET;
        private TextView pcNameTitle;
        private TextView ModelText;
        private TextView pcEnrollInfo;
        private Button enrollDoneButton;
        /// <summary>
        /// Shared app state; this screen reads PcIndex from it and takes PcIndex - 1 as the record
        /// index of the PC being named.
        /// </summary>
        private SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;
        /// <summary>
        /// Set by Nav2HomePage before UpdateNShowNext runs, including when the save resumes through
        /// OnActivityResult after PIN entry.
        /// </summary>
        private String pcName = string.Empty;
        private String sPcName = string.Empty;
        /// <summary>
        /// Replaced by RetrievePCdata's out value in OnCreateView; its PCfriendlyName is the name
        /// the user may keep without a conflict check.
        /// </summary>
        private UserPcInfo PcInfo = new UserPcInfo();

        public EnrollManualEntryDoneFragment()
        {
        }

        /// <summary>
        /// Reads "pcname" from the fragment arguments and gives an empty string when that key is
        /// absent.
        /// </summary>
        public String PcNameEntry
        {
            get
            {
                return Arguments.GetString("pcname", string.Empty);
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Without a container there is nowhere to show the UI, so no view is built and none of
            // the view fields are set.
            if (container == null)
            {
                return null;
            }

            Typeface tf = Typeface.CreateFromAsset(Activity.Assets, "MuseoSansForTorritix-300.otf");

            View result = inflater.Inflate(Resource.Layout.enrolled_done_layout, container, false);

            pcNameTitle = result.FindViewById<TextView>(Resource.Id.pc_name_title);
            ModelText = result.FindViewById<TextView>(Resource.Id.ModelName);
            pcNameET = result.FindViewById<EditText>(Resource.Id.pc_name_edittext);
            pcEnrollInfo = result.FindViewById<TextView>(Resource.Id.pc_enroll_info);
            enrollDoneButton = result.FindViewById<Button>(Resource.Id.enroll_done_button);

            pcNameTitle.Typeface = tf;
            ModelText.Typeface = tf;
            pcNameET.Typeface = tf;
            pcEnrollInfo.Typeface = tf;
            enrollDoneButton.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);

            // A re-enrolled PC keeps its name. Otherwise the default title is followed by PcIndex
            // - 1; for example, PcIndex 3 gives the title followed by "2".
            if (EnrollActivity.ReEnrollPc != null)
            {
                sPcName = EnrollActivity.ReEnrollPc;
            }
            else
            {
                sPcName = GetString(Resource.String.enroll_buffer_pcName_title)
                        + (ddpmsInstance.PcIndex - 1).ToString();
            }

            pcNameET.SetText(sPcName, TextView.BufferType.Normal);
            // Puts the cursor after the suggested name so typing appends to it.
            pcNameET.SetSelection(pcNameET.Text.Length);
            pcNameET.Touch += delegate(object sender, View.TouchEventArgs e)
            {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    ShowKeyboard();
                }
                // Leaving the touch unhandled lets the EditText still take focus and place its
                // cursor.
                e.Handled = false;
            };

            pcNameET.EditorAction += pcName_HandleEditorAction;

            // The same index as the suggested name is used, so the save in UpdateNShowNext writes
            // back to this record.
            bool status = SecureDatabaseAccess.RetrievePCdata(ddpmsInstance.PcIndex - 1, out PcInfo);
            if (!status)
            {
                Android.App.FragmentTransaction ft = FragmentManager.BeginTransaction();
                DdpErrorHandler eh = new DdpErrorHandler(Resource.String.global_error_dialog_title, AppErrorState.EnrollPCname,Activity);
                eh.Show(ft, "DB RetrievePCdata Error");
            }
            else
            {
                // Without a stored model name, the model text keeps whatever the layout gives it.
                if (!String.IsNullOrEmpty(PcInfo.PcModelName))
                {
                    ModelText.SetText(PcInfo.PcModelName, TextView.BufferType.Normal);
                }
            }             

            enrollDoneButton.Click += delegate
            {
                Nav2HomePage();
            };

            return result;
        }

        /// <summary>
        /// Reached after PINEntryActivity, which Nav2HomePage started with request code 0. Only
        /// Result.Ok continues the save, using the pcName captured before the PIN screen opened.
        /// </summary>
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                Android.Util.Log.Debug(this.Tag, "test message OnActivityResult in enrolldone frag");
                UpdateNShowNext();
            }
        }

        private void ShowKeyboard()
        {
            InputMethodManager imm = Activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
            
            if (imm != null)
            {
                imm.ShowSoftInput(pcNameET, Android.Views.InputMethods.ShowFlags.Forced);
                imm.ToggleSoftInput(Android.Views.InputMethods.ShowFlags.Forced, Android.Views.InputMethods.HideSoftInputFlags.ImplicitOnly);
            }
        }

        private void pcName_HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Defaults to unhandled so that editor actions other than Done keep their normal
            // behaviour.
            e.Handled = false;

            // Done action from numeric keypad
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                InputMethodManager imm = Activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
                if (imm != null)
                {
                    imm.HideSoftInputFromWindow(pcNameET.WindowToken, 0);
                }
                
                // Done hides the keyboard and then takes the same path as the Done button.
                Nav2HomePage();
                e.Handled = true;
            }
        }

        private void Nav2HomePage()
        {
            Android.Views.InputMethods.ExtractedTextRequest etr = new Android.Views.InputMethods.ExtractedTextRequest();
            Android.Views.InputMethods.ExtractedText et = new Android.Views.InputMethods.ExtractedText();
            Core.MMMLib.SecureKpAccess.SecResultCode verifyResult = Core.MMMLib.SecureKpAccess.SecResultCode.SEC_ERROR_CASE;

            // If the text can't be extracted or is blank, nothing happens and the screen stays
            // open.
            if (pcNameET.ExtractText(etr, et) && !string.IsNullOrWhiteSpace(et.Text.ToString()))
            {
                pcName = et.Text.ToString();

                // AUTH_REQUIRED means the PIN must be entered again before database access; the
                // save then continues in OnActivityResult.
                if ((Core.MMMLib.SecureKpAccess.IsDBAccessPossibleNormalOp(out verifyResult) == false) &&
                    (verifyResult == Core.MMMLib.SecureKpAccess.SecResultCode.AUTH_REQUIRED))
                {
                    Intent intent = new Intent(Activity, typeof(PINEntryActivity));
                    intent.PutExtra("fromref", (int)PinEntryCallingRef.EnrollActivityRef);
                    StartActivityForResult(intent, 0);
                }
                else
                {
                    // Access granted, or refused with a code other than AUTH_REQUIRED or
                    // SEC_ERROR_CASE, both lead to the save. SEC_ERROR_CASE records a global
                    // error, shows a dialog and stops.
                    if ((verifyResult == Core.MMMLib.SecureKpAccess.SecResultCode.SEC_ERROR_CASE))
                    { 
                        ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbKeyNormalOperror;
                        Android.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                        DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.global_error_dialog_title, AppErrorState.EnrollPCname, Activity);
                        errorDialog.Show(transaction, "SecResultCode.SEC_ERROR_CASE Error");
                        return;
                    }

                    UpdateNShowNext();
                }
            }
        }

        private void UpdateNShowNext()
        {
            // The host must be an EnrollActivity for this cast to succeed. Back is blocked before
            // any check, so it stays blocked even when a name conflict keeps the user here.
            EnrollActivity activity = (EnrollActivity)Activity;
            activity.SetBlockingBackButton();

            // Keeping the current name skips the availability check, so a PC never conflicts with
            // itself. A taken name reverts the field and leaves the user on this screen.
            if (!(pcName.Equals(PcInfo.PCfriendlyName)) && !ddpmsInstance.IsPcNameAvailable(pcName))
            {
                Toast.MakeText(Activity, Resources.GetString(Resource.String.pcNameConflictsMssg), ToastLength.Long).Show();
                pcNameET.Text = PcInfo.PCfriendlyName; // revert back 
                return;
            }

            PcInfo.PCfriendlyName = pcName;

            // On success the in-memory record is brought in line with the database. On failure
            // pcName falls back to the default title and a warning is shown, but the steps below
            // still open the home screen.
            if (SecureDatabaseAccess.UpdatePCdata(PcInfo))
            {
                ddpmsInstance.UpdateRecord(PcInfo.RecordIndex, PcInfo.PCfriendlyName);
            }
            else
            {
                pcName = Resources.GetString(Resource.String.enroll_buffer_pcName_title);
                Android.App.FragmentTransaction ft = FragmentManager.BeginTransaction();
                DdpErrorHandler eh = new DdpErrorHandler(Resource.String.global_error_dialog_title, 
                    AppErrorState.EnrollPCname,Activity, DdpErrorType.ErrorWarning);
                eh.Show(ft, "Database Access Error");
            }

            // The home screen receives the final name, or the fallback title, and starts in
            // HomeScreenState.
            Intent intent = new Intent();
            intent.SetClass(Activity, typeof(HomeScreenWithMenuActivity));
            intent.PutExtra("pcname", pcName);

            // Enter the appropriate product state to start the app on.
            intent.PutExtra("nextstate", (int)AppState.HomeScreenState);

            StartActivity(intent);
        }
    }
}
