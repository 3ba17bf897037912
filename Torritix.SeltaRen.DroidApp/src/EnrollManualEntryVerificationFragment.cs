using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torritix.SeltaRen.Core.MMMLib;
using Torritix.SeltaRen.Core.OTP;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.PortableLib;
using Torritix.SeltaRen.SecureDatabase;
using AndroidHUD;

namespace Torritix.SeltaRen.DroidApp
{
	//----- Begin Fragment - Manual Verification ----------------------------------\
	public class EnrollManualEntryVerificationFragment : Fragment
	{

		private SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;
		private PersistentDataInitializations InitData = PersistentDataInitializations.Instance;
		private string verCode;

		public EnrollManualEntryVerificationFragment()
		{
		}

		/// <summary>
		/// This is the name passed by the entry fragment, or an empty string if it is missing.
		/// Arguments must be set before the property is read.
		/// </summary>
		public string PcNameEntry
		{
			get { return Arguments.GetString("pcname", string.Empty); }
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// no op - don't use app state here
		}

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (container == null)
			{
				return null;
			}

			Typeface muse = Typeface.CreateFromAsset(Activity.Assets, "MuseoSansForTorritix-300.otf");

			Android.Views.View frag = inflater.Inflate(Resource.Layout.fragment_enroll_manual_desktop_code, container, false);

			TextView manualEntryDescText = (TextView)frag.FindViewById(Resource.Id.manual_entry_desc);
			TextView verificationCodeText = (TextView)frag.FindViewById(Resource.Id.oneTimePassword);
			TextView pairingCodeConText = (TextView)frag.FindViewById(Resource.Id.pairing_code_con);

			Button enrollManualEntryPCButton = (Button)frag.FindViewById(Resource.Id.btn_enroll_verification_done);

			manualEntryDescText.Typeface = muse;
			verificationCodeText.Typeface = muse;
			pairingCodeConText.Typeface = muse;
			enrollManualEntryPCButton.SetTypeface(muse, TypefaceStyle.Normal);

			EnrollActivity enrollActivity = (EnrollActivity)Activity;
			// Back is blocked because the verification code has already advanced the counter held
			// in NewEnrollPc.
			enrollActivity.SetBlockingBackButton();

			// here is where we connect desktop and mobile
			enrollManualEntryPCButton.Click += (sender, e) =>
			{
				ShowDialog();
			};

			// The code is generated on every view creation. Each call advances the counter, so a
			// recreated view shows the next value.
			verCode = GenerateVerificationCode();
			verificationCodeText.SetText(verCode, TextView.BufferType.Normal);

			return frag;
		} // End OnCreateView.

		private string GenerateVerificationCode()
		{
			// The HOTP value is taken at the current counter and cut with truncRight to OtpLen.
			// The counter is then advanced by OtpStep, so the stored record starts past the value
			// shown. For example, counter 10 with step 1 shows the code for 10 and stores 11.
			HOTP hotp = new HOTP(EnrollActivity.NewEnrollPc.OtpSeedArray);
			int value = hotp.at(EnrollActivity.NewEnrollPc.OtpCounter);
			string secondOTP = value.ToString().truncRight(EnrollActivity.NewEnrollPc.OtpLen);
			EnrollActivity.NewEnrollPc.OtpCounter += EnrollActivity.NewEnrollPc.OtpStep;
			return secondOTP;
		}

		public void SecureUpdate()
		{
			// The loading HUD shown here is dismissed at the end of AsynWork.
			AndHUD.Shared.Show(Activity, GetString(Resource.String.msg_loading));

			ThreadStart work = () => Activity.RunOnUiThread(AsynWork);

			// A separate thread hands the access check and the database write to the UI thread,
			// which the pages and dialogs they lead to must be shown from.
			Thread threadWork = new Thread(work);
			threadWork.Start();
		}

