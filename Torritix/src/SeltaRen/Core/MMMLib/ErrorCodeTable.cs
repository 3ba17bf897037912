/*
 * Maps each ErrorCodes value to a DdpErrorType severity that the UI layer turns into a user
 * friendly message. GatherErrorTypesFn is the only public entry point. It asks GetMyErrorTable for
 * a freshly built Hashtable and looks the code up there, so no state is kept between calls. Both
 * methods are static, so the empty constructor is not needed to use them.
 */
using System.Collections;
using Torritix.SeltaRen.PortableLib;


namespace Torritix.SeltaRen.Core.MMMLib
{
    public class ErrorCodeTable
    {
        public ErrorCodeTable()
        {
        }

        /// <summary>
        /// Codes missing from the table map to ErrorWarning, the same kind several listed codes are
        /// given, so callers cannot tell the two cases apart.
        /// </summary>
        public static DdpErrorType GatherErrorTypesFn(ErrorCodes ErrorNum)
        {
            // The table is rebuilt from scratch on every lookup, so a change to GetMyErrorTable
            // takes effect at once and there is no cache to reset.
            Hashtable pMyErrorTable = GetMyErrorTable();

            // Allow pass thrus
            if (pMyErrorTable.ContainsKey(ErrorNum) == true)
                return (DdpErrorType)pMyErrorTable[ErrorNum];

            return DdpErrorType.ErrorWarning;  
        }
		
		
        // This section is for the use of the UI LAYER to map to a user friendly message
        private static Hashtable GetMyErrorTable()      // FOR PT Lib
        {
            // The Hashtable is untyped. Keys are boxed ErrorCodes values, which ContainsKey
            // matches by enum value. Every stored value must be a DdpErrorType because
            // GatherErrorTypesFn unboxes it with a direct cast. Hashtable.Add throws
            // ArgumentException on a repeated key, so each code may appear only once.
            Hashtable pMyErrorTable = new Hashtable();
            pMyErrorTable.Add(ErrorCodes.OOBEsetSecurityApp, DdpErrorType.ErrorFatalRestoreOnly); //100
            pMyErrorTable.Add(ErrorCodes.OOBEAuthenticate, DdpErrorType.ErrorFatalRestoreOnly); //101
            pMyErrorTable.Add(ErrorCodes.OOBEsetSecurityObf, DdpErrorType.ErrorFatalRestoreOnly); //102
            pMyErrorTable.Add(ErrorCodes.OOBEsetSecException, DdpErrorType.ErrorFatalRestoreOnly); //150
            pMyErrorTable.Add(ErrorCodes.OOBEexceptionInvalidDBkey, DdpErrorType.ErrorFatalRestoreOnly); //151
            pMyErrorTable.Add(ErrorCodes.OOBEdbException, DdpErrorType.ErrorFatalRestoreOnly); //152
            // The name prefix does not fix the severity: among these enrollment codes the two
            // database failures are ErrorFatal, but the QR failure is only ErrorWarning.
            pMyErrorTable.Add(ErrorCodes.EnrollExceptionInvalidDBkey, DdpErrorType.ErrorFatal); //250
            pMyErrorTable.Add(ErrorCodes.EnrollDbException, DdpErrorType.ErrorFatal); //251
            pMyErrorTable.Add(ErrorCodes.EnrollQRException, DdpErrorType.ErrorWarning); //252
            pMyErrorTable.Add(ErrorCodes.PCExceptionInvalidDBkey, DdpErrorType.ErrorFatalRestoreOnly);  //350
            pMyErrorTable.Add(ErrorCodes.PCException, DdpErrorType.ErrorFatalRestoreOnly);  //351
            // General codes use every severity kind found in this table, so a new one needs its
            // kind chosen case by case.
            pMyErrorTable.Add(ErrorCodes.GeneralPhonePINchanged, DdpErrorType.ErrorFatal); //400
            pMyErrorTable.Add(ErrorCodes.GeneralChangePINerror1, DdpErrorType.ErrorWarning);  //401
            pMyErrorTable.Add(ErrorCodes.GeneralChangePINerror2, DdpErrorType.ErrorWarning);  //402
            pMyErrorTable.Add(ErrorCodes.GeneralChangePINexception, DdpErrorType.ErrorWarning);  //403
            pMyErrorTable.Add(ErrorCodes.GeneralDbNoExist, DdpErrorType.ErrorFatalRestoreOnly); //404
            pMyErrorTable.Add(ErrorCodes.GeneralDbDeleteError, DdpErrorType.ErrorFatalRestoreOnly);  //405
            pMyErrorTable.Add(ErrorCodes.GeneralDbKeyEnrollerror, DdpErrorType.ErrorWarning);  //406
            pMyErrorTable.Add(ErrorCodes.GeneralDbKeyNormalOperror, DdpErrorType.ErrorFatal);  //407
            pMyErrorTable.Add(ErrorCodes.GeneralDbkeySwitcherror, DdpErrorType.ErrorFatal);  //408
            pMyErrorTable.Add(ErrorCodes.GeneralLowMemoryError, DdpErrorType.ErrorWarning); //409
            // The only code mapped to ErrorAndroidFatal; SetAppPhoneSecModeSwitch sets it when
            // the keystore write fails.
            pMyErrorTable.Add(ErrorCodes.GeneralAndroidErrKeyStoreIllegalState, DdpErrorType.ErrorAndroidFatal);  //410

            // Database failures during normal operation are ErrorFatal, while the general database
            // exception a few entries below is only ErrorWarning.
            pMyErrorTable.Add(ErrorCodes.GeneralDbExceptionNormalOp, DdpErrorType.ErrorFatal); //450
            pMyErrorTable.Add(ErrorCodes.GeneralExceptionInvalidDBkey, DdpErrorType.ErrorWarning);  //451
            pMyErrorTable.Add(ErrorCodes.GeneralDbException, DdpErrorType.ErrorWarning); //452
            pMyErrorTable.Add(ErrorCodes.GeneralDbSchemaVersionError, DdpErrorType.ErrorFatalRestoreOnly);  //453
            pMyErrorTable.Add(ErrorCodes.GeneralStoreDataException, DdpErrorType.ErrorWarning);  //454
            pMyErrorTable.Add(ErrorCodes.GeneralRemoveDataException, DdpErrorType.ErrorWarning);  //455
            pMyErrorTable.Add(ErrorCodes.GeneralReadIOException, DdpErrorType.ErrorWarning);  //456


            return pMyErrorTable;
        }
    }
}
