using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using Torritix.SeltaRen.SecureDatabase;
using Torritix.SeltaRen.Core.OTP;
using Torritix.SeltaRen.PortableLib;
using Torritix.SeltaRen.Core.MMMLib;
using Timer = System.Timers.Timer;
using SecResultCode = Torritix.SeltaRen.Core.MMMLib.SecureKpAccess.SecResultCode;


namespace Torritix.SeltaRen.DroidApp
{

	public class HomePageFragment : Fragment
	{
		Button refreshOTPBtn;
		TextView PcNameText;
		TextView ModelText;
		TextView OtpInfoText;

		UserPcInfo PcInfo;

		bool afterFirstOTPgeneration;
		SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;

		Timer delayOTPtimer = new Timer ();


		//Factory method

		public static HomePageFragment newInstance (int position)
		{
			var homePageFragment = new HomePageFragment { Arguments = new Bundle () };
			// The index is kept in Arguments so it is still there when the fragment is recreated;
			// PcIndex returns 0 if it is missing.
			homePageFragment.Arguments.PutInt ("pcindex", position);    // position means arg: "pcindex"
			return homePageFragment;
		}


		public int PcIndex {
			get { return Arguments.GetInt ("pcindex", 0); }
		}


		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

		}


		public override void  OnResume ()
		{
			base.OnResume ();

			// this is to handle the case when the device remains in portrait mode, and the user rotates the screen.
			// DO NOT add code that will always create a second HomeActivity.  Creates a stack
			if (PcInfo != null) {
				Activity.SetTitle (Resource.String.com_app_name);
			} else {
				// if we are nav'ing to the HomeScreenWithMenuActivity from either PC status or home_page, must set PPH, PPB .
				Activity.Finish ();
				var myIntent = new Intent ();
				myIntent.SetClass (Activity, typeof(HomeScreenWithMenuActivity));
				StartActivity (myIntent);
			}



		}

		//Return inflated custom UI view. 
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

			int CurrentIndex = PcIndex;
			if (container == null) {
				// Currently in a layout without a container, so no reason to create our view.
				return null;
			}

			var museofont = Typeface.CreateFromAsset (Activity.Assets, "MuseoSansForTorritix-300.otf"); 

			View view = inflater.Inflate (Resource.Layout.home_page, container, false); 

			HomeScreenWithMenuActivity.NeedShortOptionMenu = false;
			Activity.InvalidateOptionsMenu ();

			PcNameText = view.FindViewById<TextView> (Resource.Id.home_page_pc_name);
			ModelText = view.FindViewById<TextView> (Resource.Id.home_page_pc_value);
			OtpInfoText = view.FindViewById <TextView> (Resource.Id.pg2DisplayNote);
			refreshOTPBtn = view.FindViewById <Button> (Resource.Id.pg2OTPvalue);

			PcNameText.Typeface = museofont;
			ModelText.Typeface = museofont;
			OtpInfoText.Typeface = museofont;
			refreshOTPBtn.SetTypeface (museofont, TypefaceStyle.Normal);

			// Need to check security locker
			SecResultCode sec = default (SecResultCode);

			// A PIN challenge opens PIN entry, "fromref" HomeScreenActivityRef, and skips loading. An
			// error case shows an error and returns early, so the button setup below is skipped.
			bool res = SecureKpAccess.IsDBAccessPossibleNormalOp (out sec);
			if (!res && sec == SecResultCode.AUTH_REQUIRED) {
				var intent = new Intent (Activity, typeof(PINEntryActivity));
				intent.PutExtra ("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
				StartActivityForResult (intent, 0);
			} else if (sec == SecResultCode.SEC_ERROR_CASE) {
				ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbKeyNormalOperror;
				FragmentTransaction transaction = FragmentManager.BeginTransaction ();
				var newFragment = new DdpErrorHandler (Resource.String.errProcess, AppErrorState.Generic, Activity);
				newFragment.Show (transaction, "SecResultCode.SEC_ERROR_CASE Error");
				return view;
			} else { //Response: good.
				// Fills PcInfo; the click handlers are attached only when the data loads.
				res = SecureDatabaseAccess.RetrievePCdata (CurrentIndex, out PcInfo);
				if (!res) {
					FragmentTransaction transaction = FragmentManager.BeginTransaction ();
					var newFragment = new DdpErrorHandler (Resource.String.errProcess, AppErrorState.Generic, Activity);
					newFragment.Show (transaction, "DB RetrievePCdata Error");
				} else {
					// Setup visuals for user
					PcNameText.Text = PcInfo.PCfriendlyName;
					// If no model; no worries (2015-08-06)
					if (!String.IsNullOrEmpty (PcInfo.PcModelName))
						ModelText.SetText (PcInfo.PcModelName, TextView.BufferType.Normal);

					refreshOTPBtn.Touch += delegate(object sender, View.TouchEventArgs e) { 
						if (e.Event.Action == MotionEventActions.Down) {
						refreshOTPBtn.SetTextColor (HomeScreenWithMenuActivity.ddpIntToColor (Activity, Resource.Color.com_text_selected_link));
						refreshOTPBtn.SetBackgroundResource (Resource.Drawable.ddpmbright_button);
						}
						// Not handling the touch lets the normal click still fire after the colour
						// change.
						e.Handled = false;
					};
					refreshOTPBtn.Click += delegate { 
						// Setup after we touch OtpBtn  
						refreshOTPBtn.SetTextColor (HomeScreenWithMenuActivity.ddpIntToColor (Activity, Resource.Color.ddpm_green));
						refreshOTPBtn.SetBackgroundResource (Resource.Drawable.ddpmbutton_background_selected);
					RefreshOTPForCurrentPC (CurrentIndex);
					};
				}
			}

		

			//Setup prior to showing a user there May be an OTP; 
			refreshOTPBtn.SetTextColor (HomeScreenWithMenuActivity.ddpIntToColor (Activity, Resource.Color.ddpm_green));
			refreshOTPBtn.SetTextSize (ComplexUnitType.Sp, 16);
			refreshOTPBtn.SetBackgroundResource (Resource.Drawable.ddpmbutton_background_selected);
			refreshOTPBtn.SetText (GetString (Resource.String.hp_btn_gen_otp), TextView.BufferType.Normal);
			OtpInfoText.SetText (GetString (Resource.String.ddpm_text_refresh_otp), TextView.BufferType.Normal);
			
			// Make sure we're cooled down for next 
			delayOTPtimer.Stop ();
			afterFirstOTPgeneration = false;

			return view;
		}

