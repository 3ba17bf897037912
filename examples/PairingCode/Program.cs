// The library example: plays the PC side of pairing with 002's public calls. Given the phone secret
// that the phone shows, it prints the pairing code to type in on the phone (manual) or the text of
// the QR code to scan, "pairingCode;modelBase32" (digital).
//   dotnet run --project examples/PairingCode -- PHONESECRET [manual|digital] [6|8|10] [pin]
using System;
using Torritix.Client.SecurityTools.OTP;

namespace PairingCode
{
    static class Program
    {
        static int Main(string[] args)
        {
            string kind = args.Length > 1 ? args[1] : "manual";
            string digits = args.Length > 2 ? args[2] : "6";
            if (args.Length < 1 || args.Length > 4 || (kind != "manual" && kind != "digital")
                || (digits != "6" && digits != "8" && digits != "10") || (args.Length == 4 && args[3] != "pin"))
            {
                Console.Error.WriteLine("usage: PairingCode PHONESECRET [manual|digital] [6|8|10] [pin]");
                return 2;
            }
            ProvisioningType type = kind == "digital" ? ProvisioningType.DigitalProvisioning : ProvisioningType.ManualProvisioning;

            try
            {
                // The provisioning data disposes the phone secret it was given.
                IPhoneSecret phoneSecret = PhoneSecretFactory.DecodePhoneSecret(PhoneSecretSize.FiveCharacters, args[0]);
                using (IProvisioningData data = ProvisioningDataFactory.GenerateProvisioningData(type, phoneSecret, args.Length == 4, (OTPLengths)int.Parse(digits)))
                {
                    if (type == ProvisioningType.ManualProvisioning)
                    {
                        Console.WriteLine(data.PairingCode);
                    }
                    else
                    {
                        using (IModelData model = ProvisioningDataFactory.GenerateModelData())
                        {
                            Console.WriteLine(data.PairingCode + ";" + model.ModelBase32);
                        }
                    }
                }
            }
            catch (BaseProvisioningException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }
    }
}
