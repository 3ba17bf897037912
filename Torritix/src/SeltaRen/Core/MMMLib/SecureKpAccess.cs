using System;
using Torritix.SeltaRen.PortableLib;
using System.Diagnostics;
using Torritix.SeltaRen.DBKeyProtection;


namespace Torritix.SeltaRen.Core.MMMLib
{
    public class SecureKpAccess
    {
        /// <summary>
        /// This is the out value of both IsDBAccessPossible methods and tells the caller whether to
        /// prompt for the PIN. SEC_ERROR_CASE is the zero value, so default(SecResultCode) reads as
        /// an error.
        /// </summary>
        public enum SecResultCode
        {
            SEC_ERROR_CASE,             //Unless  known cases mean error
            AUTH_NOT_REQUIRED,
            AUTH_REQUIRED,
            SEC_ERROR_ANDROID_KEYSTORE
        };

        /// <summary>
        /// IsAppPhoneSecSwitchRequired produces these codes. SetAppPhoneSecModeSwitch acts only on
        /// APP_TO_PHONE_SWITCH and PHONE_TO_APP_SWITCH and returns false for every other value.
        /// </summary>
        public enum SecModeSwitchCode
        {
            SEC_MODE_SWITCH_ERROR = 0,        // Error Case
            NO_SEC_MODE_SWITCH = 1,           // No secmode switch needed
            APP_TO_PHONE_SWITCH = 2,          // App to Phone switch needed
            PHONE_TO_APP_SWITCH = 3,
            
            /// <summary>
            /// Set when a phone-level database finds its keystore empty.
            /// IsAppPhoneSecSwitchRequired returns true with this code, even though
            /// SetAppPhoneSecModeSwitch does nothing for it.
            /// </summary>
            PHONE_REPAIR = 4,
            SEC_MODE_SWITCH_KEYSTORE_ERROR = 5
        };
 
        public SecureKpAccess()
        {}

        /// <summary>
        /// Set the SkipBackup attribute in the file
        /// </summary>
        public static bool SetSkipBackup()
        {
			// There is no try block here, so an exception from DBKeyProtection reaches the caller
			// instead of becoming false.
			DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();
            return dbKeyProt.SetSkipBackup();
        }

        public static bool SettingSecurityatOOBE(string pin1, uint MaxPinAttempts, UInt32 PinLockTime)
        {
            bool rc = false;
            
            SeltaRenSingleton seltaRenSingleton = SeltaRenSingleton.Instance;
            
            try
            {
				DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();
                rc = dbKeyProt.SetSecurityApp(pin1, MaxPinAttempts, PinLockTime);
                if (!rc)
                {
                    seltaRenSingleton.AppGlobalError = ErrorCodes.OOBEsetSecurityApp;
                    return false;
                }
				
                // After Set Security we should be Authed
                rc = dbKeyProt.Authenticate(pin1, DBKeyProtection.PinCache.PinCacheUntilLogout);
                if (!rc)
                {
                    seltaRenSingleton.AppGlobalError = ErrorCodes.OOBEAuthenticate;
                    return false;
                }

                //Set Obfuscation level
                rc = dbKeyProt.SetSecurityObfuscation();
                if (!rc)
                {
                    seltaRenSingleton.AppGlobalError = ErrorCodes.OOBEsetSecurityObf;
                    return false;
                }

                // From here on the security level and the key are only read for debug output, and
                // their results do not change the return value.
                SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
                Debug.WriteLine("INIT ****** dbKeyProt.GetCurrentSecurity():");
                Debug.WriteLine(Convert.ToString(secLevel));
				
                byte[] key;
                // If GetDBKey leaves key null, key.Length throws, and the catch turns an otherwise
                // finished setup into a false result with OOBEsetSecException.
                bool ret = dbKeyProt.GetDBKey(out key);
                Debug.WriteLine("GetDBKey return {0}, DBkey size: [{1}]", ret, Convert.ToString(key.Length));

                rc = true;
            }
            catch (Exception e)
            {
                Debug.WriteLine("SettingSecurityatOOBE: Setting Security at OOBE exception :{0}", e.Message);
                seltaRenSingleton.AppGlobalError = ErrorCodes.OOBEsetSecException;
            }
           
            return rc;
        }

