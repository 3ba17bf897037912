using Android.Host;
using Torritix.SeltaRen.DroidApp;
using Xunit;
using static Tests.Phone;

namespace Tests
{
    /// <summary>The app's jobs, driven through the stand-in device as examples/Phone drives it.</summary>
    public class AppTests
    {
        /// <summary>J1: the walkthrough has five pages, Next jumps to the last, its button leads to PIN creation.</summary>
        [Fact]
        public void FirstLaunchWalkthroughLeadsToPinCreation()
        {
            TestData.Clear();
            Device.Start(typeof(SplashActivity).Assembly);
            Assert.Contains("SplashViewPagerActivity: ", Screen);
            Act("tap welcome_next_btn");
            Assert.Contains("Button enroll_done_btn", Screen);
            string[] buttons = { "welcome_next_btn", "splash_screen_next_btn", "manage_dev_btn", "covr_data_next_btn", "enroll_done_btn" };
            for (int page = 0; page < buttons.Length; page++)
            {
                Act("page " + page);
                Assert.Contains("Button " + buttons[page], Screen);
            }
            Act("tap enroll_done_btn");
            string screen = Screen;
            Assert.Contains("PINCreateActivity: ", screen);
            Assert.Contains("EditText etbPin", screen);
        }
    }
}
