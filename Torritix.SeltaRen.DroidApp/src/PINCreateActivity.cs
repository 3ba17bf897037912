using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views.InputMethods;
using Android.Widget;
using Torritix.SeltaRen.Core.MMMLib;
using Torritix.SeltaRen.PortableLib;
using Torritix.SeltaRen.SecureDatabase;
using Android.Graphics;
using Android.Support.V7.App;

namespace Torritix.SeltaRen.DroidApp
{
	/// <summary>
	/// First-run PIN: the PIN is typed twice, then the app security, the database and the init
	/// data are set up and the home screen opens.
	/// </summary>
	[Activity(Label = "@string/Mobile", Theme = "@style/CustomActionBarTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class PINCreateActivity : AppCompatActivity
	{
		#region Private members
		private Button DoneBtn;
		private EditText etCreatePin;
		private EditText etConfirmPin;
		private TextView ChPassTitle, CroutonText;
		private LinearLayout CroutonLayout;

		private SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;
		#endregion

		#region public methods
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The change-PIN layout has the two fields this screen needs.
			SetContentView(Resource.Layout.ResetPinNewScreen);

			ChPassTitle = FindViewById<TextView>(Resource.Id.chPassTitle);
			DoneBtn = FindViewById<Button>(Resource.Id.doneBtn);
			etCreatePin = FindViewById<EditText>(Resource.Id.etbPin);
			etConfirmPin = FindViewById<EditText>(Resource.Id.etbConfirmPin);
			CroutonLayout = FindViewById<LinearLayout>(Resource.Id.header);

			ChPassTitle.SetText(Resource.String.create_pin_title);

			etConfirmPin.EditorAction += createPin_HandleEditorAction;
			DoneBtn.Click += delegate
			{
				ValidateAndStore();
			};
		}
		#endregion

		#region Private methods
		void createPin_HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
		{
			e.Handled = false;
			if (e.ActionId == ImeAction.Done)
			{
				ValidateAndStore();
				e.Handled = true;
			}
		}

		/// <summary>
		/// A PIN shorter than minPasswordLength, or two PINs that differ, are refused with a
		/// message; a mismatch clears both fields.
		/// </summary>
		private void ValidateAndStore()
		{
			RemoveCroutons();
			string pin1 = etCreatePin.Text;
			string pin2 = etConfirmPin.Text;

			if (pin1.Length < ddpmsInstance.minPasswordLength || pin2.Length < ddpmsInstance.minPasswordLength)
			{
				ShowCrouton(Resource.String.pinTooShort);
				return;
			}
			if (!pin1.Equals(pin2))
			{
				etCreatePin.EditableText.Clear();
				etConfirmPin.EditableText.Clear();
				ShowCrouton(Resource.String.pinNndNotmatch);
				return;
			}

			// Each step sets the global error when it fails, which the error dialog shows.
			if (!SecureKpAccess.SettingSecurityatOOBE(pin1, ddpmsInstance.MaxPinAttemps, ddpmsInstance.PinLockTime)
				|| !SecureDatabaseAccess.InitializeDatabase()
				|| !PersistentDataInitializations.Instance.StoreInitData())
			{
				FragmentTransaction transaction = FragmentManager.BeginTransaction();
				DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.OOBE, this);
				errorDialog.Show(transaction, "PINCreateActivity OOBE Error");
				return;
			}

			Intent homeIntent = new Intent();
			homeIntent.SetClass(this, typeof(HomeScreenWithMenuActivity));
			homeIntent.PutExtra("nextstate", (int)AppState.HomeScreenState);
			StartActivity(homeIntent);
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
