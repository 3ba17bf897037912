namespace Torritix.Client.SecurityTools.OTP
{
    /// <summary>
    /// Inherits all from ModelData
    /// </summary>
    public class MobileModelData : ModelData
    {
        /// <summary>
        /// Default: Call super constructor
        /// </summary>
        public MobileModelData() : base() { }

        /// <summary>
        /// call super constructor with a version string
        /// </summary>
        /// <param name="model">version string</param>
        public MobileModelData(string model) : base(model) { }
    }
}
