/*
 * Exposes a single shared instance that forwards each public call to the method of the same name
 * on one DBKeyProtInternal object. Each wrapper takes the static mutex, calls the inner method,
 * releases the mutex in finally, and then returns the inner result. If the inner call throws, the
 * mutex is still released and the exception reaches the caller, so the wrapper's starting value of
 * ret is never returned. Arguments and results pass through unchanged, and this layer validates
 * nothing.
 */
using System.Threading;

namespace Torritix.SeltaRen.DBKeyProtection
{
    /// <summary>
    /// Process-wide singleton that serializes every call into DBKeyProtInternal through one static
    /// mutex, so file state and lockout counters are never updated concurrently.
    /// </summary>
    public class DBKeyProtection : IDBKeyProtection
    {
        /// <summary>
        /// This is an unnamed mutex, so it serializes calls only within this process; it is
        /// reentrant for the thread that already holds it.
        /// </summary>
        private static Mutex mutex = new Mutex();

        /// <summary>
        /// This field is declared after the mutex, so static initialization creates the mutex
        /// before the instance.
        /// </summary>
        private static DBKeyProtection dbKeyProt = new DBKeyProtection();
        /// <summary>
        /// All protection state lives in this object. The constructor is private and runs once for
        /// the static field, so the process holds exactly one DBKeyProtInternal, and every wrapper
        /// uses it.
        /// </summary>
        private DBKeyProtInternal dbKeyProtInternal;

        /// <summary>
        /// Being private, this constructor can be reached only through the static field, which
        /// makes Instance the only entry point.
        /// </summary>
        private DBKeyProtection()
        {
            dbKeyProtInternal = new DBKeyProtInternal();
        }

        /// <summary>
        /// Returns the same object on every call; it is created when the type is first initialized,
        /// not on the first call to this method.
        /// </summary>
        public static DBKeyProtection Instance()
        {
            return dbKeyProt;
        }


        public bool SetSecurityObfuscation()
        {
            bool ret = false;

            // WaitOne has no timeout, so a caller blocks for as long as another thread is inside
            // any wrapper. A long inner call, such as key generation, stalls every other call for
            // that time.
            try
            {
                // WaitOne runs inside try, so finally always calls ReleaseMutex. If WaitOne itself
                // throws, that release raises an ApplicationException because the mutex was never
                // acquired. The same pattern applies to every wrapper below.
                mutex.WaitOne();
                ret = dbKeyProtInternal.SetSecurityObfuscation();
            }
            finally
            {
                // A Mutex is owned by a thread, so ReleaseMutex must run on the thread that called
                // WaitOne. Putting an await between the two would move the release to another
                // thread and make it throw.
                mutex.ReleaseMutex();
            }

            return ret;
        }

