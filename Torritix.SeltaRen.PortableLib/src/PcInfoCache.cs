namespace Torritix.SeltaRen.PortableLib
{
	/// <summary>
	/// Pc info cache.
	/// </summary>
	public class PcInfoCache
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Torritix.SeltaRen.PortableLib.PcInfoCache"/> class.
		/// </summary>
		public PcInfoCache ()
		{
		}
		/// <summary>
		/// Gets or sets the pc friendly name.
		/// </summary>
		/// <value>The name of the friendly.</value>
		public string FriendlyName{ get; set;
		}
		/// <summary>
		/// Gets or sets the DB record index.
		/// </summary>
		/// <value>The db index.</value>
		public  int DbRecIdx{ get; set; 
		}
	}
}

namespace Torritix.SeltaRen.PortableLib
{
	/// <summary>
	/// Application's key error level states.
	/// </summary>
	public enum AppErrorState
	{
		/// <summary>
		/// Explicit values keep each state's number fixed if members are reordered or inserted.
		/// </summary>
		Generic = 0,
		Enroll=1,
		EnrollPCname = 2,
		OOBE = 3,
		Memory = 4,
		Upgrading = 5,
	}
}
