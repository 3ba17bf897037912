namespace Torritix.SeltaRen.PortableLib
{
	/// <summary>
	/// Enumerates Pin Entry calling reference type.
	/// </summary>
	public enum PinEntryCallingRef
	{
		/// <summary>
		/// Enroll activity reference.
		/// </summary>
		EnrollActivityRef = 1,
		/// <summary>
		/// Home screen activity reference.
		/// </summary>
		HomeScreenActivityRef = 2
	}
}
