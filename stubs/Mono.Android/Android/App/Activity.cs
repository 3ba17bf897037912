// Stand-in for Mono.Android's Android.App.Activity (with Result and ActivityAttribute): a screen on
// the stand-in device's activity stack. Android.Host.Device creates it by reflection and runs its
// lifecycle on the UI thread; results go back to the activity or fragment that asked.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : Context
    {
        readonly List<(Fragment fragment, int requestCode, Result resultCode, Intent data)> results = new List<(Fragment, int, Result, Intent)>();
        FragmentManager fragmentManager;
        bool menuMade;

        public Activity()
        {
            Content = new FrameLayout(this) { Id = Android.Resource.Id.Content, Token = new WindowToken() };
        }

        /// <summary>The window's content (android:id/content).</summary>
        internal FrameLayout Content { get; }

        /// <summary>0 new, 2 created or stopped, 3 started or paused, 4 resumed, -1 destroyed.</summary>
        internal int State { get; private set; }

        internal List<FragmentManager> FragmentManagers { get; } = new List<FragmentManager>();

        internal Activity Caller { get; set; }

        internal Fragment CallerFragment { get; set; }

        internal int RequestCode { get; set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal string Title { get; set; }

        internal Menu OptionsMenu { get; private set; }

        public Intent Intent { get; set; }

        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);

        public LayoutInflater LayoutInflater => LayoutInflater.FromContext(this);

        public MenuInflater MenuInflater => new MenuInflater(this);

        public void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Content);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Content.FindViewById<T>(id);
        }

        public void SetTitle(int titleId)
        {
            Title = GetString(titleId);
        }

        public override void StartActivity(Intent intent)
        {
            Device.StartActivity(intent, this, null, -1);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.StartActivity(intent, this, null, requestCode);
        }

        public void SetResult(Result resultCode)
        {
            ResultCode = resultCode;
        }

        public void Finish()
        {
            Device.Finish(this);
        }

        public void InvalidateOptionsMenu()
        {
            Device.Post(MakeOptionsMenu);
        }

        public void RunOnUiThread(Action action)
        {
            Device.RunOnUiThread(action);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnUserInteraction()
        {
        }

        /// <summary>Pops a fragment back stack if there is one, else finishes.</summary>
        public virtual void OnBackPressed()
        {
            foreach (FragmentManager manager in FragmentManagers)
                if (manager.PopBackStackNow())
                    return;
            Finish();
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnPrepareOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        internal void PerformCreate()
        {
            // OnCreate always gets a null Bundle here, while Android hands the saved state to an
            // activity it recreates.
            OnCreate(null);
            Dispatch(2);
            PerformStart();
            OnPostCreate(null);
            PerformResume();
        }

        internal void PerformStart()
        {
            if (State == 2)
                Dispatch(3);
        }

        /// <summary>Delivers the results that came back while it was away, then resumes.</summary>
        internal void PerformResume()
        {
            if (State != 3)
                return;
            foreach (var r in results.ToArray())
            {
                results.Remove(r);
                if (r.fragment == null)
                    OnActivityResult(r.requestCode, r.resultCode, r.data);
                else if (r.fragment.Activity == this)
                    r.fragment.OnActivityResult(r.requestCode, r.resultCode, r.data);
            }
            OnResume();
            Dispatch(4);
            if (!menuMade)
                InvalidateOptionsMenu();
            menuMade = true;
        }

        internal void PerformPause()
        {
            if (State != 4)
                return;
            Dispatch(3);
            OnPause();
        }

        internal void PerformStop()
        {
            if (State != 3)
                return;
            Dispatch(2);
            OnStop();
        }

        internal void PerformDestroy()
        {
            PerformPause();
            PerformStop();
            Dispatch(0);
            OnDestroy();
            State = -1;
        }

        internal void AddResult(Fragment fragment, int requestCode, Result resultCode, Intent data)
        {
            results.Add((fragment, requestCode, resultCode, data));
        }

        void Dispatch(int state)
        {
            State = state;
            foreach (FragmentManager manager in FragmentManagers.ToArray())
                manager.Dispatch(state);
        }

        void MakeOptionsMenu()
        {
            if (State <= 0)
                return;
            var menu = new Menu();
            OptionsMenu = OnCreateOptionsMenu(menu) && OnPrepareOptionsMenu(menu) ? menu : null;
        }

        sealed class WindowToken : Java.Lang.Object, IBinder
        {
        }
    }

    /// <summary>
    /// Only Canceled (0) and Ok (-1) are defined here; Android's Result also has FirstUser (1).
    /// </summary>
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public string Theme { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public SoftInput WindowSoftInputMode { get; set; }
    }

    /// <summary>
    /// Service has no members here, while Android's Service declares lifecycle callbacks such as
    /// OnCreate, OnStartCommand and OnBind.
    /// </summary>
    public abstract class Service : Context
    {
    }
}