		/// <summary>
		/// This receives the result from PINEntryActivity. Only Ok continues; any other result
		/// leaves the enrollment unsaved.
		/// </summary>
		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			if (resultCode == Result.Ok)
			{
				//the user has provided the DB PIN
				UpdateDBnNextScreen();
			}
		}

		public void UpdateDBnNextScreen()
		{
			SecureKpAccess.SecResultCode checkResult = default(SecureKpAccess.SecResultCode);

			// When a PIN is needed, PIN entry starts. Its result returns through OnActivityResult,
			// which calls this method again.
			if (!SecureKpAccess.IsDBAccessPossibleEnrollment(EnrollActivity.NewEnrollPc.PinPolicy, out checkResult)
				&& checkResult == SecureKpAccess.SecResultCode.AUTH_REQUIRED)
			{
				Intent intent = new Intent(Activity, typeof(PINEntryActivity));
				intent.PutExtra("fromref", (int)PinEntryCallingRef.EnrollActivityRef);

				StartActivityForResult(intent, 0);
			}
			else
			{
				// A keystore error makes the dialog non-cancelable, so the user cannot dismiss it
				// and carry on.
				if (checkResult == SecureKpAccess.SecResultCode.SEC_ERROR_ANDROID_KEYSTORE)
				{
					ddpmsInstance.AppGlobalError = ErrorCodes.GeneralAndroidErrKeyStoreIllegalState;
					FragmentTransaction transaction = FragmentManager.BeginTransaction();
					var errorDialog = new DdpErrorHandler(Resource.String.fatal_err, AppErrorState.Enroll, Activity);
					errorDialog.Cancelable = false;
					errorDialog.Show(transaction, "SEC_ERROR_ANDROID_KEYSTORE");
					return;
				}
				else if (checkResult == SecureKpAccess.SecResultCode.SEC_ERROR_CASE)
				{
					ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbKeyEnrollerror;
					FragmentTransaction transaction = FragmentManager.BeginTransaction();
					var errorDialog = new DdpErrorHandler(Resource.String.fatal_err, AppErrorState.Enroll, Activity);
					errorDialog.Show(transaction, "SecResultCode.SEC_ERROR_CASE Error");
					return;
				}
				else
				{
					// On re-enrollment the new record takes the old name and the old record is
					// deleted. If the delete fails, an error is shown but enrollment still
					// continues.
					if (EnrollActivity.ReEnrollPc != null)
					{
						// The PC was re-enrolled
						EnrollActivity.NewEnrollPc.PCfriendlyName = EnrollActivity.ReEnrollPc;

						// remove the older enrollment.
						int recordId = ddpmsInstance.GetRecordId(EnrollActivity.ReEnrollPc);
						if (SecureDatabaseAccess.DeleteOneSecureRecord(recordId))
						{
							ddpmsInstance.RemoveRecord(recordId);
						}
						else
						{
							FragmentTransaction transaction = FragmentManager.BeginTransaction();
							var errorDialog = new DdpErrorHandler(Resource.String.fatal_err, AppErrorState.Enroll, Activity, DdpErrorType.ErrorWarning);
							errorDialog.Show(transaction, "Database Access Error");
						}
					}

					DroidActiveSession appActiveSession = DroidActiveSession.Instance;
					DBKeyProtection.DBKeyProtection DBKey = DBKeyProtection.DBKeyProtection.Instance();

					// The app-level security flag mirrors the current database key security level.
					if (DBKey.GetCurrentSecurity() == SecurityLevel.SecLevelApp)
					{
						appActiveSession.SetAppLevelSecurity(true);
					}
					else
					{
						appActiveSession.SetAppLevelSecurity(false);
					}

					// Database enrolling here.
					if (!SecureDatabaseAccess.EnrollNewPCdata(EnrollActivity.NewEnrollPc, ddpmsInstance.PcIndex))
					{
						FragmentTransaction transaction = FragmentManager.BeginTransaction();
						var errorDialog = new DdpErrorHandler(Resource.String.fatal_err, AppErrorState.Enroll, Activity, DdpErrorType.ErrorWarning);
						errorDialog.Show(transaction, "Enrollment New PC Error");
					}
					else
					{
						// Storing the seed name and the pc index globally
						ddpmsInstance.AddRecord(ddpmsInstance.PcIndex, EnrollActivity.NewEnrollPc.PCfriendlyName);

						// Storing the seed name and the pc index locally
						InitData.LastSelectedId = ddpmsInstance.PcIndex;  // This information can be used for selecting the last selected enrolled PC.

						if (InitData.StoreInitData())
						{
							// This Index can be used to select the last seed which were enrolled 
							ddpmsInstance.IncrementPcIndex();

							// The PIN policy is read before NewEnrollPc is cleared, because it is
							// needed afterwards.
							bool isPinEnabled = EnrollActivity.NewEnrollPc.PinPolicy;
							//set the enrolled pc to null.
							EnrollActivity.NewEnrollPc = null;


							// Special handling for PIN enabled provisioning on older Android versions
							if (isPinEnabled == true)
							{
								int currentOSVersion = DBKey.GetOSVersion();
								SecurityLevel secLevel = DBKey.GetCurrentSecurity();

								// With a PIN policy, phone security and an OS version below the
								// cutoff, the version alert is shown instead of the done screen.
								if (secLevel == SecurityLevel.SecLevelPhone && currentOSVersion < ddpmsInstance.AndroidCutOffVersion)
								{
									ShowVersionAlert();
								}
								else
								{
									ShowNextFragment();
								}
							}
							else
							{
								ShowNextFragment();
							}
						}
						else
						{
							FragmentTransaction transaction = FragmentManager.BeginTransaction();
							var errorDialog = new DdpErrorHandler(Resource.String.fatal_err, AppErrorState.Enroll, Activity);
							errorDialog.Show(transaction, "Enrollment New PC StoreInitData Error");
						}
					}
				}
			}
		}//UpdateDBnNextScreen

		public void ShowNextFragment()
		{
			EnrollManualEntryDoneFragment fragment = new EnrollManualEntryDoneFragment();

			// The pcname is the name stored: the re-enrolled PC's name, else the one in this
			// fragment's arguments.
			string pcName = EnrollActivity.ReEnrollPc ?? Arguments.GetString("pcname", string.Empty);

			Bundle args = new Bundle();
			args.PutString("pcname", pcName);
			fragment.Arguments = args;

			FragmentTransaction transaction = FragmentManager.BeginTransaction();
			transaction.Replace(Android.Resource.Id.Content, fragment);
			// Not added to the back stack: should not go back to verification
			// Commit the transaction
			transaction.Commit();

		} // ShowNextFragment

		public void ShowVersionAlert()
		{
			FragmentTransaction transaction = FragmentManager.BeginTransaction();
			var androidVersionAlert = new AndroidVersionAlert(Resource.String.usr_m_ptmstichallow, this);
			androidVersionAlert.Show(transaction, "Version alert");
		}

		public void ShowDialog()
		{
			FragmentTransaction transaction = FragmentManager.BeginTransaction();
			// The dialog shows verCode and finds this fragment again to call back into it.
			var enrollDialog = new MyAlertDialogFragment(Resource.String.enroll_verification_message, verCode);
			enrollDialog.Show(transaction, "Enroll Dialog");
		}

		private void AsynWork()
		{
			SecureKpAccess.SecResultCode checkResult = default(SecureKpAccess.SecResultCode);
			// Now we're ready to attempt to place the enrollment data
			// Try a PIN check
			if( !SecureKpAccess.IsDBAccessPossibleEnrollment( EnrollActivity.NewEnrollPc.PinPolicy, out checkResult ) && checkResult == SecureKpAccess.SecResultCode.AUTH_REQUIRED)
			{
				Intent intent = new Intent(Activity, typeof(PINEntryActivity));
				intent.PutExtra("fromref", (int)PinEntryCallingRef.EnrollActivityRef);

				StartActivityForResult(intent, 0);
			}
			else
			{
				if (checkResult == SecureKpAccess.SecResultCode.SEC_ERROR_ANDROID_KEYSTORE)
				{
					ddpmsInstance.AppGlobalError = ErrorCodes.GeneralAndroidErrKeyStoreIllegalState;
					FragmentTransaction transaction = FragmentManager.BeginTransaction();
					var errorDialog = new DdpErrorHandler(Resource.String.fatal_err, AppErrorState.Enroll, Activity);
					errorDialog.Cancelable = false;
					errorDialog.Show(transaction, "SEC_ERROR_ANDROID_KEYSTORE");
					AndHUD.Shared.Dismiss(null);
					return;
				}
				else if (checkResult == SecureKpAccess.SecResultCode.SEC_ERROR_CASE)
				{
					ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbKeyEnrollerror;
					FragmentTransaction transaction = FragmentManager.BeginTransaction();
					var errorDialog = new DdpErrorHandler(Resource.String.fatal_err, AppErrorState.Enroll, Activity);
					errorDialog.Show(transaction, "SecResultCode.SEC_ERROR_CASE Error");
					AndHUD.Shared.Dismiss(null);
					return;
				}
				else
				{
					UpdateDBnNextScreen();
				}
			}

			//Set an applevel variable, the variable value will be changed when getmobilesecuritylevel is 
			//changed to otherstate and this variable is used to decide the launching of app
			DroidActiveSession appActiveSession = DroidActiveSession.Instance;
			DBKeyProtection.DBKeyProtection DBKey = DBKeyProtection.DBKeyProtection.Instance();

			if (DBKey.GetCurrentSecurity() == SecurityLevel.SecLevelApp)
			{
				appActiveSession.SetAppLevelSecurity(true);
			}
			else
			{
				appActiveSession.SetAppLevelSecurity(false);
			}

			// The early error returns above dismiss the HUD themselves.
			AndHUD.Shared.Dismiss(null);
		} //AsynWork

	}//----- End Fragment - Manual Verification ----------------------------------\
}//----- End namespace Torritix.SeltaRen.DroidApp ----------------------------------\