		//Lifecycle Methods  
		public override void OnPause ()
		{
			// Code analysis reported possible memory leak
			base.OnPause ();

			// Stops any running cooldown on pause; since the button is enabled again below,
			// leaving the page clears the cooldown.
			if (delayOTPtimer != null) {
				if (delayOTPtimer.Enabled) {
					delayOTPtimer.Stop ();
				}
			} else {
				delayOTPtimer = new Timer ();
				delayOTPtimer.Stop ();
			}

			try {
				afterFirstOTPgeneration = false;
				refreshOTPBtn.Enabled = true;

				refreshOTPBtn.SetTextColor (HomeScreenWithMenuActivity.ddpIntToColor (Activity, Resource.Color.ddpm_green));
				refreshOTPBtn.SetTextSize (ComplexUnitType.Sp, 16);
				refreshOTPBtn.SetBackgroundResource (Resource.Drawable.ddpmbutton_background_selected);
				refreshOTPBtn.SetText (GetString (Resource.String.hp_btn_gen_otp), TextView.BufferType.Normal);
				OtpInfoText.SetText (GetString (Resource.String.ddpm_text_refresh_otp), TextView.BufferType.Normal);

			} catch (NullReferenceException e) {
				Console.WriteLine ("Null reference exception handled; view must have been GC-ed and we hope to be recreated");
				Console.WriteLine (e.Message);
			}

		}

		void RefreshOTPForCurrentPC (int currentIndex)
		{
			//Ensure!! OtpBtn cooldown is over.
			if (!delayOTPtimer.Enabled) {
				// Populate the UI
				var results = new UserOtpInfo (); 

			

				bool success = SecureDatabaseAccess.ProcessOTPdata (currentIndex, out results);   // arg0 = pindex


				if (!success) {
					refreshOTPBtn.SetTextSize (ComplexUnitType.Sp, 16);
					refreshOTPBtn.SetText (Resources.GetString (Resource.String.errNoToken), TextView.BufferType.Normal);
					FragmentTransaction transaction = FragmentManager.BeginTransaction ();
					var newFragment = new DdpErrorHandler (Resource.String.errProcess, AppErrorState.Generic, Activity, DdpErrorType.ErrorWarning);
					newFragment.Show (transaction, "DB ProcessOTPdata Error");
				} else {
					HOTP hotp = new HOTP (results.OtpSeedArray);
					// OtpCounter is lowered by OtpStep before use, so the code is made from the
					// reduced counter. For example counter 100 and step 1 give hotp.at(99).
					var otp = hotp.at (results.OtpCounter-= results.OtpStep);   // sets the ready for next visit
					refreshOTPBtn.SetTextSize (ComplexUnitType.Sp, 28);

					refreshOTPBtn.SetText (otp.ToString ().truncRight (results.OtpLen), TextView.BufferType.Normal);
					OtpInfoText.SetText (GetString (Resource.String.ddpm_text_press_otp), TextView.BufferType.Normal);
					// define delay after OTP is displayed to user.
					if (afterFirstOTPgeneration) {
						refreshOTPBtn.Enabled = false;
						refreshOTPBtn.SetTextColor (HomeScreenWithMenuActivity.ddpIntToColor (Activity, Resource.Color.ddpm_light_grey));
						refreshOTPBtn.SetBackgroundResource (Resource.Drawable.ddpmdark_button);
						delayOTPtimer.Interval = 30000;
						delayOTPtimer.AutoReset = false;
						// The handler of an earlier cooldown is taken off first, so each expiry
						// runs OnTimeEvent once.
						delayOTPtimer.Elapsed -= new System.Timers.ElapsedEventHandler (OnTimeEvent);
						delayOTPtimer.Elapsed += new System.Timers.ElapsedEventHandler (OnTimeEvent);
						delayOTPtimer.Start ();
					} else {
						afterFirstOTPgeneration = true;
					}
				}
			}
		}

		// should occur on a new Thread
		void OnTimeEvent (object sender, System.Timers.ElapsedEventArgs e)
		{
			// Elapsed runs on a pool thread, and the views may only be changed on the UI thread,
			// so the work is handed to RunOnUiThread.
			delayOTPtimer.Stop ();
			System.Threading.ThreadPool.QueueUserWorkItem (o => createUIthreadAfterExpiredTimer ());
		}

		// here runOnUiThread
		void createUIthreadAfterExpiredTimer ()
		{      
			Activity.RunOnUiThread (() => {
				refreshOTPBtn.Enabled = true;
				refreshOTPBtn.SetTextColor (HomeScreenWithMenuActivity.ddpIntToColor (Activity, Resource.Color.ddpm_green));
				refreshOTPBtn.SetBackgroundResource (Resource.Drawable.ddpmbutton_background_selected);
			});
		}
	}  
}  
