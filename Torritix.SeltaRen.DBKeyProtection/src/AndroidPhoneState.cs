/*
 * Reports the device as rooted when any of three su or Superuser paths exists, stopping at the
 * first hit; it always returns ErrSuccess, so the answer is carried only by isRooted.
 */
namespace Torritix.SeltaRen.DBKeyProtection
{
    class AndroidPhoneState : IPhoneState
    {
        public AndroidPhoneState()
        {
        }

        public ErrorCode IsPhoneRooted(out bool isRooted)
        {
            isRooted = false;

            string[] root_files = {
                "/system/bin/su",
                "/system/xbin/su",
                "/system/app/Superuser.apk",
            };

            foreach (var file in root_files)
            {
                if (System.IO.File.Exists(file))
                {
                    isRooted = true;
                    break;
                }
            }

            return ErrorCode.ErrSuccess;
        }
    }

}
