/*
 * Tracks user inactivity in static fields shared by all callers. When app-level security is on,
 * ExtendSession reports whether less than five minutes have passed since the previous call and
 * stamps the current time.
 */
using Java.Lang;

namespace Torritix.SeltaRen.DroidApp
{
    public class DroidActiveSession
    {
        private const int InactiveTimeOut = 5 * 60 * 1000; //300000.; is 5 minutes

        private static long LastInteractionTime;

        private static bool AppLvlSecEnabled;

        private static DroidActiveSession sInstance = null;

        private DroidActiveSession()
        {
            
        }

        public static DroidActiveSession Instance
        {
            get
            {
                {
                    if (sInstance == null)
                    {
                        sInstance = new DroidActiveSession();
                        LastInteractionTime = JavaSystem.CurrentTimeMillis();
                    }
                    return sInstance;
                }
            }
        }

        public void SetAppLevelSecurity(bool applvlflag)
        {
            AppLvlSecEnabled = applvlflag;
            if (!applvlflag)
            {
                // Zero makes the next ExtendSession count the elapsed time as none.
                LastInteractionTime = 0;
            }
        }

        /// <summary>
        /// Example: a last call at 1,000,000 ms and now 1,200,000 gives 200,000 elapsed, which is
        /// under 300,000, so the result is true; exactly 300,000 gives false. A zero timestamp
        /// counts as fresh, and a clock moved back returns false.
        /// </summary>
        public bool ExtendSession()
        {
            if (AppLvlSecEnabled)
            {
                long currentTime = JavaSystem.CurrentTimeMillis();
                long elapsedTime = currentTime - LastInteractionTime;
                if (LastInteractionTime == 0)
                    elapsedTime = 0;
                LastInteractionTime = currentTime;
                if (elapsedTime < 0)
                    return false;
                if ((InactiveTimeOut - elapsedTime) > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return true;
            }
        }
    }
}
