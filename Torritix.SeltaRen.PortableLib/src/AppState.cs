/*
 * Names the states the application can be in, each pinned to a fixed integer value.
 */
namespace Torritix.SeltaRen.PortableLib
{
	/// <summary>
	/// Application State.
	/// </summary>
	public enum AppState {
		/// <summary>
		/// Zero, so an unassigned AppState field reads as InvalidState.
		/// </summary>
		InvalidState = 0,
		SplashState = 1,
		WalkThruState = 2,
		CreatePinState = 3,
		HomeScreenState = 4,
		EnterPinState = 5,
		EnrollActivityState = 6,
		NoEnrollmentsState = 7
	}
}