        public static bool ChangePIN(string NewPin)
        {
            bool rc = false;
            SeltaRenSingleton seltaRenSingleton = SeltaRenSingleton.Instance;

            try
            {
                DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();
                SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
                if (!dbKeyProt.IsAuthenticated() && secLevel == SecurityLevel.SecLevelApp)
                {
                    rc = false;
                    seltaRenSingleton.AppGlobalError = ErrorCodes.GeneralChangePINerror1;
                    return rc;
                }
				
                rc = dbKeyProt.ChangeAppPin(NewPin);
                if (!rc)
                {
                    seltaRenSingleton.AppGlobalError = ErrorCodes.GeneralChangePINerror2;
                    return rc;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Change Pin exception :{0}", e.Message);
                seltaRenSingleton.AppGlobalError = ErrorCodes.GeneralChangePINexception;
            }
            return rc;
        }

        /// <summary>
        /// Decides at enrollment whether the database may be opened, moving it to the protection
        /// level the policies ask for. It returns true only when a level was set and access is
        /// allowed, with rc set to AUTH_NOT_REQUIRED. False with AUTH_REQUIRED tells the caller to
        /// prompt for the PIN first. newPinPolicy stands beside the stored
        /// IsPasscodeRequiredByPolicy flag, and if either is true the PIN path is taken.
        /// </summary>
        public static bool IsDBAccessPossibleEnrollment(bool newPinPolicy, out SecResultCode rc)
        {
            bool secFlag = false;
            bool mode = false;
            // These two calls sit outside the try block, so an exception from them propagates
            // instead of yielding SEC_ERROR_CASE.
            DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();
            SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();

            try
            {
                byte[] ret_key;
                bool ret;
                SeltaRenSingleton seltaRenSingleton = SeltaRenSingleton.Instance;

                // This check applies to a phone-level database when GetOSVersion() is at or above
                // AndroidCutOffVersion. If a key read then fails with ErrPhoneKeyStoreEmpty,
                // access is blocked with AUTH_REQUIRED and AndroidKeystoreError is set, before any
                // policy is looked at.
                if (secLevel == SecurityLevel.SecLevelPhone && dbKeyProt.GetOSVersion() >= seltaRenSingleton.AndroidCutOffVersion)
                {
                    ret = dbKeyProt.GetDBKey(out ret_key);
                    if (!ret && dbKeyProt.GetLastErrorCode() == DBKeyProtection.ErrorCode.ErrPhoneKeyStoreEmpty)
                    {
                        rc = SecResultCode.AUTH_REQUIRED;   // don't allow normal op, force auth triggering prompt
                        seltaRenSingleton.AndroidKeystoreError = true;
                        Console.WriteLine("*** IsDBAccessPossibleEnrollment: Phone PIN was changed! NEED TO FIX... ***");
                        return false;
                    }
                }

                Debug.WriteLine("IsDBAccessPossibleEnrollment().  dbKeyProt.GetCurrentSecurity()=" + Convert.ToString(secLevel));

                if (!dbKeyProt.IsPasscodeRequiredByPolicy() && newPinPolicy == false)
                {
                    secFlag = dbKeyProt.SetSecurityObfuscation();
                    secLevel = dbKeyProt.GetCurrentSecurity();
                    Debug.WriteLine(
                        "IsDBAccessPossibleEnrollment() newPinPolicy does not require PIN security. currentSecLevel=" +
                        Convert.ToString(secLevel));
                    rc = SecResultCode.AUTH_NOT_REQUIRED;
                    mode = true;

                }
                else if (dbKeyProt.IsPasscodeRequiredByPolicy() || newPinPolicy == true)
                {
                    Debug.WriteLine("Passcode Policy is {0}", dbKeyProt.IsPasscodeRequiredByPolicy());
                    Debug.WriteLine("newPC pin Policy is {0}", newPinPolicy);

                    if (dbKeyProt.IsPhoneSecurityPossible())
                    {
                        Debug.WriteLine("IsPhoneSecurityPossible() returned TRUE");
                        // An app-level database is moved to phone level only once authenticated.
                        // An unauthenticated one gets AUTH_REQUIRED, and no change is made.
                        if (secLevel == SecurityLevel.SecLevelApp && !dbKeyProt.IsAuthenticated())
                        {
                            rc = SecResultCode.AUTH_REQUIRED;
                            return false;
                        }

                        secFlag = dbKeyProt.SetSecurityPhone();
                        
                        // A keystore write failure gets its own code; any other SetSecurityPhone
                        // failure is the error case.
                        if (!secFlag && dbKeyProt.GetLastErrorCode() == DBKeyProtection.ErrorCode.ErrKeyStoreIllegalState)
                        {
                            rc = SecResultCode.SEC_ERROR_ANDROID_KEYSTORE;
                            return false;
                        }
                        if (!secFlag)
                        {
                            rc = SecResultCode.SEC_ERROR_CASE;
                            return false;
                        }

                        Debug.WriteLine("Sec level should be SecurityPhone: {0}", Convert.ToString(dbKeyProt.GetCurrentSecurity()));

                        rc = SecResultCode.AUTH_NOT_REQUIRED;
                        // Stores the PIN requirement so later calls, such as
                        // IsAppPhoneSecSwitchRequired, see the policy as set even when only
                        // newPinPolicy asked for it.
                        dbKeyProt.SetPasscodeRequiredByPolicy();
                        mode = true;

                    }
                    else
                    {   // App Security Path
                        // Without phone security, every level must be authenticated before
                        // SetSecurityApp is called. A false from SetSecurityApp gives
                        // SEC_ERROR_CASE.
                        if (!dbKeyProt.IsAuthenticated())
                        {
                            rc = SecResultCode.AUTH_REQUIRED;
                            return false;
                        }

                        if (!dbKeyProt.SetSecurityApp())
                        {
                            rc = SecResultCode.SEC_ERROR_CASE;
                            return false;
                        }
                        
                        rc = SecResultCode.AUTH_NOT_REQUIRED;
                        dbKeyProt.SetPasscodeRequiredByPolicy();
                        mode = true;
                    }
                }
                else
                {
                    rc = SecResultCode.SEC_ERROR_CASE;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("DB Access During Enrollment exception:{0}", ex.Message);
                // rc is an out parameter, so every path, this catch included, assigns it; mode
                // stays false here.
                rc = SecResultCode.SEC_ERROR_CASE;
            }

            return mode;
        }

        public static bool IsDBAccessPossibleNormalOp(out SecResultCode rc)
        {
            bool secFlag = false;

            try
            {
                DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();

                SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
                byte[] ret_key;
                bool ret;
                SeltaRenSingleton seltaRenSingleton = SeltaRenSingleton.Instance;

                // This is the same empty-keystore check as in IsDBAccessPossibleEnrollment. It
                // runs before the level test, so a phone-level database with a lost key is not
                // reported as open.
                if (secLevel == SecurityLevel.SecLevelPhone && dbKeyProt.GetOSVersion() >= seltaRenSingleton.AndroidCutOffVersion)
                {
                    ret = dbKeyProt.GetDBKey(out ret_key);
                    if (!ret && dbKeyProt.GetLastErrorCode() == DBKeyProtection.ErrorCode.ErrPhoneKeyStoreEmpty)
                    {
                        rc = SecResultCode.AUTH_REQUIRED;   // don't allow normal op, force auth triggering prompt
                        seltaRenSingleton.AndroidKeystoreError = true;
                        Console.WriteLine("*** IsDBAccessPossibleNormalOp: Phone PIN was changed! NEED TO FIX... ***");
                        return false;
                    }
                }

                Debug.WriteLine("IsDBAccessPossibleNormalOp(). dbKeyProt.GetCurrentSecurity()=" + Convert.ToString(secLevel));

                if (secLevel == SecurityLevel.SecLevelApp)
                {
                    if (!dbKeyProt.IsAuthenticated())
                    {
                        rc = SecResultCode.AUTH_REQUIRED;
                        Debug.WriteLine("IsDBAccessPossibleNormalOp", "Applevel Not Authenticated");
                        return false;
                    }

                    rc = SecResultCode.AUTH_NOT_REQUIRED;
                    Debug.WriteLine("IsDBAccessPossibleNormalOp", "Authenticated at Applevel");
                    secFlag = true;
                }
                else
                {
                    rc = SecResultCode.AUTH_NOT_REQUIRED;
                    Debug.WriteLine("IsDBAccessPossibleNormalOp", "Phone or Obfuscation level");
                    secFlag = true;

                }
            }

            catch (Exception ex)
            {
                Debug.WriteLine("DB Access During Normal Operation exception:{0}", ex.Message);
                rc = SecResultCode.SEC_ERROR_CASE;
            }

            return secFlag;
        }

        /// <summary>
        /// Returns true when the caller has work to do: either APP_TO_PHONE_SWITCH or
        /// PHONE_TO_APP_SWITCH to pass to SetAppPhoneSecModeSwitch, or PHONE_REPAIR. Corrections
        /// that need no prompt are made here directly and reported as NO_SEC_MODE_SWITCH with
        /// false. The choice depends first on IsPasscodeRequiredByPolicy, then on
        /// IsPhoneSecurityPossible, then on the current level.
        /// </summary>
        public static bool IsAppPhoneSecSwitchRequired(out SecModeSwitchCode rc)
        {
            bool secModeFlag = false;
            bool secFlag = false;

            try
            {
                DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();

                SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();

                Debug.WriteLine("IsAppPhoneSecSwitchRequired(): dbKeyProt.GetCurrentSecurity()=" + Convert.ToString(secLevel));
            
                if (!dbKeyProt.IsPasscodeRequiredByPolicy())
                {
                    // Correction to mistake cases
                    if (secLevel == SecurityLevel.SecLevelApp || secLevel == SecurityLevel.SecLevelPhone)
                    {
                        dbKeyProt.SetSecurityObfuscation();

                        Debug.WriteLine("AppPhoneSecurityModeSwitch", "CORRECTION: Switched to Obfuscation as global PIN policy is not set.");
                    }
                     rc = SecModeSwitchCode.NO_SEC_MODE_SWITCH;
                     return false;
                                    
                }

                bool isSwitchPossible = dbKeyProt.IsPhoneSecurityPossible();

                if (isSwitchPossible)
                {
                    switch (secLevel)
                    {
                        case SecurityLevel.SecLevelApp:
                              
                            rc = SecModeSwitchCode.APP_TO_PHONE_SWITCH;
                            Debug.WriteLine("IsAppPhoneSecSwitchRequired", "APP To PHONE switch");
                            secModeFlag = true;
                            break;

                        case SecurityLevel.SecLevelObfuscation:
                            // Only an ErrKeyStoreIllegalState failure is reported. Any other
                            // failure of SetSecurityPhone still ends with NO_SEC_MODE_SWITCH.
                            secFlag = dbKeyProt.SetSecurityPhone();
                            if (!secFlag && dbKeyProt.GetLastErrorCode() == DBKeyProtection.ErrorCode.ErrKeyStoreIllegalState)
                            {
                                rc = SecModeSwitchCode.SEC_MODE_SWITCH_KEYSTORE_ERROR;
                                return false;
                            }
                  
                            Debug.WriteLine("AppPhoneSecurityModeSwitch", "CORRECTION: Switched to Phone level from Obfuscation");
                            rc = SecModeSwitchCode.NO_SEC_MODE_SWITCH;
                            secModeFlag = false;
                            break;

                        // Phone level, and any level not listed, needs no switch unless the
                        // empty-keystore check below finds the key lost. In that case PHONE_REPAIR
                        // is returned with true and AndroidKeystoreError is set.
                        case SecurityLevel.SecLevelPhone:
                        default:
                            rc = SecModeSwitchCode.NO_SEC_MODE_SWITCH;
                
                            secModeFlag = false;

                            byte[] ret_key;
                            bool ret;
                            SeltaRenSingleton seltaRenSingleton = SeltaRenSingleton.Instance;

                            // Check if also Communication error
                            if (dbKeyProt.GetOSVersion() >= seltaRenSingleton.AndroidCutOffVersion)
                            {
                                ret = dbKeyProt.GetDBKey(out ret_key);
                                if (!ret && dbKeyProt.GetLastErrorCode() == DBKeyProtection.ErrorCode.ErrPhoneKeyStoreEmpty)
                                {
                                    rc = SecModeSwitchCode.PHONE_REPAIR;
                                    seltaRenSingleton.AndroidKeystoreError = true;
                                    Console.WriteLine("*** IsAppPhoneSecSwitchRequired: Phone PIN was changed! NEED TO FIX... ***");
                                    return true;
                                }
                                
                            }
                            break;

                    }
                }
                else  // Phone not Secure
                {
                    if (secLevel == SecurityLevel.SecLevelObfuscation)
                    {
                        Debug.WriteLine("AppPhoneSecurityModeSwitch", "CORRECTION: Switched to App level from Obfuscation");
                        rc = SecModeSwitchCode.PHONE_TO_APP_SWITCH;

                        secModeFlag = true;
                    }
                    else if (secLevel == SecurityLevel.SecLevelPhone)  // Phone level security
                    {
                        rc = SecModeSwitchCode.PHONE_TO_APP_SWITCH;
                        Debug.WriteLine("AppPhoneSecurityModeSwitch", "PHONE_TO_APP_SWITCH");
                        secModeFlag = true;
                    }
                    else
                    {
                        rc = SecModeSwitchCode.NO_SEC_MODE_SWITCH;
                        secModeFlag = false;
                    }
                }
                
            }
                
            catch (Exception ex)
            {
                Debug.WriteLine("IsAppPhoneSecSwitchRequired exception:{0}", ex.Message);
                // Any exception gives SEC_MODE_SWITCH_ERROR with false, so callers see no switch
                // to perform.
                rc = SecModeSwitchCode.SEC_MODE_SWITCH_ERROR;      // Error Case
                secModeFlag = false;
            }

            return secModeFlag;
        }


        /// <summary>
        /// Carries out the switch chosen by IsAppPhoneSecSwitchRequired and returns whether the new
        /// level was set. Only the app-to-phone path writes AppGlobalError, and only for an
        /// ErrKeyStoreIllegalState failure. Other failures, and exceptions, just return false.
        /// </summary>
        public static bool SetAppPhoneSecModeSwitch(SecModeSwitchCode SwitchCode)
        {
            bool secModeFlag = false;
            SeltaRenSingleton seltaRenSingleton = SeltaRenSingleton.Instance;
            
            try
            {
                DBKeyProtection.DBKeyProtection dbKeyProt = DBKeyProtection.DBKeyProtection.Instance();

                SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();

                Debug.WriteLine("SetAppPhoneSecModeSwitch(): dbKeyProt.GetCurrentSecurity()=" + Convert.ToString(secLevel));

                if (SwitchCode == SecModeSwitchCode.APP_TO_PHONE_SWITCH)
                {
                    secModeFlag = dbKeyProt.SetSecurityPhone();
                    if (!secModeFlag && dbKeyProt.GetLastErrorCode() == DBKeyProtection.ErrorCode.ErrKeyStoreIllegalState)
                    {
                        seltaRenSingleton.AppGlobalError = ErrorCodes.GeneralAndroidErrKeyStoreIllegalState;
                    }

                    Debug.WriteLine("SetAppPhoneSecModeSwitch: Seclevel switch to SecurityPhone: {0}",
                                    Convert.ToString(dbKeyProt.GetCurrentSecurity()));
                    return secModeFlag;
                }

                // The move to app level is made whatever the current level is; the level read
                // above is used only for logging.
                if (SwitchCode == SecModeSwitchCode.PHONE_TO_APP_SWITCH)
                {
                    secModeFlag = dbKeyProt.SetSecurityApp();
                    Debug.WriteLine("SetAppPhoneSecModeSwitch: Seclevel switch to SecurityApp: {0}",
                               Convert.ToString(dbKeyProt.GetCurrentSecurity()));

                    return secModeFlag;
                }
                

                // NO_SEC_MODE_SWITCH, PHONE_REPAIR and the error codes all arrive here, change
                // nothing and return false.
                Debug.WriteLine("SetAppPhoneSecModeSwitch", "No Mode Switch");

               
                 
                return secModeFlag;
            } // end of try
            catch (Exception ex)
            {
                Debug.WriteLine("SetAppPhoneSecModeSwitch exception:{0}", ex.Message);
                return secModeFlag = false;
            }

        }

    }
}
