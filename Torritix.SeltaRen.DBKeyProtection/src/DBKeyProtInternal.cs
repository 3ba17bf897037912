using System;
using System.Threading;
using System.Timers;

namespace Torritix.SeltaRen.DBKeyProtection
{
    /// <summary>
    /// Several fields are static, so the lockout state, the error code and the DBAccess instance
    /// are shared by every instance, and each constructor call replaces the shared DBAccess.
    /// </summary>
    public class DBKeyProtInternal : IDBKeyProtection
    {
        private const uint _dbKeySize = 64;

        /// <summary>
        /// Set only by a successful Authenticate and cleared by Logout. It gates every operation
        /// that must decrypt or rewrite an app-level, PIN-protected key.
        /// </summary>
        private bool _isAuthenticated;
        /// <summary>
        /// Cache mode from the last Authenticate. Unless it is PinCacheUntilLogout, operations log
        /// out right after using the PIN, so each further app-level use needs a new Authenticate.
        /// </summary>
        private PinCache _cachePINSetting;

        private static DBAccess _dbAccess = null;
        private ProtectionObfuscation _protObf;
        private ProtectionApplication _protApp;
        private ProtectionPhone _protPhone;
        private DNetCrypto _dnetCrypto;

        private static System.Timers.Timer _timer;
        /// <summary>
        /// True once the stored version is at least the new-crypto version. SetCrypto sets it from
        /// the store and Upgrade sets it after converting; from then on both do nothing.
        /// </summary>
        private bool _isUpgraded;

        /// <summary>
        /// Last outcome, read by GetLastErrorCode. It is static, so it is shared across instances
        /// and is also written by the lockout timer callback, which runs on a thread-pool thread.
        /// </summary>
        private static ErrorCode _errorCode;
        /// <summary>
        /// Lockout state kept by StartLockoutTimer: _maxSeconds is the lockout length and
        /// _startTime its start, from which GetRemainingSeconds derives the time left.
        /// </summary>
        private static bool _isLockedOut;
        private static uint _maxSeconds;
        private static DateTime _startTime;

        /// <summary>
        /// Used only by IsPhoneRooted.
        /// </summary>
        private IPhoneState _phoneState;

        // constructor
        public DBKeyProtInternal()
        {
            _isAuthenticated = false;
            _cachePINSetting = PinCache.PinCacheDisabled;
            _dbAccess = new DBAccess();
            _protObf = new ProtectionObfuscation();
            _protApp = new ProtectionApplication();
            _protPhone = new ProtectionPhone();
            _dnetCrypto = new DNetCrypto();

            _phoneState = new AndroidPhoneState();

            // Runs after the protectors are built, because it passes the stored version to the
            // phone and app protectors.
            SetCrypto();
        }

        private ErrorCode ReEncryptAndSetLevel(SecurityLevel currentLevel, SecurityLevel newLevel)
        {
            ErrorCode errorCode = ErrorCode.ErrSuccess;
            byte[] dbKey;

            switch(currentLevel)
            {
                case SecurityLevel.SecLevelObfuscation:
                case SecurityLevel.SecLevelPhoneObf:
                    errorCode = _protObf.Decrypt(out dbKey);
                    break;

                case SecurityLevel.SecLevelApp:
                    errorCode = _protApp.Decrypt(out dbKey, false);
                    break;

                case SecurityLevel.SecLevelPhone:
                    errorCode = _protPhone.Decrypt(out dbKey);
                    break;

                default:
                    return ErrorCode.ErrInvalidParameter;
            }

            if(errorCode == ErrorCode.ErrSuccess)
            {
                // A decrypt that reports success but yields no key becomes a crypto error, so
                // nothing is saved under the new level.
                if(dbKey == null)
                {
                    return ErrorCode.ErrCryptoError;
                }
                switch(newLevel)
                {
                    case SecurityLevel.SecLevelObfuscation:
                        errorCode = _protObf.EncryptAndSave(dbKey);
                        break;

                    case SecurityLevel.SecLevelPhoneObf:
                        errorCode = _protObf.EncryptAndSave(dbKey);
                        // The level is written only after the save succeeded, so a failed save
                        // leaves the stored level pointing at the old protection.
                        if((errorCode == ErrorCode.ErrSuccess) && !_dbAccess.SetSecurityLevel((uint) SecurityLevel.SecLevelPhoneObf))
                        {
                            errorCode = ErrorCode.ErrDBOperationFailed;
                        }
                        break;

                    case SecurityLevel.SecLevelApp:
                        errorCode = _protApp.EncryptAndSave(dbKey);
                        break;

                    case SecurityLevel.SecLevelPhone:
                        errorCode = _protPhone.EncryptAndSave(dbKey);
                        break;

                    default:
                        return ErrorCode.ErrInvalidParameter;
                }
            }

            // Zeroes the plaintext key so it does not stay in memory after the move.
            if(dbKey != null)
            {
                Array.Clear(dbKey, 0, dbKey.Length);
            }

            return errorCode;
        }

