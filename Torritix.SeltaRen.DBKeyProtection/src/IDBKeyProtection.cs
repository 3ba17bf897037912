/*
 * Declares the shared result codes, security levels and PIN caching modes, and the public contract
 * for protecting the database key. SecurityLevel values are saved in the database as numbers, so
 * the enum order is part of the stored format.
 */
namespace Torritix.SeltaRen.DBKeyProtection
{
	public enum ErrorCode
	{
		/// <summary>
		/// Zero means success, and the other codes take 1 upward in the order they are declared.
		/// </summary>
		ErrSuccess = 0,
		ErrAuthenticationRequired,
		ErrAuthenticationFailed,
		ErrLockout,
		ErrDBOperationFailed,
		ErrInternalPhoneError,
        ErrInvalidParameter,
		ErrCryptoError,
        ErrPhoneKeyStoreEmpty,
        ErrKeyStoreIllegalState
    };

	public enum SecurityLevel
	{
		SecLevelObfuscation,
		SecLevelApp,
		SecLevelPhone,
        SecLevelPhoneObf
	};

	/// <summary>
	/// Order matters: ProtectionApplication.Authenticate caches the PIN for any value above
	/// PinCacheDisabled, so both PinCacheOnce and PinCacheUntilLogout cache it.
	/// </summary>
	public enum PinCache 
	{
		PinCacheDisabled,
		PinCacheOnce,
		PinCacheUntilLogout
	};

	public interface IDBKeyProtection
	{
		// Global
		bool SetSecurityObfuscation();
		bool SetSecurityApp(string newPin, uint maxAttempts, uint lockForMinutes);
		bool SetSecurityApp();
		bool ReCreateSecurityPhone(string appPin, PinCache cacheThePin);
		bool ChangeAppPin(string newPin);
		bool ChangeAppSettings(uint maxAttempts, uint lockForMinutes);
		bool GetCurrentFailedAttempts(out uint failedAttempts);
		SecurityLevel GetCurrentSecurity();

		// Global but timebased
		bool SetSecurityPhone();
		bool IsPhoneSecurityPossible();

		// App specific
		bool Authenticate(string pin, PinCache cacheThePin);
		bool IsAuthenticated();
		bool ResumeLockout(out uint secRemaining);
		bool GetDBKey(out byte[] DbKey);
		void Logout();
        void FactoryReset();

		// Helper
		bool SetPasscodeRequiredByPolicy();
		bool IsPasscodeRequiredByPolicy();
		bool IsPhoneKeyStoreSecurityPossible();
		bool SetCheckRootedPhonePolicy(bool isSet);
		bool IsCheckRootedPhonePolicy();
		bool IsPhoneRooted();
        int GetOSVersion();
		ErrorCode GetLastErrorCode();
	};
}
