/*
 * Lets the user choose a new PIN, typed twice, after ResetPinActivity has verified the old one.
 * etPinWatcher watches both fields and shows the Done button as active only when both reach the
 * minimum length. Done or the confirm field's Done key runs ValidateAndStore, which either shows a
 * mismatch banner or changes the PIN on a worker thread behind a progress HUD. On success
 * ShowSuccessDialog hides the inputs and sets changePswdFinish, after which the same Done button
 * goes to the home screen. Session checks, back handling and PIN-entry results work as on the
 * verify screen, always ending at home.
 */
using System;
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
	/// <summary>
	/// Locked to portrait like the verify screen, with the same theme and label.
	/// </summary>
	[Activity(Label = "@string/Mobile", Theme = "@style/CustomActionBarTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class ResetPinCreateActivity : AppCompatActivity
	{
		/// <summary>
		/// Called when [create]
		/// </summary>
		/// <param name="savedInstanceState">Reset pin create activity bundle</param>
		#region Public members
		#endregion


		#region Private members
		private Button DoneBtn;
		private EditText etCreatePin;
		private EditText etConfirmPin;
		private TextView? ChPassTitle, NewPinLabel1, NewPinLabel2, CroutonText;
		private LinearLayout? CroutonLayout;
		private etPinWatcher pinTextWatcher;
		/// <summary>
		/// Set only after ChangePIN succeeds; it switches the Done button from validating to going
		/// home.
		/// </summary>
		private bool changePswdFinish;

		private DroidActiveSession DroidSession = DroidActiveSession.Instance;
		private SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;
		private DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();

		#endregion
		#region public methods

		protected override void OnCreate(Bundle? savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			
			SetContentView(Resource.Layout.ResetPinNewScreen);

			Typeface fontSansLight = Typeface.CreateFromAsset(Assets, "MuseoSansForTorritix-300.otf");


			ChPassTitle = FindViewById<TextView>(Resource.Id.chPassTitle);
			NewPinLabel1 = FindViewById<TextView>(Resource.Id.newPassLabel1);
			NewPinLabel2 = FindViewById<TextView>(Resource.Id.newPassLabel2);
			DoneBtn = FindViewById<Button>(Resource.Id.doneBtn);
			etCreatePin = FindViewById<EditText>(Resource.Id.etbPin);
			etConfirmPin = FindViewById<EditText>(Resource.Id.etbConfirmPin);
			CroutonLayout = FindViewById<LinearLayout>(Resource.Id.header);

			// One watcher instance is added to both fields, because the button state depends on
			// the lengths of both.
			pinTextWatcher = new etPinWatcher(DoneBtn, etCreatePin, etConfirmPin, this);
			etConfirmPin.AddTextChangedListener(pinTextWatcher);
			etCreatePin.AddTextChangedListener(pinTextWatcher);

			ChPassTitle.Typeface = fontSansLight;
			NewPinLabel1.Typeface = fontSansLight;
			etCreatePin.Typeface = fontSansLight;
			NewPinLabel2.Typeface = fontSansLight;
			etConfirmPin.Typeface = fontSansLight;
            DoneBtn.SetTypeface(fontSansLight, TypefaceStyle.Normal);

			DoneBtn.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.btnColorGray));
			DoneBtn.SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.white));

			etConfirmPin.EditorAction += resetCreatePin_HandleEditorAction;

			DoneBtn.Click += delegate
			{
				// Before success, Done validates and stores; after success, the same button leaves
				// for the home screen with HomeScreenState.
				if (!changePswdFinish)
				{
					ValidateAndStore();
				}
				else
				{
					Intent homeIntent = new Intent();
					homeIntent.SetClass(this, typeof(HomeScreenWithMenuActivity));
					homeIntent.PutExtra("nextstate", (int)AppState.HomeScreenState);
					StartActivity(homeIntent);
				}
			};
		}

		/// <summary>
		/// RemoveCroutons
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
		/// resetCreatePin_HandleEditorAction
		/// </summary>
		void resetCreatePin_HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
		{
			e.Handled = false;
			if (e.ActionId == ImeAction.Done)
			{
				if (ddpmsInstance.minPasswordLength <= etCreatePin.Text.Length && ddpmsInstance.minPasswordLength <= etConfirmPin.Text.Length)
				{
					var imm = GetSystemService(Context.InputMethodService) as InputMethodManager;
					if (imm != null)
						imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.NotAlways);
					ValidateAndStore();
					e.Handled = true;
				}
			}
		}


		/// <summary>
		/// ValidateAndStore
		/// </summary>
		private void ValidateAndStore()
		{
			var Request = new ExtractedTextRequest();
			var pin1Editable = new ExtractedText();
			var pin2Editable = new ExtractedText();
			// Both fields must be extracted; if either extraction fails, nothing is done.
			if (etCreatePin.ExtractText(Request, pin1Editable) && etConfirmPin.ExtractText(Request, pin2Editable))
			{
				var pin1 = pin1Editable.Text.ToString();
				var pin2 = pin2Editable.Text.ToString();
				bool hasError = false;

				// Empty input returns silently, with no banner and no change to the button.
				if (string.IsNullOrEmpty(pin1) || string.IsNullOrEmpty(pin2))
					return;

				// Too-short input also returns silently. For example, with minPasswordLength 4,
				// "123" and "1234" stop here; the button was already grey for this input.
				if (0 < pin1.Length && ddpmsInstance.minPasswordLength > pin1.Length ||
					 0 < pin2.Length && ddpmsInstance.minPasswordLength > pin2.Length)
				{
					return;
				}

				// On a mismatch both fields are cleared and the user types both again; the
				// comparison is exact and case-sensitive.
				if (!pin1.Equals(pin2))
				{
					etCreatePin.EditableText.Clear();
					etConfirmPin.EditableText.Clear();
					CroutonText = new TextView(this);
					CroutonText.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
					CroutonText.SetTextSize(ComplexUnitType.Sp, 15f);
					CroutonText.SetText(Resource.String.pinNndNotmatch);
					CroutonText.SetTextColor(Android.Graphics.Color.White);
					CroutonText.SetPadding(18, 9, 18, 9);
					CroutonText.Typeface = Android.Graphics.Typeface.CreateFromAsset(Assets, "MuseoSansForTorritix-300.otf");
					CroutonText.Id = 1;
					CroutonText.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.Light_Red));
					CroutonText.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
					hasError = true;
				}
				// Error path: both fields are outlined, the banner is added to the header, focus
				// goes back to the first field, and the button is shown as inactive.
				if (hasError)
				{
					//set backgroud
					etCreatePin.SetBackgroundResource(Resource.Drawable.shape_rectangle_corners);
					etConfirmPin.SetBackgroundResource(Resource.Drawable.shape_rectangle_corners);
					if (CroutonText != null)
					{
						CroutonLayout.AddView(CroutonText);
						if (!etCreatePin.IsFocused)
							etCreatePin.RequestFocus();
					}
					DoneBtn.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.btnColorGray));
					DoneBtn.SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.white));
				}
				else //store to db
				{
					// The HUD stays up until the worker thread dismisses it after ChangePIN
					// returns.
					AndHUD.Shared.Show(this, GetString(Resource.String.progress_msg_initialize_settings), -1);

					// ChangePIN runs off the UI thread so the screen does not freeze. A failure
					// shows the error that ChangePIN set instead of the success view.
					new System.Threading.Thread(new System.Threading.ThreadStart(() =>
					{
						var retVal = SecureKpAccess.ChangePIN(pin1);
						AndHUD.Shared.Dismiss();
						RunOnUiThread(() =>
						{
							// On failure the error dialog is shown and changePswdFinish stays
							// false, so pressing Done again retries validation.
							if (!retVal)
							{
								Android.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
								DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
								errorDialog.Show(transaction, "ChangePIN Error");
								return;
							}
							// The flag is set only after the success view is shown, and on the UI
							// thread, so the Done click handler reads it safely.
							ShowSuccessDialog();
							changePswdFinish = true;
						});
					})).Start();
				}
			}
		}


		/// <summary>
		/// ShowSuccessDialog
		/// </summary>
		public void ShowSuccessDialog()
		{
			NewPinLabel1.SetText(Resource.String.pinSuccMessage1);
			etCreatePin.Visibility = ViewStates.Gone;
			NewPinLabel2.Visibility = ViewStates.Gone;
			etConfirmPin.Visibility = ViewStates.Gone;
			RemoveCroutons();
		}

        /// <summary>
        /// BackButton Click Listener
        /// </summary>
        public override void OnBackPressed()
        {
            // The base call finishes this activity; home is then started with HomeScreenState, so
            // a half-finished change is abandoned.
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
			// An expired session logs out and opens PIN entry marked Inactive; the return skips
			// the database check.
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
			// Authentication is asked for only when access is refused for that reason; a
			// SEC_ERROR_CASE result records a global error and shows a fatal dialog.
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
			// User input extends the session; if it cannot be extended, the user is logged out and
			// sent to PIN entry instead of the input being passed on.
			if (!DroidSession.ExtendSession())
			{
				dbKeyProt.Logout();
				Intent pinIntend = new Intent(this, typeof(PINEntryActivity));
				pinIntend.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
				pinIntend.PutExtra("Inactive", true);
				StartActivityForResult(pinIntend, 0);
			}
			else
			{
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
			// Whatever comes back from PIN entry, the user always goes home with HomeScreenState.
			base.OnActivityResult(requestCode, resultCode, data);
			Intent homeIntent = new Intent();
			homeIntent.SetClass(this, typeof(HomeScreenWithMenuActivity));
			homeIntent.PutExtra("nextstate", (int)AppState.HomeScreenState);
			StartActivity(homeIntent);
		}

		#endregion

		/// <summary>
		/// Character watcher for first edit text
		/// </summary>
		public class etPinWatcher : Java.Lang.Object, ITextWatcher
		{
			Button _doneButton;
			EditText _etCreatePin;
			EditText _etConfirmPin;
			private bool _isFormatting;
			SeltaRenSingleton _ddpmsInstance = SeltaRenSingleton.Instance;
			ResetPinCreateActivity _ParentRef;
			public etPinWatcher(Button doneButton, EditText etCreatePin, EditText etConfirmPin, ResetPinCreateActivity refobj)
			{
				_doneButton = doneButton;
				_etCreatePin = etCreatePin;
				_etConfirmPin = etConfirmPin;
				_ParentRef = refobj;
			}
			public void AfterTextChanged(IEditable s)
			{
				// Prevents re-entry while the button is being restyled.
				if (_isFormatting)
				{
					return;
				}
				_isFormatting = true;
				if (_ddpmsInstance.minPasswordLength <= _etCreatePin.Text.Length && _ddpmsInstance.minPasswordLength <= _etConfirmPin.Text.Length)
				{
					_doneButton.SetBackgroundResource(Resource.Drawable.shape_rectangle_blue);
					_doneButton.SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(_ParentRef, Resource.Color.black));
				}
				else
				{
					_doneButton.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(_ParentRef, Resource.Color.btnColorGray));
					_doneButton.SetTextColor(HomeScreenWithMenuActivity.ddpIntToColor(_ParentRef, Resource.Color.white));
				}
				_isFormatting = false;

			}
			public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
			{
				// Runs before every edit in either field, so the mismatch banner disappears as
				// soon as the user types again.
				_ParentRef.RemoveCroutons();
			}
			public void OnTextChanged(ICharSequence s, int start, int before, int count)
			{
			}
		}
	}

}
