using System;
using System.Text;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Torritix.Client.SecurityTools.OTP;
using Torritix.SeltaRen.PortableLib;
using ZXing.Mobile;
using ZXing.QrCode;
using ZXing;
using Torritix.SeltaRen.SecureDatabase;
using Android.Text.Style;
using Android.Text;
using System.Timers;
using Android.Text.Method;
using Android.Graphics;


namespace Torritix.SeltaRen.DroidApp
{
	/// <summary>
	/// First enrollment page: shows a new phone secret, then scans the computer's QR code or
	/// switches to manual entry.
	/// </summary>
	public class EnrollPg1Fragment : Fragment, IDialogInterfaceOnDismissListener
	{


		Context context;
		MobileBarcodeScanner scanner;
		MobileBarcodeScanningOptions scanOptions;
		bool launchManualEntry;
		FragmentManager fm;

		SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;
		/// <summary>
		/// Span that forwards a tap on its text to the Click action; nothing happens while Click is
		/// unset.
		/// </summary>
		private class MyClickableSpan : ClickableSpan
		{
			public System.Action<View> Click;

			public override void OnClick (View widget)
			{

				if (Click != null)
					Click (widget);
			}
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		//Return inflated custom UI view. Null value unless container not null!
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (container == null) {
				// We have different layouts, and in one of them this fragment's containing frame doesn't exist. The fragment may still be created from its saved state, but there is no reason to try to create its view hierarchy because it isn't displayed. Note this isn't
				// needed -- we could just run the code below, where we would create and return the view hierarchy; it would just never be used.
				return null;
			}




			context = Activity;
			var museofont = Typeface.CreateFromAsset (Activity.Assets, "MuseoSansForTorritix-300.otf");

			View view = inflater.Inflate (Resource.Layout.enrollPg1, container, false); 

			var pairHeader = view.FindViewById<TextView> (Resource.Id.enrollPg1PairHeader);
			var pairCode = view.FindViewById<TextView> (Resource.Id.enrollPg1PairValue);
			var otherUser = view.FindViewById<TextView> (Resource.Id.enrollPg1EnterInfo);
			var manEntry = view.FindViewById<Button> (Resource.Id.enrollPg1entry);

			pairHeader.Typeface = museofont;
			pairCode.Typeface = museofont;
			otherUser.Typeface = museofont;
			manEntry.SetTypeface (museofont, TypefaceStyle.Normal);

			// The secret is stored on the singleton because the scan handler later decodes it from
			// MobileCode, and both must use FiveCharacters.
			bool use7digits = false;
			IPhoneSecret phoneSecret = PhoneSecretFactory.GeneratePhoneSecret (PhoneSecretSize.FiveCharacters, use7digits);
			var mobilecode = phoneSecret.PhoneSecret;
			pairCode.SetText (mobilecode, TextView.BufferType.Normal);
			ddpmsInstance.MobileCode = mobilecode;


			// This headless state fragment is added by tag so Nav2Verify can find it and post
			// messages to its Handler; a recreated view keeps the one already added.
			Fragment fragment = new QrcodeScanStateFragment ();

			fm = Activity.FragmentManager;
			if (fm.FindFragmentByTag (QrcodeScanStateFragment.TagConstant) == null) {
				FragmentTransaction transaction = fm.BeginTransaction ();
				transaction.Add (fragment, QrcodeScanStateFragment.TagConstant);

				transaction.Commit ();
			}

