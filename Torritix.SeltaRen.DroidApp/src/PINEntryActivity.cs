using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views.InputMethods;
using Android.Widget;
using Torritix.SeltaRen.Core.MMMLib;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.PortableLib;
using Torritix.SeltaRen.SecureDatabase;
using Android.Graphics;
using Android.Support.V7.App;
using static Torritix.SeltaRen.Core.MMMLib.SecureKpAccess;

namespace Torritix.SeltaRen.DroidApp
{
	/// <summary>
	/// Asks for the app PIN and returns Result.Ok to the caller when it is right. A security-mode
	/// switch passed in "SecModeSwitch" is carried out with the PIN.
	/// </summary>
	[Activity(Label = "@string/Mobile", Theme = "@style/CustomActionBarTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class PINEntryActivity : AppCompatActivity
	{
		#region Private members
		private SecModeSwitchCode secModeSwitch;
		private EditText CurrentPin;
		private Button VerifyBtn;
		private TextView ChPassTitle, EnterLabel, CroutonText;
		private LinearLayout CroutonLayout;

		private SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;
		private DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();
		#endregion

		#region public methods
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The verify-current-PIN layout has the one field this screen needs.
			SetContentView(Resource.Layout.WpVerifyResetCurrentScreen);

			secModeSwitch = (SecModeSwitchCode)Intent.GetIntExtra("SecModeSwitch", (int)SecModeSwitchCode.NO_SEC_MODE_SWITCH);

			ChPassTitle = FindViewById<TextView>(Resource.Id.chPassTitle);
			EnterLabel = FindViewById<TextView>(Resource.Id.currentPinLabel1);
			VerifyBtn = FindViewById<Button>(Resource.Id.verifyBtn);
			CurrentPin = FindViewById<EditText>(Resource.Id.etCurrentPin);
			CroutonLayout = FindViewById<LinearLayout>(Resource.Id.header);

			ChPassTitle.SetText(Resource.String.enter_pin_title);
			if (Intent.GetBooleanExtra("Inactive", false))
			{
				EnterLabel.SetText(Resource.String.inactive_pin_label);
			}

			CurrentPin.EditorAction += verifyPin_HandleEditorAction;
			VerifyBtn.Click += delegate
			{
				Verifyfn();
			};

			// A lockout still running from an earlier visit, or an earlier run, goes on here.
			uint secRemaining;
			if (dbKeyProt.ResumeLockout(out secRemaining))
			{
				ShowLockout();
			}
		}

		/// <summary>
		/// Restores the defaults after the attempts ran out (MaxPinRestoreAlert); the home screen then
		/// starts the first run again.
		/// </summary>
		public void RestoreDefaultsFn()
		{
			dbKeyProt.FactoryReset();

			if (dbKeyProt.GetLastErrorCode() != ErrorCode.ErrCryptoError)
			{
				SecureDatabaseAccess.DeleteSecureDb();
				PersistentDataInitializations.Instance.RemoveInitData();
				ddpmsInstance.WalkthruComplete = false;
			}

			StartActivity(typeof(HomeScreenWithMenuActivity));
		}
		#endregion

		#region Private methods
		void verifyPin_HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
		{
			e.Handled = false;
			if (e.ActionId == ImeAction.Done)
			{
				Verifyfn();
				e.Handled = true;
			}
		}

		private void Verifyfn()
		{
			string pin = CurrentPin.Text;
			if (string.IsNullOrEmpty(pin))
			{
				return;
			}
			RemoveCroutons();
			CurrentPin.EditableText.Clear();

			// The PIN is always checked, even in a session that is still authenticated.
			if (dbKeyProt.IsAuthenticated())
			{
				dbKeyProt.Logout();
			}

			bool authenticated;
			if (secModeSwitch == SecModeSwitchCode.PHONE_REPAIR)
			{
				// The key store entry was lost with a lock screen change; it is made again from
				// the PIN-protected copy.
				authenticated = dbKeyProt.ReCreateSecurityPhone(pin, PinCache.PinCacheUntilLogout);
			}
			else
			{
				authenticated = dbKeyProt.Authenticate(pin, PinCache.PinCacheUntilLogout);
				if (authenticated && secModeSwitch != SecModeSwitchCode.NO_SEC_MODE_SWITCH)
				{
					SecureKpAccess.SetAppPhoneSecModeSwitch(secModeSwitch);
				}
			}

			if (authenticated)
			{
				SetResult(Result.Ok);
				Finish();
			}
			else if (dbKeyProt.GetLastErrorCode() == ErrorCode.ErrLockout)
			{
				ShowLockout();
			}
			else
			{
				ShowCrouton(Resource.String.invalidCurrentPin);
			}
		}

		/// <summary>
		/// The attempts have run out: the lock is shown and restoring the defaults is offered.
		/// </summary>
		private void ShowLockout()
		{
			ShowCrouton(Resource.String.pinLockedTryAft);
			MaxPinRestoreAlert alert = new MaxPinRestoreAlert(Resource.String.AppDlgTitle);
			alert.Show(FragmentManager, "Max attempts Dialog");
		}

		private void ShowCrouton(int message)
		{
			CroutonText = new TextView(this);
			CroutonText.SetTextSize(ComplexUnitType.Sp, 15f);
			CroutonText.SetText(message);
			CroutonText.SetTextColor(Color.White);
			CroutonText.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(this, Resource.Color.Light_Red));
			CroutonLayout.AddView(CroutonText);
		}

		private void RemoveCroutons()
		{
			if (CroutonText != null)
			{
				CroutonLayout.RemoveView(CroutonText);
				CroutonText = null;
			}
		}
		#endregion
	}
}
