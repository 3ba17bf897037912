using System;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.SeltaRen.PortableLib
{
	/// <summary>
	/// DDP mobile singleton. This class acts as a cache.Its purpose is to store information/objects
	/// that can be accessed at any point in the application.
	/// </summary>
	public class SeltaRenSingleton
	{
		#region Private Member Variables
		/// <summary>
		/// Instance variable.
		/// </summary>
		private static SeltaRenSingleton sInstance;
		/// <summary>
		/// application global error type.
		/// </summary>
		private static ErrorCodes _appGlobalError;
		/// <summary>
		/// for Android - true if there is an exception with Android keystore
		/// </summary>
		protected bool _AndroidKeystoreError;
		/// <summary>
		/// for IOS - true if there is an exception with IOS keychain
		/// </summary>
		protected bool _iOSKeyStoreError;
		/// <summary>
		/// Start processing a new encode pairing code.
		/// </summary>
		protected string _mobileCode = string.Empty;
		/// <summary>
		/// App start flag. If set to true, app would start from the splash screen
		/// i.e. the beginning
		/// </summary>
		protected bool _startFirstTime = true;
		/// <summary>
		/// maximum user pin request attempts.
		/// </summary>
		public uint MaxPinAttemps = 3;
		/// <summary>
		/// lockout time: PIN attempts exceeded after 3 tries
		/// </summary>
		public uint PinLockTime = 2;
		/// <summary>
		/// Walkthrough complete flag. will be set to true when the user presses "GetStarted" in the WK page.
		/// </summary>
		public bool WalkthruComplete = false;
		/// <summary>
		/// low bound of the clients android version that supports a hardware-backed keystore.
		/// </summary>
		public int AndroidCutOffVersion = 18;
		/// <summary>
		/// Record list for data base index and Pc friendly name.
		/// This list is initialized during OOBE. It will then be updated
		/// whenever there is a change in pc list i.e. on add, remove and
		/// update pc name.
		/// Note: The database index should be the same as the index in this
		/// record list.
		/// Note: The pc friendly name should be the same as the pc name
		/// in the database file.  
		/// </summary>
		private List<PcInfoCache> RecordList = new List<PcInfoCache>();
		/// <summary>
		/// PC index count
		/// </summary>
		private static int _pcIndexCount = 1;

		//Enrollment constants
		/// <summary>
		/// 29 = 4x6 + 5; the 5 is for the hyphens.
		/// </summary>
		public int pairingCodeLengthwithHyphens = 29;
		/// <summary>
		/// 24 = 4x6; without hyphens.
		/// </summary>
		public int pairingCodeLength = 24;
		/// <summary>
		/// size of each grouping in the pairing code: 4 x 6
		/// </summary>
		public int pairingCodeGroupedSize = 4;

		//EnterPin activity
		/// <summary>
		/// min length for password.
		/// </summary>
		public int minPasswordLength = 4; //Minimum length of the pin

		#endregion

		/// <summary>
		/// Private Constructor for the singleton class.
		/// </summary>
		private SeltaRenSingleton ()
		{
		}

		#region Public Getter and Setter Methods.
		/// <summary>
		/// Singleton pattern: initialize the internal instance of the singleton class and 
		/// return the dynamically allocated SeltaRenSingleton object.
		/// </summary>
		/// <value>Instance of the singleton class.</value>
		public static SeltaRenSingleton Instance {
			// Lazy creation with no lock: two threads reaching this getter together can each build
			// an instance, and the later assignment replaces the earlier one.
			get {
				if (sInstance == null) {
					sInstance = new SeltaRenSingleton ();
				}
				return sInstance;
			}
		}

		/// <summary>
		/// Getter and setter method for mobile pairing code.
		/// </summary>
		/// <remarks>
		/// Note: This method should only be used between the start of
		/// an operation and the end of an operation. These calls should
		/// occur in ReceiveTask.cs
		/// </remarks>
		/// <value>The mobile code.</value>
		public string MobileCode {
			// Holds whatever was last assigned and is never reset here, so a caller that reads it
			// after another operation finished may see that operation's code.
			get { return _mobileCode; }
			set { _mobileCode = value; }
		}
		/// <summary>
		/// Getter and Setter method for the Start first time flag.
		/// </summary>
		/// <value><c>true</c> if starts the first time; otherwise, <c>false</c>.</value>
		public bool StartFirstTime {
			get { return _startFirstTime; }
			set { _startFirstTime = value; }
		}
		/// <summary>
		/// Getter and Setter methods for PC index.
		/// </summary>
		/// <value>The pc index.</value>
		public int PcIndex {
			// Backed by a static field, so the counter starts at 1 once per process and is shared
			// by every access path, not just this instance.
			get { return _pcIndexCount; }
			set { _pcIndexCount = value; }
		}

		/// <summary>
		/// Android specific: Getter and Setter methods.
		/// </summary>
		public bool AndroidKeystoreError {
			get{return _AndroidKeystoreError;}
			set{_AndroidKeystoreError = value;}
		}

		/// <summary>
		/// iOS specific: Getter and Setter methods.
		/// </summary>
		public bool IOSKeystoreError {
			get{return _iOSKeyStoreError;}
			set{_iOSKeyStoreError = value;}
		}

		#endregion

		#region global DDP state and error management
		/// <summary>
		/// Record list add operation.
		/// </summary>
		/// <param name="pcinfo">Pc info cache object.</param>
		public void AddRecord(PcInfoCache pcinfo){
			// No duplicate check on index or name, so later lookups by either key find only the
			// first matching entry.
			RecordList.Add(pcinfo);
		}

		/// <summary>
		/// Record list add operation.
		/// </summary>
		/// <param name="idx">Database record index.</param>
		/// <param name="pcname">Pc friendly name.</param>
		public void AddRecord(int idx, string pcname){
			// Builds the entry from its two parts; the list keeps whatever index is passed, so
			// keeping it equal to the database index is up to the caller.
			PcInfoCache temp = new PcInfoCache ();
			temp.DbRecIdx = idx;
			temp.FriendlyName = pcname;
			RecordList.Add (temp);
		}
		/// <summary>
		/// Record list update operation.
		/// </summary>
		/// <param name="idx">Database record index</param>
		/// <param name="pcname">Pc friendly name.</param>
		public void UpdateRecord(int idx, string pcname){
			// Renames every entry with this index, not just the first, so duplicate indexes all
			// take the new name.
			foreach (var pcinfo in RecordList) {
				if (pcinfo.DbRecIdx == idx) {
					pcinfo.FriendlyName = pcname;
				}
			}
		}

		/// <summary>
		/// List pc friendly names.
		/// </summary>
		/// <returns>The pc friendly names.</returns>
		public string[] ListPcFriendlyNames(){
			// Names come back in list order, which is the same order GetMenuPosition counts in, so
			// a name's array index equals its menu position.
			string [] names = new string[RecordList.Count ()];
			int i = 0;
			foreach (var pcinfo in RecordList) {
				names [i++] = pcinfo.FriendlyName;
			}
			return names;
		}
		/// <summary>
		/// Gets the size of the record.
		/// </summary>
		/// <returns>The record size.</returns>
		public int RecordListSize(){
			return RecordList.Count;
		}
		/// <summary>
		/// Record list remove operation.
		/// </summary>
		/// <param name="pcinfo">Pc info object.</param>
		public bool RemoveRecord(PcInfoCache pcinfo){
			// Matches on friendly name only; the index of the passed object is ignored. Returning
			// from inside the loop right after Remove keeps the enumerator from being used on the
			// changed list.
			foreach (var info in RecordList) {
				if (info.FriendlyName == pcinfo.FriendlyName) {
					return RecordList.Remove(info);
				}
			}
			return false;
		}
		/// <summary>
		/// Record list remove operation.
		/// </summary>
		/// <param name="recidx">Database record index.</param>
		public bool RemoveRecord(int recidx){
			// Removes only the first entry with this index; false when none matches.
			foreach (var info in RecordList) {
				if (info.DbRecIdx == recidx) {
					return RecordList.Remove(info);
				}
			}
			return false;
		}
		/// <summary>
		/// Record list remove operation.
		/// </summary>
		/// <returns>false if record is not present in the record list.</returns>
		/// <param name="pcname">Pc friendly name.</param>
		public bool RemoveRecord(string pcname){
			// Removes only the first entry with this name; comparison is ordinal and
			// case-sensitive.
			foreach (var pcinfo in RecordList) {
				if (pcinfo.FriendlyName == pcname) {
					return RecordList.Remove (pcinfo);
				}
			}
			return false;
		}
		/// <summary>
		/// Record list clear operation.
		/// </summary>
		public void ClearRecords(){
			RecordList.Clear ();
		}
		/// <summary>
		/// Gets the menu position for given pc name.
		/// </summary>
		/// <returns>The menu position.</returns>
		public int GetMenuPosition(string pcname){
			// Position is the zero-based place in the list, not the database index.
			int pos=0;
			foreach (var pcinfo in RecordList) {
				if (pcinfo.FriendlyName == pcname) {
					return pos;
				}
				pos++;
			}
			// A missing name also returns 0, which cannot be told apart from a match on the first
			// entry.
			return 0;
		}
		/// <summary>
		/// Gets the menu position for given record index.
		/// </summary>
		/// <returns>The menu position.</returns>
		public int GetMenuPosition(int recidx){
			int pos=0;
			foreach (var pcinfo in RecordList) {
				if (pcinfo.DbRecIdx == recidx) {
					return pos;
				}
				pos++;
			}
			// As with the name overload, 0 means either the first entry or not found.
			return 0;
		}
			
		/// <summary>
		/// Gets the record identifier for given pc name.
		/// </summary>
		/// <returns>The record identifier.</returns>
		/// <param name="pcname">Pc friendly name.</param>
		public int GetRecordId(string pcname){
			// Returns the stored index of the first name match; 0 when the name is absent, which
			// may clash with a real record stored under index 0.
			foreach (var pcinfo in RecordList) {
				if (pcinfo.FriendlyName == pcname) {
					return pcinfo.DbRecIdx;
				}
			}
			return 0;
		}
		/// <summary>
		/// Gets the friendly name for given DB record identifier.
		/// </summary>
		/// <returns>The friendly name.</returns>
		/// <param name="recId">Database record index.</param>
		public string GetFriendlyName(int recId){
			foreach (var pcinfo in RecordList) {
				if (pcinfo.DbRecIdx == recId) {
					return pcinfo.FriendlyName;
				}
			}
			// Empty string means no record has this index; an entry whose name was set to empty
			// reads the same.
			return string.Empty;
		}
		/// <summary>
		/// Checks if the new name is available.
		/// </summary>
		/// <returns><c>true</c>, if pc name is available, <c>false</c> otherwise.</returns>
		/// <param name="newname">Newname.</param>
		public bool IsPcNameAvailable(string newname){
			// Exact, case-sensitive match, so "Office" and "office" are both accepted as distinct
			// names.
			foreach (var pcinfo in RecordList) {
				if (pcinfo.FriendlyName == newname) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Don't call this unless you are OOBE and you want the standard
		/// numbering scheme.
		/// </summary>
		public void IncrementPcIndex(){
			// Goes through PcIndex, so it changes the shared static counter; starting at 1, two
			// calls give 3.
			PcIndex += 1;
		}

		/// <summary>
		/// Getter and Setter methods for applicant global error type.
		/// </summary>
		/// <value>The app global error.</value>
		public ErrorCodes AppGlobalError{
			// Static backing field: the value lives for the process, is shared with anything else
			// that touches it, and starts as the default enum value 0, which is not one of the
			// named codes.
			get { return _appGlobalError; }
			set { _appGlobalError = value; }
		}

		#endregion
	}
}
