// Stand-in for Mono.Android's Android.App.Fragment, FragmentManager, FragmentTransaction and
// PopBackStackFlags: fragments follow their activity's lifecycle, go into a container view of the
// activity (or none), and transactions run on the UI thread with a back stack.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        public Bundle Arguments { get; set; }

        public Activity Activity => FragmentManager?.Host;

        public FragmentManager FragmentManager { get; internal set; }

        /// <summary>
        /// A fragment with no manager gets a NullReferenceException here, unlike Android, where
        /// getResources on a fragment not attached to an activity throws IllegalStateException.
        /// </summary>
        public Resources Resources => Activity.Resources;

        public string Tag { get; internal set; }

        public bool RetainInstance { get; set; }

        /// <summary>0 none, 1 created, 2 view created, 3 started, 4 resumed.</summary>
        internal int State { get; set; }

        internal int ContainerId { get; set; }

        internal bool Detached { get; set; }

        internal View View { get; private set; }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public void StartActivity(Intent intent)
        {
            Device.StartActivity(intent, Activity, this, -1);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.StartActivity(intent, Activity, this, requestCode);
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        /// <summary>Makes the fragment's view and puts it into its container.</summary>
        internal virtual void CreateView()
        {
            ViewGroup container = null;
            if (ContainerId != 0 && (container = Activity.FindViewById<View>(ContainerId) as ViewGroup) == null)
                throw new InvalidOperationException("No view found for id 0x" + ContainerId.ToString("x") + " for fragment " + GetType().Name);
            // The saved state is always null in this stub, here and in OnCreate, since no state is
            // kept; Android passes the saved bundle when it re-creates a fragment.
            View = OnCreateView(Activity.LayoutInflater, container, null);
            if (View != null && container != null)
                container.AddView(View);
        }

        internal virtual void DestroyView()
        {
            View?.Parent?.RemoveView(View);
            View = null;
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        readonly List<Fragment> added = new List<Fragment>();
        int hostState;

        internal FragmentManager(Activity host)
        {
            Host = host;
            hostState = Math.Max(0, host.State);
            host.FragmentManagers.Add(this);
        }

        internal Activity Host { get; }

        public int BackStackEntryCount => backStack.Count;

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        public Fragment FindFragmentByTag(string tag)
        {
            return added.LastOrDefault(f => f.Tag == tag);
        }

        public Fragment FindFragmentById(int id)
        {
            return added.LastOrDefault(f => f.ContainerId == id && !f.Detached);
        }

        internal void Enqueue(FragmentTransaction transaction)
        {
            lock (pending)
                pending.Add(transaction);
            Device.Post(ExecutePending);
        }

        /// <summary>The activity's state moved: pending transactions run (once it is created) and every fragment follows.</summary>
        internal void Dispatch(int state)
        {
            hostState = Math.Max(0, state);
            if (hostState >= 2)
                ExecutePending();
            foreach (Fragment f in added.ToArray())
                Move(f, hostState);
        }

        void ExecutePending()
        {
            while (true)
            {
                FragmentTransaction t;
                lock (pending)
                {
                    if (pending.Count == 0)
                        return;
                    t = pending[0];
                    pending.RemoveAt(0);
                }
                foreach (FragmentTransaction.Op op in t.Ops)
                {
                    if (op.Kind != FragmentTransaction.AddOp)
                        foreach (Fragment f in op.Kind == FragmentTransaction.RemoveOp ? new List<Fragment> { op.Fragment } : added.Where(f => f.ContainerId == op.ContainerId && f != op.Fragment).ToList())
                        {
                            op.Removed.Add(f);
                            RemoveNow(f, t.OnBackStack);
                        }
                    if (op.Kind != FragmentTransaction.RemoveOp)
                        AddNow(op.Fragment, op.ContainerId, op.Tag);
                }
                if (t.OnBackStack)
                    backStack.Add(t);
            }
        }

        /// <summary>Undoes the last transaction on the back stack.</summary>
        internal bool PopBackStackNow()
        {
            if (backStack.Count == 0)
                return false;
            FragmentTransaction t = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            foreach (FragmentTransaction.Op op in Enumerable.Reverse(t.Ops))
            {
                if (op.Kind != FragmentTransaction.RemoveOp)
                    RemoveNow(op.Fragment, false);
                foreach (Fragment f in op.Removed)
                    AddNow(f, f.ContainerId, f.Tag);
            }
            return true;
        }

        internal void AddNow(Fragment f, int containerId, string tag)
        {
            f.ContainerId = containerId;
            f.Tag = tag ?? f.Tag;
            f.Detached = false;
            f.FragmentManager = this;
            // Adding a fragment that is already added only moves it again here; Android throws
            // IllegalStateException.
            if (!added.Contains(f))
                added.Add(f);
            Move(f, hostState);
        }

        /// <summary>Takes the fragment out; one kept for the back stack only loses its view.</summary>
        internal void RemoveNow(Fragment f, bool keep)
        {
            added.Remove(f);
            Move(f, keep ? 1 : 0);
        }

        internal void Detach(Fragment f)
        {
            f.Detached = true;
            Move(f, hostState);
        }

        internal void Attach(Fragment f)
        {
            f.Detached = false;
            Move(f, hostState);
        }

        void Move(Fragment f, int target)
        {
            if (f.Detached)
                target = Math.Min(target, 1);
            // Only these callbacks run in this stub; Android also calls onAttach,
            // onActivityCreated and onViewCreated on the way up, and onDestroyView and onDetach on
            // the way down.
            while (f.State < target)
            {
                if (f.State == 0)
                    f.OnCreate(null);
                else if (f.State == 1)
                    f.CreateView();
                else if (f.State == 2)
                    f.OnStart();
                else
                    f.OnResume();
                f.State++;
            }
            while (f.State > target)
            {
                if (f.State == 4)
                    f.OnPause();
                else if (f.State == 3)
                    f.OnStop();
                else if (f.State == 2)
                    f.DestroyView();
                else
                {
                    f.OnDestroy();
                    f.FragmentManager = null;
                }
                f.State--;
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal const int AddOp = 1, ReplaceOp = 2, RemoveOp = 3;
        readonly FragmentManager manager;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        internal List<Op> Ops { get; } = new List<Op>();

        internal bool OnBackStack { get; private set; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            return With(AddOp, containerViewId, fragment, null);
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            return With(AddOp, 0, fragment, tag);
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            return With(ReplaceOp, containerViewId, fragment, null);
        }

        internal FragmentTransaction RemoveFragment(Fragment fragment)
        {
            return With(RemoveOp, 0, fragment, null);
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            // The name is ignored in this stub; Android keeps it with the back stack entry.
            OnBackStack = true;
            return this;
        }

        /// <summary>Runs the transaction later on the UI thread, as on Android.</summary>
        public int Commit()
        {
            // Nothing here stops a second Commit or a commit after the activity has saved its
            // state; Android throws IllegalStateException in both cases.
            manager.Enqueue(this);
            return OnBackStack ? manager.BackStackEntryCount : -1;
        }

        FragmentTransaction With(int kind, int containerViewId, Fragment fragment, string tag)
        {
            Ops.Add(new Op { Kind = kind, ContainerId = containerViewId, Fragment = fragment, Tag = tag });
            return this;
        }

        internal sealed class Op
        {
            public int Kind;
            public int ContainerId;
            public Fragment Fragment;
            public string Tag;
            public readonly List<Fragment> Removed = new List<Fragment>();
        }
    }

    [Flags]
    public enum PopBackStackFlags
    {
        Inclusive = 1,
    }
}