			manEntry.Click += async delegate {
				scanOptions = new MobileBarcodeScanningOptions ();
				scanOptions.AutoRotate = false;
				scanner = new MobileBarcodeScanner ();
				scanner.UseCustomOverlay = true;

				View customView = LayoutInflater.FromContext (context).Inflate (Resource.Layout.scanBarcodePs, null);
				TextView footer1 = customView.FindViewById<TextView> (Resource.Id.scanbarcode_text1);
				TextView footer2 = customView.FindViewById<TextView> (Resource.Id.scanbarcode_text2);
				TextView footer3 = customView.FindViewById<TextView> (Resource.Id.scanbarcode_text3);
				TextView footer4 = customView.FindViewById<TextView> (Resource.Id.scanbarcodePhoneSecret);
				TextView footer5 = customView.FindViewById<TextView> (Resource.Id.scanbarcodeClickHere);
				footer1.Typeface = museofont;
				footer2.Typeface = museofont;
				footer3.Typeface = museofont;
				footer4.Typeface = museofont;
				footer5.Typeface = museofont;

				// String concatenation download token (pieces in different color)
				string label = context.Resources.GetString (Resource.String.com_manualenroll);
				// Two spaces separate the label and the code; the second colour span starts at
				// label.Length + 1, one space after the label, so it also covers the second space
				// and the code.
				var labelAndCode = new SpannableString (String.Concat (label, "  ", ddpmsInstance.MobileCode));
				labelAndCode.SetSpan (new ForegroundColorSpan (HomeScreenWithMenuActivity.ddpIntToColor (context, Resource.Color.ddpmdark_green)), 0, label.Length, SpanTypes.ExclusiveExclusive);
				labelAndCode.SetSpan (new ForegroundColorSpan (HomeScreenWithMenuActivity.ddpIntToColor (context, Resource.Color.ddpm_green)), label.Length + 1, labelAndCode.Length (), SpanTypes.ExclusiveExclusive);
				footer4.TextFormatted = labelAndCode;


				// Underlined text +  Handling of the link
				var hyperLink = new MyClickableSpan ();
				hyperLink.Click += v => {
					PrepForManualEntry ();
				};
				var linkText = new SpannableString (context.Resources.GetString (Resource.String.com_scanner_text_enroll));
				linkText.SetSpan (hyperLink, 0, linkText.Length (), SpanTypes.ExclusiveExclusive);
				linkText.SetSpan (new ForegroundColorSpan (HomeScreenWithMenuActivity.ddpIntToColor (context, Resource.Color.ddpm_green)), 0, linkText.Length (), SpanTypes.ExclusiveExclusive);

				footer5.TextFormatted = linkText;
				footer5.PaintFlags |= PaintFlags.UnderlineText;
				footer5.MovementMethod = LinkMovementMethod.Instance;

				scanner.CustomOverlay = customView;
				var enrollActivity = (EnrollActivity)context;
				enrollActivity.WaitQrState = true;
				// fm is replaced with this fragment's own FragmentManager before the await, so the
				// scan result is routed through it.
				fm = FragmentManager;
				var result = await scanner.Scan (scanOptions);
				HandleScanResult (result); 
			};  

			return view;
		}

		public override void OnResume ()
		{
			base.OnResume ();
			// The flag is cleared before navigating so a later resume does not open manual entry a
			// second time.
			if (launchManualEntry) {
				launchManualEntry = false;
				NavToManualEntry ();
			}
		}



		//////////////////////////////////////////// User handling of onDismiss
		async void IDialogInterfaceOnDismissListener.OnDismiss (IDialogInterface dialog)
		{
			// When a dialog this fragment listens to is dismissed, scanning starts again with the
			// same options as before.
			ZXing.Result result = await scanner.Scan (scanOptions);
			HandleScanResult (result);
		}

		///////////////////////////////////////////// ZXing Result handler
		private void HandleScanResult (ZXing.Result result)
		{
			// A null result or empty text, as when the scan is cancelled, is ignored without any
			// message.
			if (result != null && !string.IsNullOrEmpty (result.Text)) {

				var msg = result.Text;
				PerformPairingQrCode (msg);

			} else {
				return;
		}
		}

