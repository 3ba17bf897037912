namespace Torritix.Client.SecurityTools.OTP
{
    // Factory class for ProvisioningData Objects
    public static class ProvisioningDataFactory
    {
        // This method will generate a provisioning data block
        public static IProvisioningData GenerateProvisioningData(ProvisioningType type, IPhoneSecret phoneSecret, bool requireMobilePasscode, OTPLengths otpLength)
        {
            IProvisioningData creationResult = null;

            // ManualProvisioning and DigitalProvisioning are the only handled types. Any other
            // value returns null instead of throwing.
            switch (type)
            {
                case ProvisioningType.ManualProvisioning:
                    creationResult = new OTPManualProvisioningData(phoneSecret, requireMobilePasscode, otpLength);
                    break;
                case ProvisioningType.DigitalProvisioning:
                    creationResult = new OTPDigitalProvisioningData(phoneSecret, requireMobilePasscode, otpLength);
                    break;
            }

            return creationResult;
        }

        // This method will decode a provisioning data block
        public static IProvisioningData DecodeProvisioningData(ProvisioningType type, IPhoneSecret phoneSecret, string pairingCode)
        {
            IProvisioningData creationResult = null;

            // The decode constructors take the pairing code in place of the passcode flag and OTP
            // length. An unhandled type again yields null.
            switch (type)
            {
                case ProvisioningType.ManualProvisioning:
                    creationResult = new OTPManualProvisioningData(phoneSecret, pairingCode);
                    break;
                case ProvisioningType.DigitalProvisioning:
                    creationResult = new OTPDigitalProvisioningData(phoneSecret, pairingCode);
                    break;
            }

            return creationResult;
        }

        // This method generates model data for the calling machine
        public static IModelData GenerateModelData()
        {
            IModelData creationResult = null;
            // Unlike the switch-based factories above, this never returns null.
            creationResult = new MobileModelData();
            return creationResult;
        }

        // This method decodes a model and fills in the relevant
        // required information
        public static IModelData DecodeModelData(string model)
        {
            IModelData creationResult = null;
            creationResult = new MobileModelData(model);
            return creationResult;
        }
    }
}
