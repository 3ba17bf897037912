namespace Torritix.SeltaRen.PortableLib
{
	/// <summary>
	/// Error codes for DDP Mobile App.
	/// </summary>
	public enum ErrorCodes {
		/// <summary>
		/// Unknown fatal error with OOBEset, stack dump with a toast. 
		/// </summary>
		OOBEsetSecurityApp = 100,
		/// <summary>
		///  Unknown stack dump with a toast. Restart the app.
		/// </summary>
		OOBEAuthenticate = 101,
		/// <summary>
		/// OOBE Set Secret Obfuscate.
		/// </summary>
		OOBEsetSecurityObf = 102,
		/// <summary>
		/// OOBE Set Security Exception.
		/// </summary>
		OOBEsetSecException = 150,
		/// <summary>
		/// OOBE exception Invalid DB key.
		/// </summary>
		OOBEexceptionInvalidDBkey = 151,
		/// <summary>
		/// OOBE database exception.
		/// </summary>
		OOBEdbException = 152,
		/// <summary>
		/// Enroll QR code format error.
		/// </summary>
		EnrollExceptionInvalidDBkey = 250,
		/// <summary>
		/// Enroll database exception.
		/// </summary>
		EnrollDbException = 251,
		/// <summary>
		/// Enroll QR code exception.
		/// </summary>
		EnrollQRException = 252,
		/// <summary>
		/// PC create error due to invalid dbkey for PC.
		/// </summary>
		PCExceptionInvalidDBkey = 350,
		/// <summary>
		/// PC create DB exception.
		/// </summary>
		PCException = 351,


		/// <summary>
		/// Phone and PIN changed between enrollments or after OOBE
		/// </summary>
		GeneralPhonePINchanged = 400,
		/// <summary>
		/// Change PIN error 1.
		/// </summary>
		GeneralChangePINerror1 = 401,
		/// <summary>
		/// Change PIN error 2.
		/// </summary>
		GeneralChangePINerror2 = 402,
		/// <summary>
		/// Change PIN exception.
		/// </summary>
		GeneralChangePINexception = 403,
		/// <summary>
		/// Database does not exist.
		/// </summary>
		GeneralDbNoExist = 404,
		/// <summary>
		/// Database delete error.
		/// </summary>
		GeneralDbDeleteError = 405,
		/// <summary>
		/// DB enroll error.
		/// </summary>
		GeneralDbKeyEnrollerror = 406,
		/// <summary>
		/// DB key normal operation error.
		/// </summary>
		GeneralDbKeyNormalOperror = 407,
		/// <summary>
		/// Switch DB key error.
		/// </summary>
		GeneralDbkeySwitcherror = 408,
		/// <summary>
		/// Low memory error (out of memory).
		/// </summary>
		GeneralLowMemoryError = 409,
		/// <summary>
		/// Android Android Key store error for illegal state exception.
		/// </summary>
		GeneralAndroidErrKeyStoreIllegalState = 410,

		/// <summary>
		/// DB exception for normal operation.
		/// </summary>
		GeneralDbExceptionNormalOp = 450,
		/// <summary>
		/// Invalid DD key exception.
		/// </summary>
		GeneralExceptionInvalidDBkey = 451,
		/// <summary>
		/// DB exception.
		/// </summary>
		GeneralDbException = 452,
		/// <summary>
		/// DB schema version error.
		/// </summary>
		GeneralDbSchemaVersionError = 453,
		/// <summary>
		/// Error in storing data.
		/// </summary>
		GeneralStoreDataException = 454,
		/// <summary>
		/// Error while deleting the data record.
		/// </summary>
		GeneralRemoveDataException = 455,
		/// <summary>
		/// Error while reading = IO exception.
		/// </summary>
		GeneralReadIOException = 456
	}
}