		// Perform the pairing with the PC.  We do this by paramizing our singleton.
		private void PerformPairingQrCode (String QrCode)
		{
			// create the PhoneSecret object 
			try {
				// The phone secret is decoded from the code shown on screen; a bad value throws
				// PhoneSecretException and is reported as an invalid QR code.
				var localPhoneSecret = PhoneSecretFactory.DecodePhoneSecret (PhoneSecretSize.FiveCharacters, ddpmsInstance.MobileCode);

				// parse our totp qr code
				string[] qrData = QrCode.Split (';');

				using (IProvisioningData localProData = ProvisioningDataFactory.DecodeProvisioningData (
					                                       ProvisioningType.DigitalProvisioning, localPhoneSecret, qrData [0])) {
					EnrollActivity.NewEnrollPc = new PcRecord ();
					EnrollActivity.NewEnrollPc.PinPolicy = localProData.RequireMobilePasscode;
					EnrollActivity.NewEnrollPc.OtpLen = (int)localProData.OTPLength;
					EnrollActivity.NewEnrollPc.ProvType = (int)ProvisioningType.DigitalProvisioning;
					EnrollActivity.NewEnrollPc.OtpSeedArray = localProData.SeedByteArray;
					EnrollActivity.NewEnrollPc.OtpCounter = localProData.InitialCounter;
					EnrollActivity.NewEnrollPc.OtpStep = localProData.Step;

					// Default name is "Computer" plus the singleton's PcIndex, for example
					// "Computer2" when PcIndex is 2.
					EnrollActivity.NewEnrollPc.PCfriendlyName = "Computer" + ddpmsInstance.PcIndex;
					if (qrData.Length > 1) {
						var mmd = new MobileModelData (qrData [1]);
						EnrollActivity.NewEnrollPc.PcModelName = mmd.Model;
					}
					Nav2Verify (EnrollActivity.NewEnrollPc.PCfriendlyName, QrCodeHandler.Msg.ShowVerificationPage, fm);
					// The scanner is cancelled only after the verify message is sent; on a
					// PhoneSecretException or another general exception it is left open.
					scanner.Cancel ();
				}

			} catch (PhoneSecretException) {
				Nav2Verify (Resources.GetString (Resource.String.errInvQrCode), QrCodeHandler.Msg.ShowScanErrorDlg, fm);
			} catch (BaseProvisioningException) {
				scanner.Cancel ();   // closes webcam view to display DP/EP Mobile App
				Nav2Verify (Resources.GetString (Resource.String.errInvQrCode), QrCodeHandler.Msg.ShowScanErrorDlg, fm);
			} catch (System.Exception) {
				Nav2Verify (Resources.GetString (Resource.String.errInvQrCode), QrCodeHandler.Msg.ShowScanErrorDlg, fm);
			}
		}


		void Nav2Verify (string msg, QrCodeHandler.Msg msgtype, FragmentManager fm)
		{
			try {
				// If no manager was captured, it falls back to the hosting EnrollActivity's
				// manager.
				if (fm == null) {
					var enrollActivity = (EnrollActivity)context;
					fm = enrollActivity.GetFragmentManager ();
				}

				var queryFragment = (QrcodeScanStateFragment)fm.FindFragmentByTag (QrcodeScanStateFragment.TagConstant);
				// If the state fragment is not found, nothing is sent and the user sees nothing.
				if (queryFragment != null) {
					queryFragment.Handler.SendMessage (queryFragment.Handler.ObtainMessage ((int)msgtype, 0, 0, msg));
				}
			} catch (System.Exception e) {
				Log.Debug ("EnrollPgFragment", "{0} is caught.", new object [] { e });
				ddpmsInstance.AppGlobalError = ErrorCodes.EnrollQRException;
				FragmentTransaction transaction = FragmentManager.BeginTransaction ();
				var newFragment = new DdpErrorHandler (Resource.String.errEnrlmt, AppErrorState.Generic, Activity);
				newFragment.Show (transaction, "Enrollment with QR Scan Error");
			}
		}





		void NavToManualEntry ()
		{
			var manualEntryFragment = new EnrollManualEntryFragment ();

			FragmentTransaction transaction = FragmentManager.BeginTransaction ();
			transaction.Replace (Android.Resource.Id.Content, manualEntryFragment);
			transaction.AddToBackStack (null);
			transaction.Commit ();
		}



		void PrepForManualEntry ()
		{
			// The flag is acted on in OnResume, which runs after the scanner view has closed and
			// this fragment is showing again.
			scanner.Cancel (); // stop the scan before switching to manual entry
			launchManualEntry = true;
		}
	}
}
