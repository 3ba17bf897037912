using System;
using System.Text;

namespace Torritix.Client.SecurityTools.OTP
{
    /// <summary>
    /// The model name of a machine and its base32 form, which the pairing QR code carries after
    /// the pairing code ("pairingCode;modelBase32").
    /// </summary>
    public class ModelData : IModelData, IDisposable
    {
        protected Base32Url modelBase32 = new Base32Url(false, false, true, OTPPhoneSecret.Base32LowerCaseAlphabet);
        protected string _model;
        protected string _modelBase32;

        /// <summary>
        /// The model of this machine, which is its name here.
        /// </summary>
        public ModelData()
        {
            _model = Environment.MachineName;
            _modelBase32 = modelBase32.Encode(Encoding.UTF8.GetBytes(_model));
        }

        /// <summary>
        /// Decodes a model received in its base32 form.
        /// </summary>
        /// <param name="model">base32 form of the model, as ModelBase32 gives it</param>
        public ModelData(string model)
        {
            try
            {
                _model = Encoding.UTF8.GetString(modelBase32.Decode(model));
                _modelBase32 = model;
            }
            catch (SystemException sysEx)
            {
                throw new InternalEncodingError("Model was not decoded correctly!", sysEx);
            }
        }

        public string Model
        {
            get { return _model; }
        }

        public string ModelBase32
        {
            get { return _modelBase32; }
        }

        public void Dispose()
        {
            _model = string.Empty;
            _modelBase32 = string.Empty;
        }
    }
}
