/*
 * Collects a pairing code typed across six boxes, shows the phone's mobile code, and turns both
 * into a new PC record that the verification fragment reads next. OnCreateView fills the static
 * box array and then attaches a text watcher and key listener to every box. These nested classes
 * read that shared array to move focus forward when a box reaches the group size and back when a
 * box is emptied or deleted from its start. Pairing can start from the button or from the
 * keyboard's Done action. Either way, PerformPairing checks the total length, decodes the
 * provisioning data into EnrollActivity.NewEnrollPc, and replaces this fragment with the
 * verification fragment.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.OS;
using Android.Text;
using Android.Graphics;
using Android.Content.PM;
using Android.Runtime;
using Torritix.Client.SecurityTools.OTP;
using Torritix.SeltaRen.Core.MMMLib;
using Torritix.SeltaRen.Core.OTP;
using Torritix.SeltaRen.PortableLib;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.SecureDatabase;
using AndroidHUD;

namespace Torritix.SeltaRen.DroidApp
{
	//----- Begin Fragment - Manual Entry ----------------------------------\
	public class EnrollManualEntryFragment : Fragment
	{
		/// <summary>
		/// Static so the nested watcher and key listener classes can reach all six boxes. Each
		/// OnCreateView overwrites the entries, so they always refer to the most recently inflated
		/// view; OnDestroy clears them while they are still this fragment's.
		/// </summary>
		private static ManualEditText[] pairingCodeEditTexts = new ManualEditText[6];

		/// <summary>
		/// Root of the inflated layout; OnDestroy looks up the first box in it to tell whether the
		/// static array still holds this fragment's views.
		/// </summary>
		Android.Views.View frag;
		private Button pairDevicesButton;
		/// <summary>
		/// Captured when the fragment is constructed; supplies MobileCode, the expected code
		/// lengths and PcIndex.
		/// </summary>
		private SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;

		/// <summary>
		/// The watcher and listener objects are kept per box, index for index with
		/// pairingCodeEditTexts.
		/// </summary>
		private ManualEntryTextWatcher[] etWatchers = new ManualEntryTextWatcher[6];
		private ManualEntryKeyListener[] keyListeners = new ManualEntryKeyListener[6];

		public EnrollManualEntryFragment()
		{
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Without a parent container there is nothing to show, so no view is built and the box
			// array is left as it was.
			if (container == null)
			{
				return null;
			}

			Typeface muse = Typeface.CreateFromAsset(Activity.Assets, "MuseoSansForTorritix-300.otf");

			// attachToRoot is false because the fragment manager adds the returned view to the
			// container itself.
			frag = inflater.Inflate(Resource.Layout.fragment_enroll_manual_entry, container, false);

			TextView manualEntryDescText = (TextView)frag.FindViewById(Resource.Id.manual_entry_desc);
			TextView pairingCodeText = (TextView)frag.FindViewById(Resource.Id.pairing_code);
			TextView pairingCodePcText = (TextView)frag.FindViewById(Resource.Id.pairing_code_pc);

			pairDevicesButton = (Button)frag.FindViewById(Resource.Id.pair_devices_button);

			pairingCodeEditTexts[0] = (ManualEditText)frag.FindViewById(Resource.Id.pairing_code_0a);
			pairingCodeEditTexts[1] = (ManualEditText)frag.FindViewById(Resource.Id.pairing_code_0b);
			pairingCodeEditTexts[2] = (ManualEditText)frag.FindViewById(Resource.Id.pairing_code_0c);
			pairingCodeEditTexts[3] = (ManualEditText)frag.FindViewById(Resource.Id.pairing_code_0d);
			pairingCodeEditTexts[4] = (ManualEditText)frag.FindViewById(Resource.Id.pairing_code_0e);
			pairingCodeEditTexts[5] = (ManualEditText)frag.FindViewById(Resource.Id.pairing_code_0f);

			manualEntryDescText.Typeface = muse;
			pairingCodeText.Typeface = muse;
			pairingCodePcText.Typeface = muse;

			pairDevicesButton.SetTypeface(muse, TypefaceStyle.Normal);
			// Shows the same MobileCode that PerformPairing later decodes into the phone secret.
			pairingCodeText.SetText(ddpmsInstance.MobileCode, TextView.BufferType.Normal);

			pairDevicesButton.Click += (sender, e) =>
			{
				PerformPairing();
			};

			// The button starts in the inactive colour; the watcher on the last box and OnResume
			// switch it to active.
			pairDevicesButton.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.pair_devices_btn_inactive));

			for (int i = 0; i < pairingCodeEditTexts.Length; i++)
			{
				pairingCodeEditTexts[i].Typeface = muse;

				// The active colour is resolved once here and handed to each watcher, since the
				// watchers have no Activity of their own to resolve it.
				etWatchers[i] = new ManualEntryTextWatcher(pairingCodeEditTexts[i], pairDevicesButton, HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.pair_devices_btn_active));
				pairingCodeEditTexts[i].AddTextChangedListener(etWatchers[i]);
				keyListeners[i] = new ManualEntryKeyListener(Activity, pairingCodeEditTexts[i]);
				pairingCodeEditTexts[i].SetOnKeyListener(keyListeners[i]);

				// Finger lifted off Done button, so check if PairingCode is filled in
				pairingCodeEditTexts[i].EditorAction += pairingCode_HandleEditorAction;
			}
			// Initialize selected window and set focus
			pairingCodeEditTexts[0].RequestFocus();

			return frag;
		} // End OnCreateView.

		/// <summary>
		/// Recomputes the button colour from the current box contents, so the colour matches the
		/// boxes each time the fragment resumes, including when the back stack returns to it.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			// check that all boxes are filled
			string allInputs = string.Empty;
			for (int i = 0; i < pairingCodeEditTexts.Length; i++)
			{
				allInputs += pairingCodeEditTexts[i].Text;
			}

			// The boxes are joined before checking, so only their combined length counts, not
			// which box holds the characters.
			if (SeltaRenSingleton.Instance.pairingCodeLength == allInputs.Length) 
			{
				pairDevicesButton.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.pair_devices_btn_active));
			}
			else
			{
				pairDevicesButton.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.pair_devices_btn_inactive));
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// Comparing by reference with the view in this fragment's own layout keeps a later
			// instance's boxes from being cleared.
			if (frag != null && frag.FindViewById(Resource.Id.pairing_code_0a) == pairingCodeEditTexts[0])
			{
				Array.Clear(pairingCodeEditTexts, 0, pairingCodeEditTexts.Length);
			}
		}

		/// <summary>
		/// Runs for any editor action from any box; only Done with a complete code does anything.
		/// </summary>
		private void pairingCode_HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
		{
			// Left false unless pairing starts, so the system still applies its default handling
			// to the action.
			e.Handled = false;

			// Check that entered content is enough.
			// return true should close the keyboard.

			string allInputs = string.Empty;
			for (int i = 0; i < pairingCodeEditTexts.Length; i++) 
			{
				allInputs += pairingCodeEditTexts[i].Text;
			}

			// Both conditions must hold; pressing Done with a short code leaves Handled false, and
			// the keyboard is left alone.
			if (e.ActionId == ImeAction.Done && ddpmsInstance.pairingCodeLength == allInputs.Length)
			{
				// Turning off keyboard should be done by system!
				InputMethodManager imm = Activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
				if (imm != null)
				{
					// Asks the input method to toggle the soft keyboard before the screen is
					// replaced.
					imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.NotAlways);
				}

				PerformPairing();
				e.Handled = true;
			}
		} // End pairingCode_HandleEditorAction

		// Builds the phone secret from the mobile code and decodes the
		// provisioning data from the entered pairing code.
		private void PerformPairing()
		{
			string allInputs = string.Empty;
			for (int i = 0; i < pairingCodeEditTexts.Length; i++) 
			{
				allInputs += pairingCodeEditTexts[i].Text;
			}

			if (ddpmsInstance.pairingCodeLength == allInputs.Length)
			{
				try
				{ 
					// A mobile code that does not decode as a five-character secret throws
					// PhoneSecretException, which is caught below.
					IPhoneSecret phoneSecret = PhoneSecretFactory.DecodePhoneSecret(PhoneSecretSize.FiveCharacters, ddpmsInstance.MobileCode);
					// The decoded data is disposed when this block ends, so every value the record
					// needs is copied into NewEnrollPc inside it.
					using (IProvisioningData cData = ProvisioningDataFactory.DecodeProvisioningData(ProvisioningType.ManualProvisioning, phoneSecret, allInputs))
					{
						// Stored in a static on EnrollActivity; the verification fragment reads
						// the seed, counter, step and length from it to produce its code.
						EnrollActivity.NewEnrollPc = new SecureDatabase.PcRecord();
						EnrollActivity.NewEnrollPc.PinPolicy = cData.RequireMobilePasscode;
						EnrollActivity.NewEnrollPc.OtpLen = (int)cData.OTPLength;
						EnrollActivity.NewEnrollPc.ProvType = (int)ProvisioningType.ManualProvisioning;
						EnrollActivity.NewEnrollPc.OtpSeedArray = cData.SeedByteArray;
						EnrollActivity.NewEnrollPc.OtpCounter = cData.InitialCounter;
						EnrollActivity.NewEnrollPc.OtpStep = cData.Step;
						// For example, a PcIndex of 3 gives the name "Computer3", which is also
						// passed to the next fragment as "pcname".
						EnrollActivity.NewEnrollPc.PCfriendlyName = "Computer" + ddpmsInstance.PcIndex.ToString();  // will be set inside  verification fragment

						EnrollManualEntryVerificationFragment fragment = new EnrollManualEntryVerificationFragment();

						Bundle args = new Bundle();
						args.PutString("pcname", EnrollActivity.NewEnrollPc.PCfriendlyName);
						fragment.Arguments = args;

						FragmentTransaction transaction = FragmentManager.BeginTransaction();
						transaction.Replace(Android.Resource.Id.Content, fragment);
						// Because the transaction is on the back stack, going back restores this
						// fragment, and OnResume then recolours the button.
						transaction.AddToBackStack(null);

						// Commit the transaction
						transaction.Commit();
					}
				}
				catch (PhoneSecretException)
				{
					ShowErrAlert(Resource.String.enroll_err);
				}
				catch (BaseProvisioningException)
				{
					ShowErrAlert(Resource.String.enroll_err);
				}
				catch (Exception)
				{
					ShowErrAlert(Resource.String.enroll_err);
				}
			}
		} // End Pair

		private void ShowErrAlert(int ResStrId)
		{
			// Uses a single OK button whose handler does nothing, so pressing it just closes the
			// dialog.
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity)
				.SetIcon(Resource.Drawable.ic_alert)
				.SetMessage(Resources.GetString(ResStrId)) // Resource.String.enroll_err
				.SetPositiveButton(Android.Resource.String.Ok, (sender, e) => DoAlertOkClick());

			builder.Create();
			builder.Show();
		}

		public void DoAlertOkClick()
		{
		}

		//************** - ManualEntryTextWatcher Class - **************
		private class ManualEntryTextWatcher : Java.Lang.Object, Android.Text.ITextWatcher
		{
			EditText et;
			Button pairButton;
			Android.Graphics.Color activeColor;

			public ManualEntryTextWatcher(EditText input, Button pair, Android.Graphics.Color actcolor)
			{
				et = input;
				pairButton = pair;
				activeColor = actcolor;
			}

			void Android.Text.ITextWatcher.BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
			{
			}

			/// <summary>
			/// Runs after every edit and checks only the box it watches: reaching
			/// pairingCodeGroupedSize moves focus forward, and becoming empty moves it back, with
			/// lengths in between left alone. For example, typing the last allowed character into
			/// pairing_code_0c moves focus to index 3.
			/// </summary>
			void Android.Text.ITextWatcher.AfterTextChanged(IEditable s)
			{
				string inputTxt = et.Text;
				if (SeltaRenSingleton.Instance.pairingCodeGroupedSize == inputTxt.Length)
				{
					switch (et.Id)
					{
						// Reads the static array, so the boxes it moves between are the ones from
						// the most recent OnCreateView.
						case Resource.Id.pairing_code_0a: pairingCodeEditTexts[1].RequestFocus(); break;
						case Resource.Id.pairing_code_0b: pairingCodeEditTexts[2].RequestFocus(); break;
						case Resource.Id.pairing_code_0c: pairingCodeEditTexts[3].RequestFocus(); break;
						case Resource.Id.pairing_code_0d: pairingCodeEditTexts[4].RequestFocus(); break;
						case Resource.Id.pairing_code_0e: pairingCodeEditTexts[5].RequestFocus(); break;
						// Filling the last box is the only place the watcher turns the button
						// active, and it moves focus onto the button.
						case Resource.Id.pairing_code_0f: 
							pairButton.SetBackgroundColor(activeColor);
							pairButton.RequestFocus(); 
							break;
					}
				}
				else if (0 == inputTxt.Length)
				{
					switch (et.Id)
					{
						// The first box has no previous box, so it keeps focus and its cursor goes
						// to the end.
						case Resource.Id.pairing_code_0a:
							{
								pairingCodeEditTexts[0].RequestFocus();
								pairingCodeEditTexts[0].SetSelection(pairingCodeEditTexts[0].Text.Length);
								break;
							}
						// Emptying a box moves focus to the previous box, with the cursor at the
						// end of its text so the next delete continues there.
						case Resource.Id.pairing_code_0b:
							{
								pairingCodeEditTexts[0].RequestFocus();
								pairingCodeEditTexts[0].SetSelection(pairingCodeEditTexts[0].Text.Length);
								break;
							}
						case Resource.Id.pairing_code_0c:
							{
								pairingCodeEditTexts[1].RequestFocus();
								pairingCodeEditTexts[1].SetSelection(pairingCodeEditTexts[1].Text.Length);
								break;
							}
						case Resource.Id.pairing_code_0d:
							{
								pairingCodeEditTexts[2].RequestFocus();
								pairingCodeEditTexts[2].SetSelection(pairingCodeEditTexts[2].Text.Length);
								break;
							}
						case Resource.Id.pairing_code_0e:
							{
								pairingCodeEditTexts[3].RequestFocus();
								pairingCodeEditTexts[3].SetSelection(pairingCodeEditTexts[3].Text.Length);
								break;
							}
						case Resource.Id.pairing_code_0f:
							{
								pairingCodeEditTexts[4].RequestFocus();
								pairingCodeEditTexts[4].SetSelection(pairingCodeEditTexts[4].Text.Length);
								break;
							}
					}
				}
			}

			void Android.Text.ITextWatcher.OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
			{
			}
		}// End class ManualEntryTextWatcher

		public class ManualEntryKeyListener : Java.Lang.Object, Android.Views.View.IOnKeyListener
		{
			EditText et;
			public ManualEntryKeyListener(Activity activity, EditText eText)
			{
				et = eText;
			}

			/// <summary>
			/// Handles Delete and Enter key events only; other keys return false and are passed on
			/// to the box.
			/// </summary>
			bool View.IOnKeyListener.OnKey(View v, Keycode keyCode, KeyEvent e)
			{
				bool ret = false;
				// If the event is on the "delete" or "enter" button
				if ((keyCode == Keycode.Del) || (keyCode == Keycode.Enter))
				{
					// Delete and Enter are both marked as consumed at first, so their key-up
					// events and any non-down action stop here.
					ret = true;
					if (e.Action == KeyEventActions.Down)
					{
						if (keyCode == Keycode.Del)
						{
							string inputTxt = et.Text;
							// On Delete key-down the result is reset to false, so the box still
							// applies its own delete after any focus change below.
							ret = false;
							// If the text box we're  processing had no text
							if (0 == inputTxt.Length)
							{
								// An empty box sends focus to the previous box, which lets
								// repeated Delete presses walk back through the boxes.
								switch (et.Id)
								{
									case Resource.Id.pairing_code_0a:
										{
											pairingCodeEditTexts[0].RequestFocus();
											pairingCodeEditTexts[0].SetSelection(pairingCodeEditTexts[0].Text.Length);
											break;
										}

									case Resource.Id.pairing_code_0b:
										{
											pairingCodeEditTexts[0].RequestFocus();
											pairingCodeEditTexts[0].SetSelection(pairingCodeEditTexts[0].Text.Length);
											break;
										}

									case Resource.Id.pairing_code_0c:
										{
											pairingCodeEditTexts[1].RequestFocus();
											pairingCodeEditTexts[1].SetSelection(pairingCodeEditTexts[1].Text.Length);
											break;
										}

									case Resource.Id.pairing_code_0d:
										{
											pairingCodeEditTexts[2].RequestFocus();
											pairingCodeEditTexts[2].SetSelection(pairingCodeEditTexts[2].Text.Length);
											break;
										}

									case Resource.Id.pairing_code_0e:
										{
											pairingCodeEditTexts[3].RequestFocus();
											pairingCodeEditTexts[3].SetSelection(pairingCodeEditTexts[3].Text.Length);
											break;
										}

									case Resource.Id.pairing_code_0f:
										{
											pairingCodeEditTexts[4].RequestFocus();
											pairingCodeEditTexts[4].SetSelection(pairingCodeEditTexts[4].Text.Length);
											break;
										}
								}
							}
							else if (SeltaRenSingleton.Instance.pairingCodeGroupedSize > inputTxt.Length)
							{
								switch (et.Id)
								{
									case Resource.Id.pairing_code_0a:
										{
											// A full box is not matched by either branch, so
											// Delete in it only removes a character.
											if (pairingCodeEditTexts[0].SelectionStart == 0)
											{
												pairingCodeEditTexts[0].RequestFocus();
												pairingCodeEditTexts[0].SetSelection(pairingCodeEditTexts[0].Text.Length);
											}
											break;
										}

									case Resource.Id.pairing_code_0b:
										{
											if (pairingCodeEditTexts[1].SelectionStart == 0)
											{
												pairingCodeEditTexts[0].RequestFocus();
												pairingCodeEditTexts[0].SetSelection(pairingCodeEditTexts[0].Text.Length);
											}
											break;
										}

									case Resource.Id.pairing_code_0c:
										{
											if (pairingCodeEditTexts[2].SelectionStart == 0)
											{
												pairingCodeEditTexts[1].RequestFocus();
												pairingCodeEditTexts[1].SetSelection(pairingCodeEditTexts[1].Text.Length);
											}
											break;
										}


									case Resource.Id.pairing_code_0d:
										{
											if (pairingCodeEditTexts[3].SelectionStart == 0)
											{
												pairingCodeEditTexts[2].RequestFocus();
												pairingCodeEditTexts[2].SetSelection(pairingCodeEditTexts[2].Text.Length);
											}
											break;
										}

									case Resource.Id.pairing_code_0e:
										{
											if (pairingCodeEditTexts[4].SelectionStart == 0)
											{
												pairingCodeEditTexts[3].RequestFocus();
												pairingCodeEditTexts[3].SetSelection(pairingCodeEditTexts[3].Text.Length);
											}
											break;
										}

									case Resource.Id.pairing_code_0f:
										{
											if (pairingCodeEditTexts[5].SelectionStart == 0)
											{
												pairingCodeEditTexts[4].RequestFocus();
												pairingCodeEditTexts[4].SetSelection(pairingCodeEditTexts[4].Text.Length);
											}
											break;
										}
								}
							}
						}

						// Enter on key-down drops focus from the box and stays consumed, so it
						// starts no pairing; pairing comes from the Done action or the button.
						if (keyCode == Keycode.Enter)
						{
							et.ClearFocus();
						}
					}
				}
				return ret;
			}
		}// End class ManualEntryKeyListener
	} //----- End Fragment - Manual Entry ----------------------------------\
} //----- End namespace Torritix.SeltaRen.DroidApp ----------------------------------\
