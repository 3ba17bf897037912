using System.Collections;
using Torritix.SeltaRen.PortableLib;


namespace Torritix.SeltaRen.Core.MMMLib
{
    /// <summary>
    /// Maps internal error codes to the kind of reaction the UI should show.
    /// </summary>
    public class ErrorCodeTable
    {
        public ErrorCodeTable()
        {
        }

        /// <summary>
        /// Codes missing from the table map to NO_RESULT, the same kind several listed codes are
        /// given, so callers cannot tell the two cases apart.
        /// </summary>
        public static DdpErrorType GatherErrorTypesFn(ErrorCodes ErrorNum)
        {
            Hashtable pMyErrorTable = GetMyErrorTable();

            // Allow pass thrus
            if (pMyErrorTable.ContainsKey(ErrorNum) == true)
                return (DdpErrorType)pMyErrorTable[ErrorNum];

            return DdpErrorType.NO_RESULT;  
        }
		
		
        // This section is for the use of the UI LAYER to map to a user friendly message
        private static Hashtable GetMyErrorTable()      // FOR PT Lib
        {
            Hashtable pMyErrorTable = new Hashtable();
            pMyErrorTable.Add(ErrorCodes.ANDROID_OOBE_SECURITY_ERROR, DdpErrorType.ACTION_REQUIRED); //100
            pMyErrorTable.Add(ErrorCodes.ANDROID_OOBE_AUTHENTICATE_ERROR, DdpErrorType.ACTION_REQUIRED); //101
            pMyErrorTable.Add(ErrorCodes.ANDROID_OOBE_SET_OBFUSCATE_ERROR, DdpErrorType.ACTION_REQUIRED); //102
            pMyErrorTable.Add(ErrorCodes.ANDROID_KEY_PROTECTION_MISC_ERROR, DdpErrorType.ACTION_REQUIRED); //150
            pMyErrorTable.Add(ErrorCodes.ANDROID_ENROLL_NEEDAUTH_ERROR, DdpErrorType.ACTION_REQUIRED); //151
            pMyErrorTable.Add(ErrorCodes.ANDROID_ENROLL_GETCACHEDPIN_ERROR, DdpErrorType.ACTION_REQUIRED); //152
            pMyErrorTable.Add(ErrorCodes.ANDROID_ENROLL_SETAUTHPIN_ERROR, DdpErrorType.STOP_ERROR); //250
            pMyErrorTable.Add(ErrorCodes.ANDROID_ENROLL_GETAUTHPIN_ERROR, DdpErrorType.STOP_ERROR); //251
            pMyErrorTable.Add(ErrorCodes.ANDROID_ENROLL_INVALIDPIN_ERROR, DdpErrorType.NO_RESULT); //252
            pMyErrorTable.Add(ErrorCodes.ANDROID_ENROLL_LOCKOUTPIN_ERROR, DdpErrorType.ACTION_REQUIRED);  //350
            pMyErrorTable.Add(ErrorCodes.ANDROID_ENROLL_KEYSTORE_ERROR, DdpErrorType.ACTION_REQUIRED);  //351
            pMyErrorTable.Add(ErrorCodes.ANDROID_CHGPIN_AUTH_ERROR, DdpErrorType.STOP_ERROR); //400
            pMyErrorTable.Add(ErrorCodes.ANDROID_CHGPIN_NEEDAUTH_ERROR, DdpErrorType.NO_RESULT);  //401
            pMyErrorTable.Add(ErrorCodes.ANDROID_CHGPIN_ERROR, DdpErrorType.NO_RESULT);  //402
            pMyErrorTable.Add(ErrorCodes.ANDROID_CHGPIN_EXCEPTION_ERROR, DdpErrorType.NO_RESULT);  //403
            pMyErrorTable.Add(ErrorCodes.ANDROID_CHGPIN_LOCKOUTPIN_ERROR, DdpErrorType.ACTION_REQUIRED); //404
            pMyErrorTable.Add(ErrorCodes.ANDROID_CHGPIN_KEYSTORE_ERROR, DdpErrorType.ACTION_REQUIRED);  //405
            pMyErrorTable.Add(ErrorCodes.ANDROID_CHGPIN_INVALIDPIN_ERROR, DdpErrorType.NO_RESULT);  //406
            pMyErrorTable.Add(ErrorCodes.ANDROID_CACHEDPIN_RETRYABLE_ERROR, DdpErrorType.STOP_ERROR);  //407
            pMyErrorTable.Add(ErrorCodes.ANDROID_CACHEDPIN_FATAL_ERROR, DdpErrorType.STOP_ERROR);  //408
            pMyErrorTable.Add(ErrorCodes.ANDROID_ENROLL_CACHEDPIN_ERROR, DdpErrorType.NO_RESULT); //409
            // The only code mapped to SHOW_FATAL_MESSAGE; SetAppPhoneSecModeSwitch sets it when
            // the keystore write fails.
            pMyErrorTable.Add(ErrorCodes.ANDROID_SET_SECMODE_KEYSTORE_ERROR, DdpErrorType.SHOW_FATAL_MESSAGE);  //410

            pMyErrorTable.Add(ErrorCodes.ANDROID_OTHER_GETPIN2_ERROR, DdpErrorType.STOP_ERROR); //450
            pMyErrorTable.Add(ErrorCodes.ANDROID_OTHER_INVALIDPIN_ERROR, DdpErrorType.NO_RESULT);  //451
            pMyErrorTable.Add(ErrorCodes.ANDROID_OTHER_LOCKOUTPIN_ERROR, DdpErrorType.NO_RESULT); //452
            pMyErrorTable.Add(ErrorCodes.ANDROID_OTHER_KEYSTORE_ERROR, DdpErrorType.ACTION_REQUIRED);  //453
            pMyErrorTable.Add(ErrorCodes.ANDROID_OTHER_CACHEDPIN_ERROR, DdpErrorType.NO_RESULT);  //454
            pMyErrorTable.Add(ErrorCodes.ANDROID_OTHER_AUTH_ERROR, DdpErrorType.NO_RESULT);  //455
            pMyErrorTable.Add(ErrorCodes.ANDROID_OTHER_PIN_LENGTH_VERIFICATION_ERROR, DdpErrorType.NO_RESULT);  //456


            return pMyErrorTable;
        }
    }
}
