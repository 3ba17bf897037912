/*
 * Holds two pieces. SplashActivity is the launcher: it picks the starting state and hands off to
 * the home screen. SplashFragment builds the five walkthrough pages of the pager in
 * SplashViewPagerActivity. A static goReverse flag, shared by every page, decides what the page
 * buttons do. While it is false, the buttons on pages 0 to 3 jump to the last page. Once the
 * page-change listener sets it on reaching page 4, rebuilt pages relabel their buttons and open
 * the home screen in CreatePinState. StartNext clears the flag.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Text.Method;
using Android.Widget;

using Torritix.SeltaRen.Core.MMMLib;
using Torritix.SeltaRen.PortableLib;

namespace Torritix.SeltaRen.DroidApp
{
    class SplashFragment : Android.Support.V4.App.Fragment
    {
        public SplashFragment()
        {
        }
        /// <summary>
        /// Static, so it is shared by every page and persists until StartNext clears it. Button
        /// labels only follow it when a page's view is rebuilt.
        /// </summary>
        private static bool goReverse = false;

        /// <summary>
        /// The position is kept in Arguments so a fragment recreated through the parameterless
        /// constructor still knows which page it is.
        /// </summary>
        public static SplashFragment newInstance(int position)
        {
            SplashFragment fragment = new SplashFragment();
            fragment.Arguments = new Bundle();
            
            fragment.Arguments.PutInt("pos", position);

            return fragment;
        }

        public int FragPosition
        {
            get
            {
                // A missing argument gives 0, which means the welcome page.
                return Arguments.GetInt("pos", 0);
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public static void setReverseScroll()
        {
            goReverse = true;
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            int position = this.FragPosition;
            Android.Views.View V = null;

            Typeface tf = Typeface.CreateFromAsset(Activity.Assets, "MuseoSansForTorritix-300.otf");

            // Positions 0 to 3 each inflate their own layout. Any other value, including 4, builds
            // the enroll-done page. Position 0 has no early return and ends at the final return
            // below.
            if(position==0)
            {
                V = inflater.Inflate(Resource.Layout.welcome_screen_fragment, container, false);
                V.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.splash_screen_backgroundcolor));
                Button welcomenextbtn = V.FindViewById<Button>(Resource.Id.welcome_next_btn);
                TextView welcometotext = V.FindViewById<TextView>(Resource.Id.welcometotext);
                TextView welcomemessage = V.FindViewById<TextView>(Resource.Id.welcome_message);

                welcomemessage.Typeface = tf;
                welcomenextbtn.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
                welcometotext.Typeface = tf;

                // The label is chosen when the view is built, so a page built before the flag was
                // set keeps its old text until the adapter rebuilds it.
                if (goReverse)
                {
                    welcomenextbtn.Text = Resources.GetString(Resource.String.welcome_last_btn);
                }

                // The flag is read at click time. An old label can therefore still open the home
                // screen if the flag changed after the view was built.
                welcomenextbtn.Click += delegate
                {
                    if (goReverse)
                        StartNext(position);
                    else
                        GoToLast(position);
                };

            }
            else if (position == 1)
            {     
                V = inflater.Inflate(Resource.Layout.splash_screen_fragment, container, false);
                V.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.splash_screen_backgroundcolor));
                Button splashnextbtn = V.FindViewById<Button>(Resource.Id.splash_screen_next_btn);
                TextView splashstext = V.FindViewById<TextView>(Resource.Id.splash_s_text);
                TextView splashmssg = V.FindViewById<TextView>(Resource.Id.splash_message);

                splashmssg.Typeface = tf;
                splashnextbtn.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
                splashstext.Typeface = tf;

                if(goReverse)
                {
                    splashnextbtn.Text = Resources.GetString(Resource.String.welcome_last_btn);
                }

                splashnextbtn.Click += delegate
                {
                    if (goReverse)
                        StartNext(position);
                    else
                        GoToLast(position);
                };
                return V;
            }
            else if (position == 2)
            {
                V = inflater.Inflate(Resource.Layout.dashboard_manage_fragment, container, false);
                V.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.splash_screen_backgroundcolor));
                Button manageDevBtn = V.FindViewById<Button>(Resource.Id.manage_dev_btn);
                TextView manageDevText = V.FindViewById<TextView>(Resource.Id.manage_dev_text);
                TextView manageText = V.FindViewById<TextView>(Resource.Id.manage_text);

                manageText.Typeface = tf;
                manageDevBtn.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
                manageDevText.Typeface = tf;

                if (goReverse)
                {
                    manageDevBtn.Text = Resources.GetString(Resource.String.welcome_last_btn);
                }

                manageDevBtn.Click += delegate
                {
                    if (goReverse)
                        StartNext(position);
                    else
                        GoToLast(position);
                };
                return V;
            }
            else if (position == 3)
            {
                V = inflater.Inflate(Resource.Layout.cover_your_data_fragment, container, false);
                V.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.splash_screen_backgroundcolor));
                Button CYDNextBut = V.FindViewById<Button>(Resource.Id.covr_data_next_btn);
                TextView CYDPage = V.FindViewById<TextView>(Resource.Id.cover_your_data_page);
                TextView covDataText = V.FindViewById<TextView>(Resource.Id.cover_your_data_text);

                covDataText.Typeface = tf;
                CYDNextBut.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
                CYDPage.Typeface = tf;

                if (goReverse)
                {
                    CYDNextBut.Text = Resources.GetString(Resource.String.welcome_last_btn);
                }

                CYDNextBut.Click += delegate
                {
                    if (goReverse)
                        StartNext(position);
                    else
                        GoToLast(position);
                };
                return V;
            }
            else
            {
                V = inflater.Inflate(Resource.Layout.enroll_done_fragment, container, false);
                V.SetBackgroundColor(HomeScreenWithMenuActivity.ddpIntToColor(Activity, Resource.Color.splash_screen_backgroundcolor));
                Button doneEBut = V.FindViewById<Button>(Resource.Id.enroll_done_btn);
                TextView EDPage = V.FindViewById<TextView>(Resource.Id.welcome_enroll_page);
                TextView congoMssg = V.FindViewById<TextView>(Resource.Id.congratulations_mssg);

                // The congratulation text and the enroll-done text are joined with a blank line;
                // the scrolling movement method lets the combined text scroll inside its view.
                congoMssg.MovementMethod = new ScrollingMovementMethod();
                congoMssg.Typeface = tf;

                congoMssg.Text = Resources.GetString(Resource.String.congratulation_msg) + "\n\n" + Resources.GetString(Resource.String.enroll_done_text);
                doneEBut.SetTypeface(tf, Android.Graphics.TypefaceStyle.Normal);
                EDPage.Typeface = tf;

                // The last page always opens the home screen, whatever the flag says.
                doneEBut.Click += delegate
                {
                    StartNext(position);
                };
            }
            return V;
        }

        /// <summary>
        /// The position is ignored. The pager scrolls smoothly to Count - 1; with the adapter's
        /// count of 5 that is page 4, and selecting it triggers the listener that sets the reverse
        /// flag. The host must be a SplashViewPagerActivity.
        /// </summary>
        public void GoToLast(int position)
        {
            SplashViewPagerActivity parent = (SplashViewPagerActivity)Activity;
            ViewPager pager = parent.GetPager();
            pager.SetCurrentItem(pager.Adapter.Count - 1, true);
        }

        /// <summary>
        /// Opens the home screen in CreatePinState with the page it came from. The reverse flag is
        /// reset so a later carousel starts forward again.
        /// </summary>
        public void StartNext(int position)
        {
            Intent homeIntent = new Intent();
            homeIntent.SetClass(Activity, typeof(HomeScreenWithMenuActivity));
            homeIntent.PutExtra("position", position);
            homeIntent.PutExtra("nextstate", (int)AppState.CreatePinState);
            StartActivity(homeIntent);
            // Cleared after the home screen is launched, so the next walkthrough starts in forward
            // mode again.
            goReverse = false;
        }
    }

    /// <summary>
    /// Launcher entry point: WalkThruState for a first run, HomeScreenState otherwise, passed to
    /// the home screen as "nextstate".
    /// </summary>
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        public SplashActivity()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            PersistentDataInitializations pdi = PersistentDataInitializations.Instance;
            // Blocks the UI thread for 100 ms before the start state is chosen.
            System.Threading.Thread.Sleep(100);
            Intent intent = new Intent();
            if (pdi.IsAppFirstTime())
            {
                intent.PutExtra("nextstate", (int)AppState.WalkThruState);
            }
            else
            {
                intent.PutExtra("nextstate", (int)AppState.HomeScreenState);
            }

            // Enter the appropriate product state to start the app on.
            intent.SetClass(this, typeof(HomeScreenWithMenuActivity));
            // This activity doesn't finish itself here, so it stays below the home screen in the
            // back stack.
            StartActivity(intent);
        }

        /// <summary>
        /// Leaving out the base call means the back key does nothing here.
        /// </summary>
        public override void OnBackPressed()
        {

        }
    }
}
