namespace Torritix.SeltaRen.PortableLib
{
	/// <summary>
	/// Different error type: Warning or Fatal.
	/// </summary>
	public enum DdpErrorType {
		/// <summary>
		/// Default-initialised values fall on ErrorWarning, the mildest kind.
		/// </summary>
		ErrorWarning = 0,
		ErrorFatal = 1,
		ErrorFatalRestoreOnly = 2,
		ErrorAndroidFatal=3
	}
}
