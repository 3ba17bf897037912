/*
 * Runs the main screen: a navigation drawer listing enrolled computers, followed by one enroll
 * entry, next to a content frame that shows the page for the chosen drawer row. OnCreate checks
 * for a rooted phone, sets the app-level security flag and picks a NextState from first-run data
 * or the "nextstate" extra. It then starts the walkthrough or PIN creation, or goes through the
 * security-switch check into ShowHomeScreenStateFn. That method gates database access behind PIN
 * entry, loads the stored computer records into the shared singleton on first start, and builds
 * the drawer, where ListItemClicked picks the fragment. OnResume and OnUserInteraction extend the
 * session and, once it has lapsed, log out and start PIN entry; an Ok result from PIN entry reruns
 * ShowHomeScreenStateFn. The static fields SelectedMenuPosition, NextState and
 * StartEnrollmentImmly keep their values across instances of the activity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using AndroidHUD;

using Torritix.SeltaRen.Core.MMMLib;
using static Torritix.SeltaRen.Core.MMMLib.SecureKpAccess;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.PortableLib;
using Torritix.SeltaRen.SecureDatabase;

namespace Torritix.SeltaRen.DroidApp
{
    /// <summary>
    /// Locked to portrait, and AdjustNothing keeps the soft keyboard from resizing or panning the
    /// drawer layout.
    /// </summary>
    [Activity(Theme = "@style/CustomActionBarTheme", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class HomeScreenWithMenuActivity : AppCompatActivity
    {
        private static readonly string Tag = "HomeScreenWithMenuActivity";
        /// <summary>
        /// Drawer row to show next; -1 means none has been chosen yet, and ListItemClicked maps
        /// that and any other out-of-range value to the last computer row. Being static, it carries
        /// over to a newly started instance of this activity.
        /// </summary>
        private static int SelectedMenuPosition = -1;
        /// <summary>
        /// When false and the singleton holds at least one record, OnCreateOptionsMenu inflates the
        /// four-item menu; otherwise it inflates the three-item one.
        /// </summary>
        public static bool NeedShortOptionMenu = true;
        /// <summary>
        /// Decided in OnCreate, either forced to the walkthrough during a first run or read from
        /// the "nextstate" intent extra, and then dispatched by the switch there.
        /// </summary>
        private static AppState NextState = AppState.InvalidState;
        private DrawerLayout drawerLayout;
        private ActionBarDrawerToggle drawerToggle;
        private ListView drawerList;
        private List<DrawerMenuItem> menuItems = new List<DrawerMenuItem>();
        /// <summary>
        /// Process-wide singletons: ddpmsInstance holds the computer records, the next record index
        /// and the walkthrough and first-start flags, while InitData carries LastSelectedId and
        /// AppOOBE and is asked to persist itself in OnStop.
        /// </summary>
        private SeltaRenSingleton ddpmsInstance = SeltaRenSingleton.Instance;
        private PersistentDataInitializations InitData = PersistentDataInitializations.Instance;
        /// <summary>
        /// Set by updateMenuItems from the database name list and read when the enroll entry is
        /// tapped; a failed database read leaves the previous value in place.
        /// </summary>
        private bool NoEnrollments = true;
        private DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();
        /// <summary>
        /// A false return from ExtendSession is treated as a lapsed session in OnResume and
        /// OnUserInteraction, which then log out and start PIN entry.
        /// </summary>
        private DroidActiveSession DroidSession = DroidActiveSession.Instance;
        /// <summary>
        /// While true, ShowHomeWithMenu builds the drawer but selects no row, so the content frame
        /// keeps whatever it already shows.
        /// </summary>
        public bool WaitQrState;
        /// <summary>
        /// Name captured when the rename dialog opens; ValidatePcNameChange compares the new name
        /// with it, so an unchanged name is accepted without any database write.
        /// </summary>
        private string pcNameBeingChanged = string.Empty;
        /// <summary>
        /// Set when the intent carries a "position" extra and cleared by ListItemClicked the first
        /// time it handles the enroll entry, so the direct enroll launch happens once.
        /// </summary>
        private static bool StartEnrollmentImmly;

        /// <summary>
        /// Takes a color resource id, not a color value: ContextCompat resolves it to a packed ARGB
        /// int, which is split into its four channels and rebuilt as a Color with the same value.
        /// </summary>
        public static Color ddpIntToColor(Context inputContext, int layoutColor)
        {
            int colcode = ContextCompat.GetColor(inputContext, layoutColor);
            int a = Color.GetAlphaComponent(colcode);
            int r = Color.GetRedComponent(colcode);
            int g = Color.GetGreenComponent(colcode);
            int b = Color.GetBlueComponent(colcode);
            return Color.Argb(a, r, g, b);
        }

        /// <summary>
        /// Returns the platform Android.App FragmentManager, which this activity uses for the
        /// content frame and dialogs; it is separate from SupportFragmentManager, which
        /// ListItemClicked pops.
        /// </summary>
        public FragmentManager GetFragmentManager()
        {
            return FragmentManager;
        }

        protected override void OnCreate(Bundle bundle)
        {
            Log.Info(Tag, "OnCreate");
            base.OnCreate(bundle);

            string pcNameToSelect = string.Empty;

            // The rooted check comes before any state handling, and the early return leaves this
            // activity with no content view.
            if (dbKeyProt.IsPhoneRooted())
            {
                StartActivity(typeof(RootedPhoneDetectionActivity));
                return;
            }

            // App-level security is turned on only at the app-PIN level; the
            // EnterPinState state below turns it off again.
            if (dbKeyProt.GetCurrentSecurity() == SecurityLevel.SecLevelApp)
            {
                DroidSession.SetAppLevelSecurity(true);
            }
            else
            {
                DroidSession.SetAppLevelSecurity(false);
            }

            // On a first run the OOBE flag is raised, StartFirstTime makes ShowHomeScreenStateFn
            // load records from the database, and record numbering starts at 1.
            if (InitData.IsAppFirstTime())
            {
                InitData.AppOOBE = true;
                ddpmsInstance.StartFirstTime = true;
                ddpmsInstance.PcIndex = 1;
            }

            // The walkthrough overrides any "nextstate" extra, but only during OOBE while the
            // walkthrough is not yet complete.
            if (!ddpmsInstance.WalkthruComplete && InitData.AppOOBE)
            {
                NextState = AppState.WalkThruState;
            }
            else
            {
                // A missing extra yields InvalidState, which is the normal path: security-switch
                // check, then the home screen.
                NextState = (AppState)Intent.GetIntExtra("nextstate", (int)AppState.InvalidState);
            }

            // A "pcname" extra preselects that computer's drawer row by name; without it,
            // ShowHomeScreenStateFn falls back to the last stored selection.
            pcNameToSelect = Intent.GetStringExtra("pcname") ?? string.Empty;
            if (!string.IsNullOrEmpty(pcNameToSelect))
            {
                SelectedMenuPosition = ddpmsInstance.GetMenuPosition(pcNameToSelect);
            }

            // Only whether the "position" extra is present matters here; its value is compared
            // with -1 and otherwise not used.
            int enrollPosition = Intent.GetIntExtra("position", -1);
            if (enrollPosition != -1)
            {
                StartEnrollmentImmly = true;
            }

            // Here the session is extended without checking the result; OnResume, which follows
            // OnCreate, acts on an expired session.
            DroidSession.ExtendSession();

            switch (NextState)
            {
                case AppState.WalkThruState:
                    Log.Info(Tag, "OnCreate first time view pager activity");
                    StartActivity(typeof(SplashViewPagerActivity));
                    // The flag is set as soon as the walkthrough starts, so the next OnCreate
                    // during OOBE takes its state from the intent instead of repeating the
                    // walkthrough.
                    ddpmsInstance.WalkthruComplete = true;
                    break;

                case AppState.CreatePinState:
                    StartActivity(typeof(PINCreateActivity));
                    break;

                case AppState.InvalidState:
                    SecModeSwitchCode smCode = default(SecModeSwitchCode);
                    Log.Info(Tag, "OnCreate showing home with menu");

                    // A true result needs no handling here, because OnResume runs after OnCreate
                    // and starts PIN entry with the switch code. With a false result smCode
                    // separates the two error cases from the case where no switch is needed and
                    // the home screen can be shown.
                    bool bRet = SecureKpAccess.IsAppPhoneSecSwitchRequired(out smCode);
                    Log.Info(Tag, "IsAppPhoneSecSwitchRequired" + bRet);

                    if (!bRet)
                    {
                        if (smCode == SecModeSwitchCode.SEC_MODE_SWITCH_ERROR)
                        {
                            ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbkeySwitcherror;
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
                            errorDialog.Show(transaction, "IsAppPhoneSecSwitchRequired SEC_ERROR_CASE Error");
                        }
                        else if (smCode == SecModeSwitchCode.SEC_MODE_SWITCH_KEYSTORE_ERROR)
                        {
                            ddpmsInstance.AppGlobalError = ErrorCodes.GeneralAndroidErrKeyStoreIllegalState;
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
                            // Not cancelable, so back presses and outside touches cannot dismiss
                            // the keystore error dialog.
                            errorDialog.Cancelable = false;
                            errorDialog.Show(transaction, "SEC_MODE_SWITCH_KEYSTORE_ERROR");
                        }
                        else
                        {
                            ShowHomeScreenStateFn();
                        }
                    }
                    break;

                case AppState.EnterPinState:
                    DroidSession.SetAppLevelSecurity(false);
                    break;

                case AppState.HomeScreenState:
                    ShowHomeScreenStateFn();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Shared entry to the home screen, used by OnCreate, the HomeScreenState case and an Ok
        /// result from PIN entry. Each step returns early on an auth or security error, and the
        /// drawer is built only after records have been loaded.
        /// </summary>
        private void ShowHomeScreenStateFn()
        {
            SecResultCode SecStatus = default(SecResultCode);

            // When access needs authentication, PIN entry is started with request code 0 and the
            // method stops; OnActivityResult calls back in here after an Ok result.
            bool bRet = SecureKpAccess.IsDBAccessPossibleNormalOp(out SecStatus);
            if (!bRet && SecStatus == SecResultCode.AUTH_REQUIRED)
            {
                Intent pinEntryIntent = new Intent(this, typeof(PINEntryActivity));
                pinEntryIntent.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                this.StartActivityForResult(pinEntryIntent, 0);
                return;
            }

            // Checked whatever bRet is, so a security error code stops the flow even when the call
            // reported success.
            if (SecStatus == SecResultCode.SEC_ERROR_CASE)
            {
                ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbKeyNormalOperror;
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
                errorDialog.Show(transaction, "SecResultCode.SEC_ERROR_CASE Error");
                return;
            }

            // Records are loaded from the database only while StartFirstTime is set.
            // LoadSingletonWithPcRecords clears the flag, while a failed version check leaves it
            // set so a later pass tries again.
            if (ddpmsInstance.StartFirstTime)
            {
                bRet = SecureDatabaseAccess.CheckCurrentDBversion();

                if (!bRet)
                {
                    FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
                    errorDialog.Show(transaction, "DB CheckCurrentDBversion API Error");
                }
                else
                {
                    LoadSingletonWithPcRecords();
                    // Reruns OnCreateOptionsMenu, whose choice between three and four items
                    // depends on the record count that was just loaded.
                    InvalidateOptionsMenu();
                }
            }

            // 0 stands for no stored selection; otherwise the stored record id is mapped to its
            // drawer row.
            if (SelectedMenuPosition == -1 && InitData.LastSelectedId != 0)
            {
                SelectedMenuPosition = ddpmsInstance.GetMenuPosition(InitData.LastSelectedId);
            }
            ShowHomeWithMenu();
        }

        /// <summary>
        /// Every activity here is started with request code 0, so only the result code is checked:
        /// any Ok result rebuilds the home screen, and other results change nothing.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                Log.Debug(Tag, "test message OnActivityResult in enrolldone frag");
                ShowHomeScreenStateFn();
            }
        }

        /// <summary>
        /// StartFirstTime is cleared before the read, so a failed read shows a warning and is not
        /// retried. On success PcIndex becomes one past the highest RecIdx and is at least 1; for
        /// example, RecIdx values 1, 4 and 2 give 5, and an empty array leaves 1.
        /// </summary>
        private void LoadSingletonWithPcRecords()
        {
            Log.Info(Tag, "OnCreate start first time");
            ddpmsInstance.StartFirstTime = false;
            PcCache[] resRecArray;
            bool bRet = SecureDatabaseAccess.RetrievePcCacheInfo(out resRecArray);

            if (!bRet)
            {
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this, DdpErrorType.ErrorWarning);
                errorDialog.Show(transaction, "DB RetrievePcCacheInfo Error");
            }
            else
            {
                ddpmsInstance.PcIndex = 1;
                ddpmsInstance.ClearRecords();
                for (int i = 0; i < resRecArray.Length; ++i)
                {
                    ddpmsInstance.AddRecord(resRecArray[i].RecIdx, resRecArray[i].PcFriendlyName);
                    if (resRecArray[i].RecIdx >= ddpmsInstance.PcIndex)
                    {
                        ddpmsInstance.PcIndex = resRecArray[i].RecIdx + 1;
                    }
                }
                // The selection is rebuilt from the stored record id because the loaded records
                // replace whatever the singleton held before.
                SelectedMenuPosition = ddpmsInstance.GetMenuPosition(InitData.LastSelectedId);
            }
        }

        /// <summary>
        /// Rebuilds menuItems from the database. Every path ends by appending exactly one enroll
        /// entry as the last item, so Count is at least 1 and the last index is always the enroll
        /// entry, which ListItemClicked depends on.
        /// </summary>
        private void updateMenuItems()
        {
            menuItems.Clear();

            SecResultCode SecStatus = default(SecResultCode);

            bool bRet = SecureKpAccess.IsDBAccessPossibleNormalOp(out SecStatus);
            // No return here: the list ends up holding only the enroll entry until PIN entry
            // succeeds and the home flow rebuilds it.
            if (!bRet && SecStatus == SecResultCode.AUTH_REQUIRED)
            {
                Intent pinEntryIntent = new Intent(this, typeof(PINEntryActivity));
                pinEntryIntent.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                this.StartActivityForResult(pinEntryIntent, 0);
            }
            else
            {
                if (SecStatus == SecResultCode.SEC_ERROR_CASE)
                {
                    ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbKeyNormalOperror;
                    FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
                    errorDialog.Show(transaction, "SecResultCode.SEC_ERROR_CASE Error");
                    // The error path appends the enroll entry itself and returns, so the list
                    // still ends with it.
                    menuItems.Add(new DrawerMenuItem() { MenuAction = Resources.GetString(Resource.String.InitActionEnrollNow), ActionType = DrawerMenuItem.MenuType.EnrollAction });
                    return;
                }

                string[] retArray;
                // The drawer rows come from the database, while ListItemClicked looks up the
                // record through the singleton's ListPcFriendlyNames at the same position, so the
                // two lists are matched by position.
                bRet = SecureDatabaseAccess.RetriveAllPcFriendlyNames(out retArray);

                if (!bRet)
                {
                    FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
                    errorDialog.Show(transaction, "DB RetriveAllPcFriendlyNames Error");
                }
                else if (retArray.Length > 0)
                {
                    NoEnrollments = false;

                    for (int i = 0; i < retArray.Length; i++)
                    {
                        menuItems.Add(new DrawerMenuItem() { MenuAction = retArray[i], ActionType = DrawerMenuItem.MenuType.ListedPc });
                    }
                }
                else if (retArray.Length == 0)
                {
                    NoEnrollments = true;
                }
            }
            menuItems.Add(new DrawerMenuItem() { MenuAction = Resources.GetString(Resource.String.InitActionEnrollNow), ActionType = DrawerMenuItem.MenuType.EnrollAction });
        }

        /// <summary>
        /// The menu items are rebuilt even when the drawer does not exist yet, but they reach the
        /// screen only if an adapter is attached. With reloadfragment set, row 0 is selected
        /// afterward; RemoveCurrentPc passes true.
        /// </summary>
        public void RefreshDrawerMenu(bool reloadfragment)
        {
            updateMenuItems();

            if (drawerList?.Adapter != null)
            {
                DrawerMenuAdapter adapter = (DrawerMenuAdapter)drawerList.Adapter;
                adapter.UpdateItems(menuItems);

                if (reloadfragment)
                {
                    ListItemClicked(0);
                }
            }
        }

        /// <summary>
        /// SetContentView replaces the whole layout, so every call creates new drawer views, a new
        /// adapter, a new toggle and a new ItemClick handler. menuItems has to be filled before the
        /// adapter is built from it.
        /// </summary>
        private void ShowHomeWithMenu()
        {
            Log.Info(Tag, "In ShowHome WithMenu");
            SetContentView(Resource.Layout.HomeScreenWithMenuLayout);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            drawerList = FindViewById<ListView>(Resource.Id.left_drawer);
            updateMenuItems();
            drawerList.Adapter = new DrawerMenuAdapter(this, menuItems);

            drawerToggle = new ActionBarDrawerToggle(this, drawerLayout, Resource.String.drawer_open, Resource.String.drawer_close);
            drawerLayout.SetDrawerListener(drawerToggle);
            // Aligns the hamburger icon with the drawer's current open or closed state.
            drawerToggle.SyncState();

            drawerList.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => { ListItemClicked(e.Position); };

            if (!WaitQrState)
            {
                // SelectedMenuPosition may still be -1 here; ListItemClicked turns that into the
                // last computer row, or into the enroll entry when no computer is listed.
                ListItemClicked(SelectedMenuPosition);
            }

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Runs on every return to the foreground: a lapsed session logs out and starts PIN entry
        /// marked "Inactive"; otherwise the security-switch check runs again.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (!DroidSession.ExtendSession())
            {
                dbKeyProt.Logout();
                Intent pinEntryIntent = new Intent(this, typeof(PINEntryActivity));
                pinEntryIntent.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                pinEntryIntent.PutExtra("Inactive", true);
                this.StartActivityForResult(pinEntryIntent, 0);
                return;
            }
            else
            {
                SecModeSwitchCode smCode = default(SecModeSwitchCode);
                bool bRet = SecureKpAccess.IsAppPhoneSecSwitchRequired(out smCode);
                // The title is reset on each resume, so a title changed by a shown page does not
                // carry over.
                SetTitle(Resource.String.app_name);

                if (!bRet && smCode == SecModeSwitchCode.SEC_MODE_SWITCH_ERROR)
                {
                    ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbkeySwitcherror;
                    FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
                    errorDialog.Show(transaction, "IsAppPhoneSecSwitchRequired SEC_ERROR_CASE Error");
                }
                else if (!bRet && smCode == SecModeSwitchCode.SEC_MODE_SWITCH_KEYSTORE_ERROR)
                {
                    ddpmsInstance.AppGlobalError = ErrorCodes.GeneralAndroidErrKeyStoreIllegalState;
                    FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
                    errorDialog.Cancelable = false;
                    errorDialog.Show(transaction, "SEC_MODE_SWITCH_KEYSTORE_ERROR");
                }
                // Only bRet actually triggers PIN entry; the OOBE and app-security terms have
                // no effect because the inner check requires bRet.
                if ((!InitData.AppOOBE) && (dbKeyProt.GetCurrentSecurity() == SecurityLevel.SecLevelApp) || bRet)
                {
                    if (bRet)
                    {
                        Intent pinEntryIntent = new Intent(this, typeof(PINEntryActivity));
                        pinEntryIntent.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                        // The switch code goes to PIN entry so it can carry out the pending
                        // security-mode switch.
                        pinEntryIntent.PutExtra("SecModeSwitch", (int)smCode);
                        this.StartActivityForResult(pinEntryIntent, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Each touch or key press extends the session; once the session has lapsed, the base
        /// handler is skipped and PIN entry is started instead.
        /// </summary>
        public override void OnUserInteraction()
        {
            if (!DroidSession.ExtendSession())
            {
                dbKeyProt.Logout();
                Intent pinEntryIntent = new Intent(this, typeof(PINEntryActivity));
                pinEntryIntent.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                pinEntryIntent.PutExtra("Inactive", true);
                this.StartActivityForResult(pinEntryIntent, 0);
            }
            else
            {
                base.OnUserInteraction();
            }
        }

        /// <summary>
        /// The empty override makes the back button do nothing on this screen.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        /// <summary>
        /// Init data is saved on every stop except during the first run, and a failed save shows
        /// the error dialog.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            if (!InitData.IsAppFirstTime() && !InitData.StoreInitData())
            {
                System.Console.WriteLine("HomeScreenActivity..OnStop section; StoreInitData Error");
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
                errorDialog.Show(transaction, "HomeScreenActivity..OnStop section; StoreInitData Error");
            }
        }

        /// <summary>
        /// Clears the support fragment back stack, picks a valid row, then either replaces the
        /// content frame or starts enrollment, and finally checks the row and closes the drawer.
        /// </summary>
        private void ListItemClicked(int position)
        {
            SupportFragmentManager.PopBackStack(null, (int)PopBackStackFlags.Inclusive);

            // Positions below the last index are stored as the selection; the last index is the
            // enroll entry and is shown without being stored. A position out of range, such as the
            // initial -1 or a stale index after a removal, falls back to Count - 2, the last
            // computer. Example: with 3 computers plus the enroll entry (Count 4), position 7
            // becomes 2.
            if (position >= 0 && position < menuItems.Count() - 1)
            {
                SelectedMenuPosition = position;
            }
            else if (position < 0 || position >= menuItems.Count())
            {
                // When only the enroll entry exists (Count 1) the selection becomes -1 and the
                // enroll entry is shown.
                SelectedMenuPosition = menuItems.Count() - 2;
                position = System.Math.Max(SelectedMenuPosition, 0);
            }

            Log.Debug(Tag, "Item {0} has been selected.", position);
            /* Replacing fragment content using item position */
            Android.App.Fragment fragment = null;

            DrawerMenuItem currentMenuItem;

            // Because updateMenuItems always leaves at least the enroll entry, the position is
            // within range here after the adjustment above.
            currentMenuItem = menuItems.ElementAt(position);

            switch (currentMenuItem.ActionType)
            {
                case DrawerMenuItem.MenuType.ListedPc:
                    // If the singleton holds fewer records than the drawer shows rows, no fragment
                    // is made and the content stays as it was. Otherwise LastSelectedId is stored,
                    // so rename, remove and re-enroll act on this computer.
                    if (position < ddpmsInstance.RecordListSize())
                    {
                        string[] PCnames = ddpmsInstance.ListPcFriendlyNames();
                        InitData.LastSelectedId = ddpmsInstance.GetRecordId(PCnames[position]);
                        fragment = HomePageFragment.newInstance(ddpmsInstance.GetRecordId(PCnames[position]));
                    }
                    break;
                case DrawerMenuItem.MenuType.EnrollAction:
                    // With no enrollments the placeholder page is shown; otherwise tapping the
                    // enroll entry starts EnrollActivity directly.
                    if (NoEnrollments)
                    {
                        fragment = new NoEnrollmentsFragment();
                    }
                    else
                    {
                        Intent enrollNowIntent = new Intent(this, typeof(EnrollActivity));
                        this.StartActivity(enrollNowIntent);
                    }
                    if (StartEnrollmentImmly)
                    {
                        StartEnrollmentImmly = false;
                        Intent enrollNowIntent = new Intent(this, typeof(EnrollActivity));
                        this.StartActivity(enrollNowIntent);
                    }
                    break;
            }

            if (fragment != null)
            {

                // The page goes into the platform FragmentManager's content frame, not the support
                // manager popped above.
                FragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, fragment).Commit();
            }

            drawerList.SetItemChecked(position, true);
            // Closing the drawer after a choice also covers selections made in code, such as after
            // a removal.
            drawerLayout.CloseDrawer(drawerList);
        }

        /// <summary>
        /// drawerToggle is null when OnCreate did not reach ShowHomeWithMenu, for example after the
        /// rooted check, the walkthrough or a pending PIN entry.
        /// </summary>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            if (drawerToggle != null)
            {
                drawerToggle.SyncState();
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            if (drawerToggle != null)
            {
                drawerToggle.OnConfigurationChanged(newConfig);
            }
        }

        /// <summary>
        /// Whenever the options menu is prepared, the drawer is closed and the soft keyboard
        /// hidden. drawerLayout is assigned together with drawerList in ShowHomeWithMenu.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            var drawerOpen = false;
            if (drawerList != null)
            {
                drawerOpen = drawerLayout.IsDrawerOpen(drawerList);
                if (drawerOpen)
                {
                    drawerLayout.CloseDrawer(drawerList);
                }
            }

            InputMethodManager imm = GetSystemService(Service.InputMethodService) as InputMethodManager;
            if (imm != null && drawerLayout != null)
            {
                imm.HideSoftInputFromWindow(drawerLayout.WindowToken, 0);
            }

            return base.OnPrepareOptionsMenu(menu);
        }

        /// <summary>
        /// Example: with NeedShortOptionMenu false and two records the four-item menu is shown;
        /// with no records, or with the flag true, the three-item menu is shown.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (!NeedShortOptionMenu && ddpmsInstance.RecordListSize() > 0)
            {
                MenuInflater.Inflate(Resource.Menu.manage_menu_four_items, menu);
            }
            else
            {
                MenuInflater.Inflate(Resource.Menu.manage_menu_three_items, menu);
            }
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Log.Debug(Tag, "onOptionItem {0} has been selected.", item.Order);

            // Android.Resource.Id.Home is the platform id of the action bar home/up button; it and
            // id 0 are routed to the drawer toggle so the hamburger opens and closes the drawer.
            if (item.ItemId == Android.Resource.Id.Home || item.ItemId == 0)
            {
                // The toggle consumes the event when it opens or closes the drawer; other cases go
                // to the base handler.
                if (drawerToggle.OnOptionsItemSelected(item))
                {
                    return true;
                }
                return base.OnOptionsItemSelected(item);
            }

            Android.App.Fragment fragment = null;

            switch (item.ItemId)
            {
                case Resource.Id.managechangepcname:
                    ShowChangePcNameDialog();
                    break;
                case Resource.Id.managedeletepc:
                    ShowRemoveSelfDialog();
                    break;
                case Resource.Id.managereenrollpc:
                    Intent intentReenroll = new Intent(this, typeof(EnrollActivity));
                    // Re-enrollment is passed the friendly name of the computer last selected in
                    // the drawer.
                    intentReenroll.PutExtra("reenrollpc", ddpmsInstance.GetFriendlyName(InitData.LastSelectedId));
                    this.StartActivity(intentReenroll);
                    break;
                case Resource.Id.managechangeAppPin:
                    Intent resetPinIntent = new Intent(this, typeof(ResetPinActivity));
                    this.StartActivity(resetPinIntent);
                    break;
                case Resource.Id.managerestoredefault:
                    FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    RestoreDefaultsAlert RestoreDefaultsDialg = new RestoreDefaultsAlert(Resource.String.q_restore_defaults);
                    RestoreDefaultsDialg.Show(transaction, "Restore Defaults Dialog");
                    break;
                case Resource.Id.managehelp:
                    Intent aboutIntent = new Intent(this, typeof(AboutActivity));
                    this.StartActivity(aboutIntent);
                    break;
            }

            if (fragment != null)
            {
                FragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, fragment).Commit();
            }
            return true;
        }

        /// <summary>
        /// The reset runs off the UI thread behind a blocking HUD. The database and init data are
        /// deleted only if the factory reset did not report a crypto error; otherwise
        /// both results stay false and the error dialog is shown.
        /// </summary>
        public void RestoreDefaultsFn()
        {
            // The black mask covers the screen while the reset runs on a background thread.
            AndHUD.Shared.Show(this, GetString(Resource.String.reseting_app), -1, MaskType.Black);
            new System.Threading.Thread(new System.Threading.ThreadStart(async () =>
            {
                // This local has the same name as the field and is read from the same Instance
                // property.
                PersistentDataInitializations InitData = PersistentDataInitializations.Instance;

                dbKeyProt.FactoryReset();

                var resDBDelete = false;
                var resInitData = false;

                // The crypto error is read right after FactoryReset; in that case nothing is
                // deleted and both results stay false.
                if (dbKeyProt.GetLastErrorCode() != ErrorCode.ErrCryptoError)
                {
                    resDBDelete = SecureDatabaseAccess.DeleteSecureDb();
                    resInitData = InitData.RemoveInitData();
                    // Cleared so the restarted activity can take the walkthrough branch again.
                    ddpmsInstance.WalkthruComplete = false;
                }

                // Keeps the HUD on screen for two seconds before the outcome is shown.
                await Task.Delay(2000);

                // Dismissing the HUD and showing activities or dialogs are UI work, so they are
                // sent to the UI thread.
                RunOnUiThread(() =>
                {
                    AndHUD.Shared.Dismiss(this);

                    if (resDBDelete && resInitData)
                    {
                        // Starts a new instance of this activity; the static fields such as
                        // SelectedMenuPosition keep their current values.
                        StartActivity(typeof(HomeScreenWithMenuActivity));
                    }
                    else
                    {
                        FragmentTransaction transaction = FragmentManager.BeginTransaction();
                        DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
                        errorDialog.Show(transaction, "HomeScreenWithMenuActivity activity RestoreDefaultsFn Error");
                    }
                });
            })).Start();
        }

        private void ShowChangePcNameDialog()
        {
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            // The current name of the selected computer is captured so ValidatePcNameChange can
            // tell whether it changed.
            pcNameBeingChanged = ddpmsInstance.GetFriendlyName(InitData.LastSelectedId);
            PcNameDialogFragment PcNameDialog = new PcNameDialogFragment(pcNameBeingChanged);
            PcNameDialog.Show(transaction, "Change PC Name");
        }

        /// <summary>
        /// Returns false only when the new name is already taken or a security error is reported.
        /// An unchanged name, a failed read, a missing record, a pending PIN entry and a failed
        /// update all return true, so the result reflects name availability rather than whether the
        /// write happened.
        /// </summary>
        public bool ValidatePcNameChange(string newname)
        {
            UserPcInfo pcdata;
            bool newPCavailable = true;
            bool bRet = true;

            if (!newname.Equals(pcNameBeingChanged))
            {
                if (ddpmsInstance.IsPcNameAvailable(newname))
                {
                    // The stored record for the selected computer is read, renamed in memory, and
                    // written back with UpdatePCdata only after the access check passes.
                    bRet = SecureDatabaseAccess.RetrievePCdata(InitData.LastSelectedId, out pcdata);
                    if (!bRet) 
                    {
                        FragmentTransaction transaction = FragmentManager.BeginTransaction();
                        DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this);
                        errorDialog.Show(transaction, "DB RetrievePCdata Error");
                    }
                    
                    else if (pcdata != null)
                    {
                        pcdata.PCfriendlyName = newname;
                        SecResultCode SecStatus = default(SecResultCode);

                        bRet = SecureKpAccess.IsDBAccessPossibleNormalOp(out SecStatus);
                        if (!bRet && SecStatus == SecResultCode.AUTH_REQUIRED)
                        {
                            Intent pinEntryIntent = new Intent(this, typeof(PINEntryActivity));
                            pinEntryIntent.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                            this.StartActivityForResult(pinEntryIntent, 0);
                        }
                        else
                        {
                            if (SecStatus == SecResultCode.SEC_ERROR_CASE)
                            {
                                ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbKeyNormalOperror;
                                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this, DdpErrorType.ErrorWarning);
                                errorDialog.Show(transaction, "SecResultCode.SEC_ERROR_CASE Error");
                                return false;
                            }
                            if (SecureDatabaseAccess.UpdatePCdata(pcdata))
                            {
                                // The singleton is updated before the drawer, and the drawer is
                                // refreshed without reselecting a row; the page for the same
                                // record is then rebuilt so it shows the new name.
                                ddpmsInstance.UpdateRecord(pcdata.RecordIndex, pcdata.PCfriendlyName);

                                RefreshDrawerMenu(false);

                                Android.App.Fragment fragment = HomePageFragment.newInstance(pcdata.RecordIndex);

                                if (fragment != null)
                                {
                                    FragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, fragment).Commit();
                                }
                            }
                            else
                            {
                                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.app_name, AppErrorState.Generic, this, DdpErrorType.ErrorWarning);
                                errorDialog.Show(transaction, "DB UpdatePCdata API Error");
                            }
                        }
                        newPCavailable = true;
                    }
                }
                else
                {
                    newPCavailable = false;
                }
            }
            return newPCavailable;
        }

        /// <summary>
        /// Shows a confirmation dialog.
        /// </summary>
        private void ShowRemoveSelfDialog()
        {
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            RemoveSelfAlert removeSelfAlertDialog = new RemoveSelfAlert(Resource.String.q_remove_self);
            removeSelfAlertDialog.Show(transaction, "Remove Self Dialog");
        }

        /// <summary>
        /// Removes the selected computer from the database, then from the singleton, then selects
        /// row 0. Example: when the last computer is removed, Count is 1, row 0 is the enroll
        /// entry, NoEnrollments is true, and the placeholder page is shown.
        /// </summary>
        public void RemoveCurrentPc()
        {

            SecResultCode SecStatus = default(SecResultCode);

            bool bRet = SecureKpAccess.IsDBAccessPossibleNormalOp(out SecStatus);
            if (!bRet && SecStatus == SecResultCode.AUTH_REQUIRED)
            {
                Intent pinEntryIntent = new Intent(this, typeof(PINEntryActivity));
                pinEntryIntent.PutExtra("fromref", (int)PinEntryCallingRef.HomeScreenActivityRef);
                this.StartActivityForResult(pinEntryIntent, 0);
                return;
            }
            else
            {
                if (SecStatus == SecResultCode.SEC_ERROR_CASE)
                {
                    ddpmsInstance.AppGlobalError = ErrorCodes.GeneralDbKeyNormalOperror;
                    FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    // The error dialogs in this method are titled with the deleting_pc string
                    // instead of the app name.
                    DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.deleting_pc, AppErrorState.Generic, this);
                    errorDialog.Show(transaction, "SecResultCode.SEC_ERROR_CASE Error");
                    return;
                }

                if (SecureDatabaseAccess.DeleteOneSecureRecord(InitData.LastSelectedId))
                {
                    ddpmsInstance.RemoveRecord(InitData.LastSelectedId);
                    RefreshDrawerMenu(true);
                }
                else
                {
                    FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    DdpErrorHandler errorDialog = new DdpErrorHandler(Resource.String.deleting_pc, AppErrorState.Generic, this, DdpErrorType.ErrorWarning);
                    errorDialog.Show(transaction, "DB DeleteOneSecureRecord Error");
                }                
            }
        }
    }
}