        /// <summary>
        /// Decrypts the key with the current level's protector and hands it, with the new PIN, to
        /// the app protector for re-encryption. The returned code is the one from
        /// _protApp.ReEncryptChangePin.
        /// </summary>
        private ErrorCode ReEncryptChangePin(SecurityLevel currentLevel, string newPin)
        {
            ErrorCode errorCode = ErrorCode.ErrSuccess;
            byte[] dbKey = null;

            switch(currentLevel)
            {
                case SecurityLevel.SecLevelObfuscation:
                case SecurityLevel.SecLevelPhoneObf:
                    errorCode = _protObf.Decrypt(out dbKey);
                    break;

                case SecurityLevel.SecLevelApp:
                    errorCode = _protApp.Decrypt(out dbKey, false);
                    break;

                case SecurityLevel.SecLevelPhone:
                    errorCode = _protPhone.Decrypt(out dbKey);
                    break;

                default:
                    return ErrorCode.ErrInvalidParameter;
            }

            errorCode = _protApp.ReEncryptChangePin(currentLevel, dbKey, newPin);

            if(dbKey != null)
            {
                Array.Clear(dbKey, 0, dbKey.Length);
            }
            return errorCode;
        }

        // backwards compatible method
        public bool SetSecurityObfuscation()
        {
            return kpSetSecurityObfuscation(false);
        }

