/*
 * Asks for the current PIN before it can be changed, and opens ResetPinCreateActivity once
 * DBKeyProtection accepts it. Typing drives etPinWatcher, which colours the verify button and
 * removes any error banner. Verifying, by button or the keyboard's Done key, counts the attempt
 * and authenticates. A failure shows a red banner in the header layout, or the MaxPinAlert dialog
 * once the attempt limit is reached; its OK button calls OnMaxAttempts, which locks input until
 * PIN entry or a timed wait releases it through EnablePINentry. OnResume and OnUserInteraction
 * extend the session and send the user to PIN entry when it has lapsed, and every result from PIN
 * entry, like the back key, leads to the home screen.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Torritix.SeltaRen.Core.MMMLib;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.PortableLib;
using Android.Graphics;
using Java.Lang;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.View;
using Android.Support.V7.Widget;
using AndroidHUD;

namespace Torritix.SeltaRen.DroidApp
{
	[Activity(Label = "@string/Mobile", Theme = "@style/CustomActionBarTheme",ScreenOrientation = ScreenOrientation.Portrait)]
	public class ResetPinActivity : AppCompatActivity
	{
		#region Public members
		#endregion


		#region Private members
		/// <summary>
		/// Attempt counter for this screen. It starts from the failed-attempt count stored by
		/// DBKeyProtection, grows by one per non-empty verify, and goes back to 0 after a
		/// successful PIN or when entry is enabled again.
		/// </summary>
		private uint pinAttempts;
		private EditText CurrentPin;
		private Button VerifyBtn;
		/// <summary>
		/// CroutonText is non-null only while an error banner is attached to CroutonLayout;
		/// RemoveCroutons relies on this to know whether there is a view to remove.
		/// </summary>
		private TextView? ChPassTitle, EnterLabel, CroutonText;
		private LinearLayout? CroutonLayout;
		private etPinWatcher pinTextWatcher;

		/// <summary>
		/// Process-wide singletons shared with the other activities, so session, settings and
		/// key-protection state carry over between screens.
		/// </summary>
		private DroidActiveSession DroidSession = DroidActiveSession.Instance;
		private SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;
		private DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();

		#endregion
		#region public methods

		/// <summary>
		/// Called when [create]
		/// </summary>
		/// <param name="savedInstanceState">Reset pin activity bundle</param>
		protected override void OnCreate(Bundle? savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		
			SetContentView(Resource.Layout.WpVerifyResetCurrentScreen);

			Typeface fontSansLight = Typeface.CreateFromAsset(Assets, "MuseoSansForTorritix-300.otf");
			// A static flag on the home activity is set before the options menu is rebuilt, so the
			// menu built for this screen sees the new value.
			HomeScreenWithMenuActivity.NeedShortOptionMenu = true;
			InvalidateOptionsMenu();

			ChPassTitle = FindViewById<TextView>(Resource.Id.chPassTitle);
			EnterLabel = FindViewById<TextView>(Resource.Id.currentPinLabel1);
			VerifyBtn = FindViewById<Button>(Resource.Id.verifyBtn);
			CurrentPin = FindViewById<EditText>(Resource.Id.etCurrentPin);
			CroutonLayout = FindViewById<LinearLayout>(Resource.Id.header);

			ChPassTitle.Typeface = fontSansLight;
			EnterLabel.Typeface = fontSansLight;
			CurrentPin.Typeface = fontSansLight;
            VerifyBtn.SetTypeface(fontSansLight, TypefaceStyle.Normal);

			VerifyBtn.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.btnColorGray));
			VerifyBtn.SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.white));
			// One watcher holds the button, the field and this activity, so it can recolour the
			// button and call RemoveCroutons while the user types.
			pinTextWatcher = new etPinWatcher(VerifyBtn, CurrentPin, this);
			CurrentPin.AddTextChangedListener(pinTextWatcher);

			CurrentPin.EditorAction += verifyPin_HandleEditorAction;

			// Seeds pinAttempts from the stored count, so failures made before this screen opened
			// count towards the limit.
			dbKeyProt.GetCurrentFailedAttempts(out pinAttempts);

			VerifyBtn.Click += delegate
			{
			     Verifyfn();
			};


		}

		/// <summary>
		/// verifyPin edit box keyboard press handle
		/// </summary>
		/// <param name="sender">Object Sender</param>
		/// <param name="e">Editor Action Event Args</param>
		void verifyPin_HandleEditorAction(object? sender, TextView.EditorActionEventArgs e)
		{
			// Starts unhandled so other editor actions, and Done on an empty field, keep their
			// default behaviour.
			e.Handled = false;
			if (e.ActionId == ImeAction.Done)
			{
				if (!string.IsNullOrEmpty(CurrentPin.Text))
				{
					// Toggles the soft keyboard so it closes before verification shows its result.
					var imm = GetSystemService(Context.InputMethodService) as InputMethodManager;
					if (imm != null)
						imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.NotAlways);
					Verifyfn();
					e.Handled = true;
				}
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Verifyfn method
		/// </summary>
		private void Verifyfn()
		{

			// The PIN is read through ExtractText rather than the Text property; if extraction
			// fails, nothing happens and no attempt is counted.
			var Request = new ExtractedTextRequest();
			var pinEditable = new ExtractedText();
			if (CurrentPin.ExtractText(Request, pinEditable))
			{
				var pin = pinEditable.Text.ToString();
				if (!string.IsNullOrEmpty(pin))
				{
					// Counted before authenticating, so the attempt that reaches the limit is the
					// one that opens the dialog.
					pinAttempts++;
					// Any existing authentication is ended first, so success depends only on the
					// PIN just entered.
					if (dbKeyProt.IsAuthenticated())
					{
						dbKeyProt.Logout();
					}
					// On success the PIN stays cached until logout, which lets
					// ResetPinCreateActivity change it without asking again.
					if (dbKeyProt.Authenticate(pin, PinCache.PinCacheUntilLogout))
					{
						Intent nextPage = new Intent(this, typeof(ResetPinCreateActivity));
						StartActivity(nextPage);
						// Reset and cleared after starting the next screen, so coming back here
						// starts with a clean count and an empty field.
						pinAttempts = 0;
						CurrentPin.EditableText.Clear();
					}
					else
					{
						VerifyBtn.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.btnColorGray));
						VerifyBtn.SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.white));
						CurrentPin.EditableText.Clear();

						// Worked example: with MaxPinAttemps 3 and a stored count of 0, the first
						// and second failures show the banner; the third makes the count 3, which
						// is not below 3, so the dialog appears instead.
						if (pinAttempts < ddpmsInstance.MaxPinAttemps)
						{
							CurrentPin.SetBackgroundResource(Resource.Drawable.shape_rectangle_corners);
							CroutonText = new TextView(this);
							CroutonText.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
							CroutonText.SetTextSize(ComplexUnitType.Sp, 15f);
							CroutonText.SetText(Resource.String.invalidCurrentPin);
							CroutonText.SetTextColor(Android.Graphics.Color.White);
							CroutonText.SetPadding(18, 9, 18, 9);
							CroutonText.Typeface = Android.Graphics.Typeface.CreateFromAsset(Assets, "MuseoSansForTorritix-300.otf");
							// Each failure builds a new banner view; the previous one has already
							// been removed by the text watcher when the field was cleared.
							CroutonText.Id = 1;
							CroutonText.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.Light_Red));
							CroutonText.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

							CroutonLayout.AddView(CroutonText);

						}
						else
						{
							// The dialog cannot be cancelled; its OK button calls OnMaxAttempts on
							// this activity.
							MaxPinAlert alert = new MaxPinAlert(Resource.String.AppDlgTitle);
							alert.Show(FragmentManager, "Max attempts Dialog");
						}
						CurrentPin.EditableText.Clear();

					}
				}
			}
		}


		/// <summary>
		/// Remove croutons method
		/// </summary>
		public void RemoveCroutons()
		{
			if (CroutonText != null)
			{
				CroutonLayout.RemoveView(CroutonText);
				CroutonText = null;
			}
		}


		/// <summary>
		/// OnMaxAttempts
		/// </summary>
		public void OnMaxAttempts()
		{
			CurrentPin.Enabled = false;
			VerifyBtn.Enabled = false;
			VerifyBtn.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.btnColorGray));
			VerifyBtn.SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.white));

			// App-level security sends the user back to PIN entry instead of waiting. Entry is
			// enabled again straight away because the result of that screen always leads home.
			if (dbKeyProt.GetCurrentSecurity() == SecurityLevel.SecLevelApp)
			{
				Intent nextPage = new Intent(this, typeof(PINEntryActivity));
				nextPage.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
				StartActivityForResult(nextPage, 0);
				EnablePINentry();
			}
			else
			{
				StartTimer();
			}
		}

		/// <summary>
		/// StartTimer method
		/// </summary>
		async void StartTimer()
		{
			// The lock time is in minutes; for example, PinLockTime 5 gives 5 × 60 × 1000 = 300000
			// ms before entry is enabled again. The call is not awaited by its caller.
			await Task.Delay((int)ddpmsInstance.PinLockTime * 60 * 1000);
			EnablePINentry();

		}

		/// <summary>
		/// Enable pin entry method
		/// </summary>
		public void EnablePINentry()
		{
			// Clears the attempt count and restores focusability and click handling as well as
			// Enabled, then focuses the field and shows the button as active.
			pinAttempts = 0;
			CurrentPin.Enabled = true; 
			CurrentPin.Focusable = true;
			CurrentPin.FocusableInTouchMode = true;
			CurrentPin.Clickable = true;
			CurrentPin.RequestFocus();
			VerifyBtn.SetBackgroundResource(Resource.Drawable.shape_rectangle_blue);
			VerifyBtn.Enabled = true;

		}

        /// <summary>
        /// BackButton Click Listener
        /// </summary>
        public override void OnBackPressed()
        {
            // The base call finishes this activity; the home screen is then started explicitly
            // with HomeScreenState, so back always lands on home.
            base.OnBackPressed();

            Intent homeIntent = new Intent();
            homeIntent.SetClass(this, typeof(HomeScreenWithMenuActivity));
            homeIntent.PutExtra("nextstate", (int)AppState.HomeScreenState);
            StartActivity(homeIntent);
        }

        /// <summary>
        /// OnResume - checks the session and the database access
        /// </summary>
        override protected void OnResume()
		{
			base.OnResume();
			// An expired session logs out and opens PIN entry flagged as Inactive; the return
			// skips the database check, which would otherwise start a second PIN screen.
			if (!DroidSession.ExtendSession())
			{
				dbKeyProt.Logout();
				Intent pinIntend = new Intent(this, typeof(PINEntryActivity));
				pinIntend.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
				pinIntend.PutExtra("Inactive", true);
				StartActivityForResult(pinIntend, 0);
				return;
			}

			SecureKpAccess.SecResultCode resultCode = default(SecureKpAccess.SecResultCode);
			bool accessPossible = SecureKpAccess.IsDBAccessPossibleNormalOp(out resultCode);
			// PIN entry is opened only when access is refused for lack of authentication. The
			// error branch checks only the result code, so SEC_ERROR_CASE shows the fatal dialog
			// whatever accessPossible is.
			if (!accessPossible && resultCode == SecureKpAccess.SecResultCode.AUTH_REQUIRED)
			{
				Intent pinIntend = new Intent(this, typeof(PINEntryActivity));
				pinIntend.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
				StartActivityForResult(pinIntend, 0);
			}
			else if (resultCode == SecureKpAccess.SecResultCode.SEC_ERROR_CASE)
			{
				ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbKeyNormalOperror;
				Android.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
				DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.dbAccessError, AppErrorState.Generic, this, DdpErrorType.ErrorFatal);
				errorDialog.Show(transaction, "IsDBAccessPossibleNormalOp Error");
			}
		}

		/// <summary>
		/// on user interaction
		/// </summary>
		public override void OnUserInteraction()
		{
			// The base handler runs only while the session can still be extended; otherwise the
			// user is logged out and sent to PIN entry.
			if (!DroidSession.ExtendSession())
			{
				dbKeyProt.Logout();
				Intent pinIntend = new Intent(this, typeof(PINEntryActivity));
				pinIntend.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
				pinIntend.PutExtra("Inactive", true);
				StartActivityForResult(pinIntend, 0);
			}
			else {
				base.OnUserInteraction();
			}
		}

		/// <summary>
		/// OnActivityResult
		/// </summary>
		/// <param name="requestCode">int requestCode</param>
		/// <param name="resultCode">Result resultCode</param>
		/// <param name="data">data</param>
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent? data)
		{
			// Whatever comes back from PIN entry, the user always goes to the home screen with
			// HomeScreenState, whatever the request or result code.
			base.OnActivityResult(requestCode, resultCode, data);
			Intent homeIntent = new Intent();
			homeIntent.SetClass(this, typeof(HomeScreenWithMenuActivity));
			homeIntent.PutExtra("nextstate", (int)AppState.HomeScreenState);
			StartActivity(homeIntent);
		}
        #endregion

        # region Maxpin alert dialog
        /// <summary>
        /// This dialog tells the user that attempts have run out. Pressing OK locks input through
        /// OnMaxAttempts; back does not cancel it, so OK is the only way on.
        /// </summary>
        public class MaxPinAlert : Android.App.DialogFragment
        {
            // The hosting activity, also after the framework has recreated the dialog.
            ResetPinActivity parentref => (ResetPinActivity)Activity;
            /// <summary>
            /// Parameterless constructor so the framework can recreate the fragment; the title then
            /// comes back from Arguments.
            /// </summary>
            public MaxPinAlert()
            {
            }
            public MaxPinAlert(int title)
            {
                Bundle args = new Bundle();
                args.PutInt("title", title);
                // The title goes into the argument bundle rather than a field, so it survives
                // recreation of the dialog.
                Arguments = args;
                Cancelable = false;

            }
            public override Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                // The message joins two string resources with a blank line; the single button is a
                // negative button labelled OK.
                int title = Arguments.GetInt("title");
                string message = this.Resources.GetString(Resource.String.mindMyselfPinReset) + "\n\n" + this.Resources.GetString(Resource.String.pinLockedTryAft);
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this.Activity)
                .SetIcon(Resource.Drawable.ic_notify_failallpins)
                .SetMessage(message)
                .SetNegativeButton(Resource.String.ok, (sender, e) =>
                {
                    DoNegativeClick();
                })
                .SetTitle(title);
                return builder.Create();
            }
            public void DoNegativeClick()
            {
                // Dismisses before locking input, so the activity's state changes apply with the
                // dialog already gone.
                Dismiss();
                parentref.OnMaxAttempts();
            }
            public override void OnPause()
            {
                base.OnPause();
                var dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();
                // At app-level security the dialog is closed on pause, so it does not come back over
                // PIN entry when the user returns.
                if (dbKeyProt.GetCurrentSecurity() == SecurityLevel.SecLevelApp)
                {
                    Dismiss();
                }
            }
        }
        # endregion



        /// <summary>
        /// Text watcher for the current-PIN field. It shows the verify button as active while the
        /// field has text, and removes the error banner before each edit.
        /// </summary>
        public class etPinWatcher : Java.Lang.Object, ITextWatcher
        {
            Button _verifyButton;
            EditText _etCurrentPin;
            private bool _isFormatting;
            ResetPinActivity _ParentRef;
            public etPinWatcher(Button verifyButton, EditText etCurrentPin, ResetPinActivity refobj)
            {
                _verifyButton = verifyButton;
                _etCurrentPin = etCurrentPin;
                _ParentRef = refobj;
            }
            public void AfterTextChanged(IEditable s)
            {
                // Guards against re-entry while the button is restyled, so a change made during
                // restyling does not run this logic again.
                if (_isFormatting)
                {
                    return;
                }
                _isFormatting = true;
                if (!string.IsNullOrEmpty(_etCurrentPin.Text))
                {
                    _verifyButton.SetBackgroundResource(Resource.Drawable.shape_rectangle_blue);
                    _verifyButton.SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(_ParentRef, Resource.Color.black));
                }
                else
                {
                    _verifyButton.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(_ParentRef, Resource.Color.btnColorGray));
                    _verifyButton.SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(_ParentRef, Resource.Color.white));
                }
                _isFormatting = false;

            }
            public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
            {
                // Runs before every change, including the Clear calls in Verifyfn, so a banner
                // never outlives the text it refers to.
                _ParentRef.RemoveCroutons();
            }
            public void OnTextChanged(ICharSequence s, int start, int before, int count)
            {
            }
        }
    }
}
