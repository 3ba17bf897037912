/*
 * Page shown when no computers are enrolled. It inflates NoEnrolledComputersPage, applies the
 * custom font, and fills the message from two string resources. The "try again" button is wired to
 * start EnrollActivity. Before returning the view, it sets the static
 * HomeScreenWithMenuActivity.NeedShortOptionMenu and invalidates the options menu, so the host
 * rebuilds its menu in the short form.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Torritix.SeltaRen.DroidApp
{
    public class NoEnrollmentsFragment : Android.App.Fragment
    {
        public NoEnrollmentsFragment() : base()
        {
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        //http://forums.xamarin.com/discussion/5375/how-to-get-the-button-click-event-in-dialogfragment
        //http://developer.android.com/guide/topics/ui/dialogs.html
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // if this page is null, we don't need to do anything. Return because there isn't anything to inflate
            if (container == null)
            {
                // With no container, the fragment has no UI to show, so nothing is inflated and
                // the menu flag and title are left untouched.
                return null;
            }

            // New Fonts
            Typeface custom_font = Typeface.CreateFromAsset(Activity.Assets, "MuseoSansForTorritix-300.otf");
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself. Attaching it here as well would give the view two parents.
            View v = inflater.Inflate(Resource.Layout.NoEnrolledComputersPage, container, false);
            // This is set before InvalidateOptionsMenu below, so the rebuilt menu already sees the
            // flag.
            HomeScreenWithMenuActivity.NeedShortOptionMenu = true;

            TextView myNoEnrollH = v.FindViewById<TextView>(Resource.Id.noEnrollComp);
            TextView myNoEnrollments = v.FindViewById<TextView>(Resource.Id.noEnrollments);
            Button myTryAgain = v.FindViewById<Button>(Resource.Id.tryAgain);
            myNoEnrollH.Typeface = custom_font;
            myNoEnrollments.Typeface = custom_font;
            myTryAgain.SetTypeface(custom_font, TypefaceStyle.Normal);
            // The two strings are joined with a blank line between them, in plain text rather than
            // HTML.
            myNoEnrollments.Text = Resources.GetString(Resource.String.noEnroll) + "\n\n" + Resources.GetString(Resource.String.enrollPromptTrailer);
            

            // The handler is attached to the newly inflated button, so each view creation wires
            // exactly one handler.
            myTryAgain.Click += delegate(System.Object sender, System.EventArgs e)
            {
                EnrollPC();
            };

            Activity.SetTitle(Resource.String.ApplicationName);
            Activity.InvalidateOptionsMenu();
                    
            return v;
        }


        private void EnrollPC()
        {
            Intent enrollActivity = new Intent();
            enrollActivity.SetClass(Activity, typeof(EnrollActivity));
            // EnrollActivity is started without extras, so its ReEnrollPc ends up null and
            // enrollment starts as a new computer.
            StartActivity(enrollActivity);
        }
    }
}
