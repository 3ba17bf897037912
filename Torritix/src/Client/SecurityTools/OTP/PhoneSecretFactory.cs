/*
 * Pick the phone secret class from the requested size, either generating a new secret or decoding
 * an existing string; FiveCharacters is the only size handled.
 */
namespace Torritix.Client.SecurityTools.OTP
{
    public static class PhoneSecretFactory
    {
        // This method will generate a phone secret
        public static IPhoneSecret GeneratePhoneSecret(PhoneSecretSize secretSize, bool nfcCapability)
        {
            IPhoneSecret creationResult = null;

            // For any other size no case matches, so the method returns null.
            switch (secretSize)
            {
                case PhoneSecretSize.FiveCharacters:
                    creationResult = new OTPFiveCharacterPhoneSecret(nfcCapability);
                    break;
            }

            return creationResult;
        }

        // This method decodes and validates an existing phone secret
        public static IPhoneSecret DecodePhoneSecret(PhoneSecretSize secretSize, string secret)
        {
            IPhoneSecret creationResult = null;

            switch (secretSize)
            {
                case PhoneSecretSize.FiveCharacters:
                    // An invalid string makes the constructor throw rather than return null.
                    creationResult = new OTPFiveCharacterPhoneSecret(secret);
                    break;
            }

            return creationResult;
        }
    }
}
