// Stand-in for the AndroidHUD component: AndHUD.Shared shows a progress message over the screen
// until it is dismissed; the stand-in device shows the message while the HUD is up.
using Android.Content;
using Android.Host;

namespace AndroidHUD
{
    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();

        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black)
        {
            Device.RunOnUiThread(() => Device.Hud = status ?? "");
        }

        public void Dismiss(Context context = null)
        {
            Device.RunOnUiThread(() => Device.Hud = null);
        }
    }

    public enum MaskType
    {
        Black = 3,
    }
}