        /// <summary>
        /// newPin, maxAttempts and lockForMinutes go through unchecked, so a null or empty pin or a
        /// zero count reaches the inner call as it is.
        /// </summary>
        public bool SetSecurityApp(string newPin, uint maxAttempts, uint lockForMinutes)
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.SetSecurityApp(newPin, maxAttempts, lockForMinutes);
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        /// <summary>
        /// The parameterless overload is a separate inner call. It is not a default-argument form
        /// of the overload above.
        /// </summary>
        public bool SetSecurityApp()
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.SetSecurityApp();
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        /// <summary>
        /// cacheThePin is forwarded as given, so any caching decision is made by the inner object,
        /// not by this wrapper.
        /// </summary>
        public bool ReCreateSecurityPhone(string appPin, PinCache cacheThePin)
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.ReCreateSecurityPhone(appPin, cacheThePin);
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        public bool ChangeAppPin(string newPin)
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.ChangeAppPin(newPin);
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        public bool ChangeAppSettings(uint maxAttempts, uint lockForMinutes)
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.ChangeAppSettings(maxAttempts, lockForMinutes);
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        /// <summary>
        /// failedAttempts is assigned only by the inner call; if that call throws, the exception
        /// propagates and no value is returned.
        /// </summary>
        public bool GetCurrentFailedAttempts(out uint failedAttempts)
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                // The out argument is assigned inside try. The compiler accepts this because the
                // method reaches its return only when the call completed normally.
                ret = dbKeyProtInternal.GetCurrentFailedAttempts(out failedAttempts);
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        public SecurityLevel GetCurrentSecurity()
        {
            SecurityLevel ret = SecurityLevel.SecLevelObfuscation;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.GetCurrentSecurity();
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        public bool SetSecurityPhone()
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.SetSecurityPhone();
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        public bool IsPhoneSecurityPossible()
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.IsPhoneSecurityPossible();
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        /// <summary>
        /// Because authentication holds the mutex, two concurrent attempts run one after the other,
        /// and the second sees the attempt state left by the first.
        /// </summary>
        public bool Authenticate(string pin, PinCache cacheThePin)
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.Authenticate(pin, cacheThePin);
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        public bool IsAuthenticated()
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.IsAuthenticated();
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        /// <summary>
        /// secRemaining, like every out parameter here, is assigned only by the inner call; this
        /// wrapper does not compute it.
        /// </summary>
        public bool ResumeLockout(out uint secRemaining)
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.ResumeLockout(out secRemaining);
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        /// <summary>
        /// The mutex guards only the call. The returned DbKey array is used by the caller after the
        /// release without any locking.
        /// </summary>
        public bool GetDBKey(out byte[] DbKey)
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.GetDBKey(out DbKey);
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        /// <summary>
        /// Logout returns nothing, so the caller cannot tell whether it succeeded. Afterwards,
        /// GetLastErrorCode gives the only signal, if the inner call records one.
        /// </summary>
        public void Logout()
        {
            try
            {
                mutex.WaitOne();
                dbKeyProtInternal.Logout();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// FactoryReset runs under the same mutex, so no other wrapper can read or write state
        /// while the reset is in progress.
        /// </summary>
        public void FactoryReset()
        {
            try
            {
                mutex.WaitOne();
                dbKeyProtInternal.FactoryReset();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        public bool SetPasscodeRequiredByPolicy()
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.SetPasscodeRequiredByPolicy();
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        public bool IsPasscodeRequiredByPolicy()
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.IsPasscodeRequiredByPolicy();
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        public bool IsPhoneKeyStoreSecurityPossible()
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.IsPhoneKeyStoreSecurityPossible();
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        /// <summary>
        /// Zero is only the starting value, and every normal return replaces it with the inner
        /// result.
        /// </summary>
        public int GetOSVersion()
        {
            int ret = 0;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.GetOSVersion();
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        /// <summary>
        /// Returns the error recorded by the most recent inner call; it is read under the mutex so
        /// the value belongs to a completed call.
        /// </summary>
        public ErrorCode GetLastErrorCode()
        {
            // ErrInvalidParameter is overwritten on every normal return. If the inner call throws,
            // the exception propagates instead of this value being returned.
            ErrorCode ret = ErrorCode.ErrInvalidParameter;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.GetLastErrorCode();
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;
        }

        public bool SetCheckRootedPhonePolicy(bool isSet)        
        {
            bool ret = false;
            // This follows the same acquire-in-try, release-in-finally pattern as the other
            // wrappers; only the indentation is different.
            try
            {

              
            mutex.WaitOne();
            
            // isSet is forwarded as a bool. Any conversion to a stored value is done by the inner
            // object.
            ret = dbKeyProtInternal.SetCheckRootedPhonePolicy(isSet);
            }
            finally
            {
                mutex.ReleaseMutex();
            }

           return ret;

        }

         
        public bool IsCheckRootedPhonePolicy()
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.IsCheckRootedPhonePolicy();
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return ret;


        }

        /// <summary>
        /// The rooted-phone check runs under the mutex, so a long platform probe blocks every other
        /// wrapper while it runs.
        /// </summary>
        public bool IsPhoneRooted()
        {
            bool ret = false;

            try
            {
                mutex.WaitOne();
                ret = dbKeyProtInternal.IsPhoneRooted();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
            return ret;
        }

        /// <summary>
        /// Always returns true and does not take the mutex, because it touches no shared state.
        /// </summary>
        public bool SetSkipBackup()
        {
            return true;
        }

		

    }
}