        public bool kpSetSecurityObfuscation(bool isPhoneObf)
        {
            uint currentLevel;
            SecurityLevel newLevel = SecurityLevel.SecLevelObfuscation;

            if(isPhoneObf)
            {
                newLevel = SecurityLevel.SecLevelPhoneObf;
            }

            if(_dbAccess.GetSecurityLevel(out currentLevel) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            // With no key stored there is nothing to re-encrypt; recording the level decides how
            // GetDBKey will save the key it generates.
            if(_dbAccess.IsDBKeyInDB() == false)
            {
                if(!_dbAccess.SetSecurityLevel((uint) newLevel))
                {
                    _errorCode = ErrorCode.ErrDBOperationFailed;
                    return false;
                }
            }
            //API level: SecLevelApp to SecLevelObfuscation or SecLevelApp to SecLevelPhoneObf
            else if(currentLevel == (uint) SecurityLevel.SecLevelApp)
            {
                if(_isAuthenticated)
                {
                    _errorCode = ReEncryptAndSetLevel((SecurityLevel) currentLevel, newLevel);

                    if(_errorCode != ErrorCode.ErrSuccess)
                    {
                        // Logging out on failure leaves no authenticated session after a failed
                        // re-encryption.
                        Logout();
                        return false;
                    }
                    // Outside until-logout caching, the session ends after this single use of the
                    // PIN.
                    if(_cachePINSetting != PinCache.PinCacheUntilLogout)
                    {
                        Logout();
                    }
                }
                else
                {
                    _errorCode = ErrorCode.ErrAuthenticationRequired;
                    return false;
                }
            }
            //API level: SecLevelPhone to SecLevelObfuscation or SecLevelPhoneObf
            else if(currentLevel == (uint) SecurityLevel.SecLevelPhone)
            {
                _errorCode = ReEncryptAndSetLevel((SecurityLevel) currentLevel, newLevel);
                
                if(_errorCode != ErrorCode.ErrSuccess)
                {
                    return false;
                }
            }
            else if(newLevel == SecurityLevel.SecLevelPhoneObf)
            {
                if(!_dbAccess.SetSecurityLevel((uint) SecurityLevel.SecLevelPhoneObf))
                {
                    _errorCode = ErrorCode.ErrDBOperationFailed;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Puts the key under PIN protection and then stores the attempt limit and lockout minutes.
        /// With no key yet, a new random key is saved under the PIN. At the app level, the caller
        /// must be authenticated and only the PIN changes. At any other level, the key is moved to
        /// app protection with the new PIN and the session is logged out. The limits are written
        /// last, so a failed key step leaves them unchanged.
        /// </summary>
        public bool SetSecurityApp(string pin, uint maxAttempts, uint lockForMinutes)
        {
            uint currentLevel;

            if(_dbAccess.GetSecurityLevel(out currentLevel) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            if(_dbAccess.IsDBKeyInDB() == false)
            {
                byte[] dbKey;
                if(_dnetCrypto.RandomGenerator(_dbKeySize, out dbKey) == false)
                {
                    _errorCode = ErrorCode.ErrCryptoError;
                    return false;
                }

                // The PIN is handed to the app protector before the save that follows.
                _protApp.SetPin(pin);
                _errorCode = _protApp.EncryptAndSave(dbKey);
                if(_errorCode != ErrorCode.ErrSuccess)
                {
                    Logout();
                    return false;
                }

                if(dbKey != null)
                {
                    Array.Clear(dbKey, 0, dbKey.Length);
                }
            }
            //API level: SecLevelApp to SecLevelApp
            // PIN change only
            else if(currentLevel == (uint) SecurityLevel.SecLevelApp)
            {
                if(_isAuthenticated)
                {
                    _errorCode = _protApp.ReEncryptChangePinLevel(pin);
                    if(_errorCode != ErrorCode.ErrSuccess)
                    {
                        Logout();
                        return false;
                    }
                    if(_cachePINSetting != PinCache.PinCacheUntilLogout)
                    {
                        Logout();
                    }
                }
                else
                {
                    _errorCode = ErrorCode.ErrAuthenticationRequired;
                    return false;
                }
            }
            else
            {
                // As in the no-key case, the PIN goes to the app protector before
                // ReEncryptAndSetLevel saves under the app level.
                _protApp.SetPin(pin);

                _errorCode = ReEncryptAndSetLevel((SecurityLevel) currentLevel, SecurityLevel.SecLevelApp);
                if(_errorCode != ErrorCode.ErrSuccess)
                {
                    Logout();
                    return false;
                }
                // Logs out even on success, whatever the cache mode, so the next app-level use
                // needs a fresh Authenticate with the new PIN.
                Logout();
            }

            // Change the max attempts and lockminutes
            if(!_dbAccess.SetMaxAttempts(maxAttempts))
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                Logout();
                return false;
            }
            if(!_dbAccess.SetLockForMinutes(lockForMinutes))
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                Logout();
                return false;
            }

            _errorCode = ErrorCode.ErrSuccess;

            return true;
        }

        // for backwards compatibility
        public bool SetSecurityApp()
        {
            // Requires a PIN-encrypted key record, then lets the app protector switch to app
            // security without a new PIN.
            if(!_dbAccess.IsEncDBKeyPinInDB())
            {
                _errorCode = ErrorCode.ErrInvalidParameter;
                return false;
            }
        
            _errorCode = _protApp.SetAppSecurityNoPin();
            if(_errorCode == ErrorCode.ErrSuccess)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires a PIN-encrypted key record. At the app level the caller must be authenticated;
        /// at other levels this method checks no authentication. After re-encryption under newPin,
        /// the cache holds newPin when until-logout caching is on. At other levels a PIN must also
        /// already be cached; otherwise the session is logged out. After success the cache
        /// therefore holds newPin or nothing.
        /// </summary>
        public bool ChangeAppPin(string newPin)
        {
            uint currentLevel;

            if(_dbAccess.GetSecurityLevel(out currentLevel) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            if(_dbAccess.IsEncDBKeyPinInDB() == false)
            {
                _errorCode = ErrorCode.ErrInvalidParameter;
                return false;
            }

            //SecLevelApp to SecLevelApp
            if(currentLevel == (uint) SecurityLevel.SecLevelApp)
            {
                if(_isAuthenticated)
                {
                    _errorCode = ReEncryptChangePin((SecurityLevel) currentLevel, newPin);
                    if(_errorCode != ErrorCode.ErrSuccess)
                    {
                        Logout();
                        return false;
                    }
                    if(_cachePINSetting != PinCache.PinCacheUntilLogout)
                    {
                        Logout();
                    }
                    else
                    {
                        _protApp.SetPin(newPin);
                    }
                }
                else
                {
                    _errorCode = ErrorCode.ErrAuthenticationRequired;
                    return false;
                }
            }
            else
            {
                _errorCode = ReEncryptChangePin((SecurityLevel) currentLevel, newPin);
                if(_errorCode != ErrorCode.ErrSuccess)
                {
                    Logout();
                    return false;
                }

                if(_cachePINSetting == PinCache.PinCacheUntilLogout && _protApp.IsPinSet() == true)
                {
                    _protApp.SetPin(newPin);
                }
                else
                {
                    Logout();
                }
            }

            _errorCode = ErrorCode.ErrSuccess;

            return true;
        }

        /// <summary>
        /// Writes a new attempt limit and lockout length and requires a PIN-encrypted key record.
        /// At the app level, authentication is needed and a failed write logs out. At other levels,
        /// the values are written without authentication and without logout.
        /// </summary>
        public bool ChangeAppSettings(uint maxAttempts, uint lockForMinutes)
        {
            uint currentLevel;

            if(_dbAccess.GetSecurityLevel(out currentLevel) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            if(_dbAccess.IsEncDBKeyPinInDB() == false)
            {
                _errorCode = ErrorCode.ErrInvalidParameter;
                return false;
            }

            //SecLevelApp to SecLevelApp
            if(currentLevel == (uint) SecurityLevel.SecLevelApp)
            {
                if(_isAuthenticated)
                {
                    // Change the max attempts and lockminutes
                    if(!_dbAccess.SetMaxAttempts(maxAttempts))
                    {
                        _errorCode = ErrorCode.ErrDBOperationFailed;
                        Logout();
                        return false;
                    }
                    if(!_dbAccess.SetLockForMinutes(lockForMinutes))
                    {
                        _errorCode = ErrorCode.ErrDBOperationFailed;
                        Logout();
                        return false;
                    }
                    if(_cachePINSetting != PinCache.PinCacheUntilLogout)
                    {
                        Logout();
                    }
                }
                else
                {
                    _errorCode = ErrorCode.ErrAuthenticationRequired;
                    return false;
                }
            }
            else
            {
                if(!_dbAccess.SetMaxAttempts(maxAttempts))
                {
                    _errorCode = ErrorCode.ErrDBOperationFailed;
                    return false;
                }
                if(!_dbAccess.SetLockForMinutes(lockForMinutes))
                {
                    _errorCode = ErrorCode.ErrDBOperationFailed;
                    return false;
                }
            }

            _errorCode = ErrorCode.ErrSuccess;

            return true;
        }

        /// <summary>
        /// Reads the stored count of consecutive wrong PINs, which Authenticate increments and
        /// resets.
        /// </summary>
        public bool GetCurrentFailedAttempts(out uint failedAttempts)
        {
            if(_dbAccess.GetCurrentAttempt(out failedAttempts) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }
            return true;
        }

        public bool kpSetSecurityPhone()
        {
            uint currentLevel;

            if(_dbAccess.GetSecurityLevel(out currentLevel) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            if(_dbAccess.IsDBKeyInDB() == false)
            {
                if(!_dbAccess.SetSecurityLevel((uint) SecurityLevel.SecLevelPhone))
                {
                    _errorCode = ErrorCode.ErrDBOperationFailed;
                    return false;
                }
            }
            // SecLevelApp to SecLevelPhone
            else if(currentLevel == (uint) SecurityLevel.SecLevelApp)
            {
                if(_isAuthenticated)
                {
                    _errorCode = ReEncryptAndSetLevel((SecurityLevel) currentLevel, SecurityLevel.SecLevelPhone);

                    if(_errorCode != ErrorCode.ErrSuccess)
                    {
                        return false;
                    }
                    if(_cachePINSetting != PinCache.PinCacheUntilLogout)
                    {
                        Logout();
                    }
                }
                else
                {
                    _errorCode = ErrorCode.ErrAuthenticationRequired;
                    return false;
                }
            }
            // Any other level to SecLevelPhone
            else
            {
                _errorCode = ReEncryptAndSetLevel((SecurityLevel) currentLevel, SecurityLevel.SecLevelPhone);
                
                if(_errorCode != ErrorCode.ErrSuccess)
                {
                    return false;
                }
            }

            _errorCode = ErrorCode.ErrSuccess;
            
            return true;
        }

        // In web case, when upgrades occur, the keystore wil need to
        //  be recreated using the pin.
        public bool ReCreateSecurityPhone(string appPin, PinCache cacheThePin)
        {
            uint currentLevel;

            if(_dbAccess.GetSecurityLevel(out currentLevel) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            if(currentLevel != (uint) SecurityLevel.SecLevelPhone ||
               _dbAccess.IsDBKeyInDB() == false)
            {
                _errorCode = ErrorCode.ErrInvalidParameter;
                return false;
            }

            _errorCode = _protApp.SetAppSecurityNoPin();
            if(_errorCode != ErrorCode.ErrSuccess)
            {
                return false;
            }

            if(Authenticate(appPin, cacheThePin) == false)
            {
                Logout();
                return false;
            }

            if(kpSetSecurityPhone() == false)
            {
                Logout();
                return false;
            }
            
            _errorCode = ErrorCode.ErrSuccess;

            return true;
        }

        /// <summary>
        /// Returns true at once when already authenticated, and fails at once when this process is
        /// counting down a lockout. Otherwise it reads the counter, limit, lockout minutes and
        /// stored remaining lockout. A correct PIN resets the counter, opens the session and runs
        /// Upgrade. A wrong PIN increments the counter and may start a lockout.
        /// </summary>
        public bool Authenticate(string pin, PinCache cacheThePin)
        {
            if(_isAuthenticated)
            {
                return true;
            }

            if(_isLockedOut)
            {
                _errorCode = ErrorCode.ErrLockout;
                return false;
            }

            uint currentAttempt;
            
            if(_dbAccess.GetCurrentAttempt(out currentAttempt) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            uint maxAttempts;
            if(_dbAccess.GetMaxAttempts(out maxAttempts) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            uint minForLockout;
            if(_dbAccess.GetLockForMinutes(out minForLockout) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            uint secRemaining;
            if(_dbAccess.GetLockoutRemaining(out secRemaining) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            // A lockout still recorded in the store, for example from before a restart, resumes
            // for its remaining seconds. StartLockoutTimer sets ErrLockout as the error.
            if(secRemaining > 0)
            {
                StartLockoutTimer(secRemaining);
                return false;
            }

            // Stored before the PIN check, so after a failed check the mode stays set until the
            // next Logout or Authenticate.
            _cachePINSetting = cacheThePin;
            if(_protApp.Authenticate(pin, cacheThePin))
            {
                if(_dbAccess.SetCurrentAttempt(0) == false)
                {
                    _errorCode = ErrorCode.ErrDBOperationFailed;
                }
                
                _isAuthenticated = true;
            }
            else
            {
                // With maxAttempts 3 and lockForMinutes 5, the third wrong PIN makes
                // currentAttempt 3. Since 3 >= 3, a 300-second lockout starts. With maxAttempts 0
                // the counter keeps growing but never locks.
                currentAttempt++;
                if(_dbAccess.SetCurrentAttempt(currentAttempt) == false)
                {
                    _errorCode = ErrorCode.ErrDBOperationFailed;
                    return false;
                }

                // Lockout is disabled if maxAttempts is 0
                if(currentAttempt >= maxAttempts && maxAttempts != 0)
                {
                    StartLockoutTimer(minForLockout * 60);
                    return false;
                }

                _errorCode = ErrorCode.ErrAuthenticationFailed;
                return false;
            }
            
            // Runs only after a correct PIN because it needs the PIN; it does nothing once
            // _isUpgraded is set.
            Upgrade(pin);

            _errorCode = ErrorCode.ErrSuccess;

            return true;
        }

        /// <summary>
        /// Starts a repeating one-second timer whose callback writes the remaining seconds to the
        /// store. This lets a lockout outlive the process, to be picked up by ResumeLockout or
        /// Authenticate. The first tick comes one second after start.
        /// </summary>
        private static void StartLockoutTimer(uint timeIntervalSec)
        {
            _errorCode = ErrorCode.ErrLockout;

            _timer = new System.Timers.Timer(1000);

            _timer.Elapsed += OnTimedEvent;

            _timer.AutoReset = true;
            _timer.Enabled = true;

            _isLockedOut = true;
            _maxSeconds = timeIntervalSec;
            _startTime = System.DateTime.Now;
        }

        /// <summary>
        /// Ends the lockout by disposing the timer and clearing both the stored remaining time and
        /// the attempt counter. The next Authenticate then starts from zero attempts. It is called
        /// from the timer callback or from FactoryReset.
        /// </summary>
        private static void StopLockoutTimer()
        {
            _timer.Enabled = false;
            _timer.Close();
            _timer.Dispose();

            _errorCode = ErrorCode.ErrSuccess;
            if(_dbAccess.SetLockoutRemaining(0) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
            }

            if(_dbAccess.SetCurrentAttempt(0) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
            }

            _isLockedOut = false;
        }

        /// <summary>
        /// Gives the lockout length minus whole elapsed seconds, and goes negative once overdue.
        /// For example, a 300-second lockout with 120.7 s elapsed gives 300 − 120 = 180.
        /// </summary>
        private static int GetRemainingSeconds()
        {
            // Get the time remaining
            DateTime currentTime = System.DateTime.Now;
            TimeSpan elapsedTime = currentTime - _startTime;
            // Whole seconds elapsed, days included. Example: 1h 2m 5s gives 3725 seconds.
            int currentSec = (int) elapsedTime.TotalSeconds;

            return (int)_maxSeconds - currentSec;
        }

        /// <summary>
        /// Each tick persists the time left while some remains. Once the time reaches zero or
        /// below, the tick ends the lockout, but only if _isLockedOut is still set.
        /// </summary>
        private static void OnTimedEvent(Object source, Object e)
        {
            int secToLock = GetRemainingSeconds();
            if(secToLock > 0)
            {
                if(_dbAccess.SetLockoutRemaining((uint) secToLock) == false)
                {
                    _errorCode = ErrorCode.ErrDBOperationFailed;
                }
            }
            else if(_isLockedOut)
            {
                StopLockoutTimer();
            }
        }

        public bool IsAuthenticated()
        {
            return _isAuthenticated;
        }

        /// <summary>
        /// Reports whether a stored lockout is still running and starts the countdown if this
        /// process is not already counting. secRemaining is 0 when nothing is stored, and the
        /// method then returns false.
        /// </summary>
        public bool ResumeLockout(out uint secRemaining)
        {
            secRemaining = 0;
            _dbAccess.GetLockoutRemaining(out secRemaining);
            if(secRemaining > 0)
            {
                if(_isLockedOut == false)
                {
                    StartLockoutTimer(secRemaining);
                }
                return true;
            }
            return false;
        }

        public bool GetDBKey(out byte[] DbKey)
        {
            byte[] outputKey = null;
            DbKey = null;
            uint currentLevel;

            if(_dbAccess.GetSecurityLevel(out currentLevel) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            //Generate the key file if it does not exist
            if(_dbAccess.IsDBKeyInDB() == false)
            {
                // Random number generation
                if(_dnetCrypto.RandomGenerator(_dbKeySize, out outputKey) == false)
                {
                    _errorCode = ErrorCode.ErrCryptoError;
                    if(outputKey != null)
                    {
                        Array.Clear(outputKey, 0, outputKey.Length);
                    }
                    return false;
                }

                // Call the our OS security encryption here
                switch((SecurityLevel) currentLevel)
                {
                    case SecurityLevel.SecLevelObfuscation:
                        _errorCode = _protObf.EncryptAndSave(outputKey);
                        break;

                    case SecurityLevel.SecLevelApp:
                        _errorCode = _protApp.EncryptAndSave(outputKey);
                        // The app protector needed the PIN only for this save, so the session
                        // ends.
                        Logout();
                        break;

                    case SecurityLevel.SecLevelPhone:
                        _errorCode = _protPhone.EncryptAndSave(outputKey);
                        break;

                    case SecurityLevel.SecLevelPhoneObf:
                        _errorCode = _protObf.EncryptAndSave(outputKey);
                        if((_errorCode == ErrorCode.ErrSuccess) && !_dbAccess.SetSecurityLevel((uint) SecurityLevel.SecLevelPhoneObf))
                        {
                            _errorCode = ErrorCode.ErrDBOperationFailed;
                        }
                        break;

                    default:
                        _errorCode = ErrorCode.ErrInvalidParameter;
                        break;
                }

                if(_errorCode != ErrorCode.ErrSuccess)
                {
                    if(outputKey != null)
                    {
                        Array.Clear(outputKey, 0, outputKey.Length);
                    }
                    return false;
                }
            }
            // Authenticate the application
            else if(currentLevel == (uint) SecurityLevel.SecLevelApp)
            {
                if(_isAuthenticated)
                {
                    _errorCode = _protApp.Decrypt(out outputKey, false);
                    if(_errorCode != ErrorCode.ErrSuccess)
                    {
                        Logout();
                        if(outputKey != null)
                        {
                            Array.Clear(outputKey, 0, outputKey.Length);
                        }
                        return false;
                    }
                    if(_cachePINSetting != PinCache.PinCacheUntilLogout)
                    {
                        Logout();
                    }
                }
                else
                {
                    _errorCode = ErrorCode.ErrAuthenticationRequired;
                    if(outputKey != null)
                    {
                        Array.Clear(outputKey, 0, outputKey.Length);
                    }
                    return false;
                }
            }
            // Read the obfuscated file
            else if(currentLevel == (uint) SecurityLevel.SecLevelObfuscation)
            {
                _errorCode = _protObf.Decrypt(out outputKey);
                if(_errorCode != ErrorCode.ErrSuccess)
                {
                    if(outputKey != null)
                    {
                        Array.Clear(outputKey, 0, outputKey.Length);
                    }
                    return false;
                }
            }
            // Read the phone key store
            else if(currentLevel == (uint) SecurityLevel.SecLevelPhone)
            {
                _errorCode = _protPhone.Decrypt(out outputKey);
                if(_errorCode != ErrorCode.ErrSuccess)
                {
                    if(outputKey != null)
                    {
                        Array.Clear(outputKey, 0, outputKey.Length);
                    }
                    return false;
                }
            }
            // Obfuscation with Phone Obf failover
            else if(currentLevel == (uint) SecurityLevel.SecLevelPhoneObf)
            {
                _errorCode = _protObf.Decrypt(out outputKey);
                if(_errorCode != ErrorCode.ErrSuccess)
                {
                    if(outputKey != null)
                    {
                        Array.Clear(outputKey, 0, outputKey.Length);
                    }
                    return false;
                }

                // Once the key store becomes usable, a PhoneObf key is moved to key-store
                // protection. The move's result is not used, and this call still returns the key.
                if(this.IsPhoneKeyStoreSecurityPossible() == true)
                {
                    kpSetSecurityPhone();
                }
            }
            else
            {
                _errorCode = ErrorCode.ErrInvalidParameter;
                return false;
            }

            // outputKey is null here only when a protector reported success without a key, and
            // then false is returned.
            if(outputKey != null)
            {
                // Do the de-obfuscation
                _dnetCrypto.DeObfuscateKey(outputKey, out DbKey);

                Array.Clear(outputKey, 0, outputKey.Length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the session flag, the cache mode and the PIN held by the app protector.
        /// </summary>
        public void Logout()
        {
            _isAuthenticated = false;
            _cachePINSetting = PinCache.PinCacheDisabled;
            _protApp.ClearPin();
        }

        public ErrorCode GetLastErrorCode()
        {
            return _errorCode;
        }

        public bool SetPasscodeRequiredByPolicy()
        {
            // Stores 1; IsPasscodeRequiredByPolicy reads any nonzero byte as required.
            if(!_dbAccess.SetPasscodePolicy(1))
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            _errorCode = ErrorCode.ErrSuccess;

            return true;
        }

        /// <summary>
        /// A failed read also returns false, like an unset policy; GetLastErrorCode tells the two
        /// apart.
        /// </summary>
        public bool IsPasscodeRequiredByPolicy()
        {
            byte policy = 0;
            if(!_dbAccess.GetPasscodePolicy(out policy))
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            _errorCode = ErrorCode.ErrSuccess;

            return (policy > 0) ? true : false;
        }

        /// <summary>
        /// Needs both a phone passcode and key-store support, while kpIsPhoneSecurityPossible
        /// checks only the passcode.
        /// </summary>
        public bool IsPhoneKeyStoreSecurityPossible()
        {
            bool status = false;

            if((_protPhone.IsPhonePasscodeSet() == true) &&
                (_protPhone.IsPhoneSecuritySupported() == true))
            {
                status = true;
            }
            return status;
        }

        public bool kpIsPhoneSecurityPossible()
        {
            bool status = false;

            if((_protPhone.IsPhonePasscodeSet() == true))
            {
                status = true;
            }
            return status;
        }


        public int GetOSVersion()
        {
            return _protPhone.GetOSVersion();
        }

        /// <summary>
        /// Returns the raw stored level, which may be SecLevelPhoneObf; GetCurrentSecurity reports
        /// that level as SecLevelPhone.
        /// </summary>
        public SecurityLevel kpGetCurrentSecurity()
        {
            uint currentLevel;

            _errorCode = ErrorCode.ErrSuccess;
            // On a read failure the error stays set; the returned level is then 0 from the failed
            // out parameter.
            if(_dbAccess.GetSecurityLevel(out currentLevel) == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
            }
            return (SecurityLevel) currentLevel;
        }

        public void FactoryReset()
        {
            // Ends a running lockout first so its timer does not write remaining seconds back into
            // the store after the data is deleted.
            if(_isLockedOut)
            {
                StopLockoutTimer();
            }

            if(_dbAccess.DeleteAllData() == false)
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
            }

            _errorCode = ErrorCode.ErrSuccess;
        }

        public bool SetCheckRootedPhonePolicy(bool isSet)
        {
            // Convert.ToByte turns true into 1 and false into 0, matching the nonzero test in
            // IsCheckRootedPhonePolicy.
            if(!_dbAccess.SetRootCheckPolicy(Convert.ToByte(isSet)))
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            _errorCode = ErrorCode.ErrSuccess;

            return true;
        }

        public bool IsCheckRootedPhonePolicy()
        {
            byte policy = 0;
            if(!_dbAccess.GetRootCheckPolicy(out policy))
            {
                _errorCode = ErrorCode.ErrDBOperationFailed;
                return false;
            }

            _errorCode = ErrorCode.ErrSuccess;

            return (policy > 0) ? true : false;
        }

        /// <summary>
        /// The result is whatever _phoneState wrote to its out parameter.
        /// </summary>
        public bool IsPhoneRooted()
        {
            bool isRooted = false;
            _phoneState.IsPhoneRooted(out isRooted);
            return isRooted;
        }

        public bool SetSecurityPhone()
        {
            int osVersion = GetOSVersion();
            if(osVersion < (int) Android.OS.BuildVersionCodes.JellyBeanMr2)
            {
                if(kpIsPhoneSecurityPossible())
                {
                    return kpSetSecurityObfuscation(true);
                }
                else
                {
                    _errorCode = ErrorCode.ErrDBOperationFailed;
                    return false;
                }
            }
            else
            {
                if(IsPhoneKeyStoreSecurityPossible())
                {
                    return kpSetSecurityPhone();
                }
                else
                {
                    _errorCode = ErrorCode.ErrDBOperationFailed;
                    return false;
                }
            }
        }

        /// <summary>
        /// Maps PhoneObf to Phone so callers see both as phone security.
        /// </summary>
        public SecurityLevel GetCurrentSecurity()
        {
            SecurityLevel currentLevel = kpGetCurrentSecurity();

            if(currentLevel == SecurityLevel.SecLevelPhoneObf)
            {
                return SecurityLevel.SecLevelPhone;
            }
            else
            {
                return currentLevel;
            }
        }

        /// <summary>
        /// Uses the same version split and checks as SetSecurityPhone, so a true result means
        /// SetSecurityPhone's prerequisite holds.
        /// </summary>
        public bool IsPhoneSecurityPossible()
        {
            int osVersion = GetOSVersion();
            if(osVersion < (int) Android.OS.BuildVersionCodes.JellyBeanMr2)
            {
                if(kpIsPhoneSecurityPossible())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return IsPhoneKeyStoreSecurityPossible();
            }
        }

        /// <summary>
        /// Reads the stored version once per instance. At or above the new-crypto version, it marks
        /// the instance upgraded and stops. Below it, the version goes to the phone and app
        /// protectors. A failed read leaves _isUpgraded false, so Upgrade still runs later.
        /// </summary>
        public void SetCrypto()
        {
            if(_isUpgraded == false)
            {
                uint curVersion = 0;

                if(_dbAccess.GetVersion(out curVersion) == true)
                {
                    if(curVersion >= DBAccess._versionDBNewCrypto)
                    {
                        _isUpgraded = true;
                        return;
                    }
                    _protPhone.SetCrypto(curVersion);
                    _protApp.SetCrypto(curVersion);
                }
            }
        }

        /// <summary>
        /// The app protector upgrades with the PIN and yields the old key. The phone protector then
        /// re-protects that key, the key is zeroed, and the new version is stored. _isUpgraded is
        /// set only when all three steps succeed. Otherwise the method just logs and is tried again
        /// on a later successful Authenticate.
        /// </summary>
        public void Upgrade(string pin)
        {
            if(_isUpgraded == false)
            {
                byte[] oldKey = null;

                if(_protApp.Upgrade(pin, out oldKey) == true)
                {
                    if(_protPhone.Upgrade(oldKey) == true)
                    {
                        Array.Clear(oldKey, 0, oldKey.Length);
                        if(_dbAccess.SetVersion(DBAccess._versionDBNewCrypto) == true)
                        {
                            Console.WriteLine("DB key version is updated");
                            _isUpgraded = true;
                            return;
                        }
                    }
                }
                Console.WriteLine("DB upgrade failed!");
            }
        }

        public bool SetSkipBackup()
        {
            return _dbAccess.SetSkipBackup();
        }

    }
}
