// Stand-in for Mono.Android's dialog interfaces of Android.Content: IDialogInterface, its dismiss
// listener, the button click arguments and the button kinds.
using System;

namespace Android.Content
{
    public interface IDialogInterface
    {
        void Cancel();

        void Dismiss();
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public enum DialogButtonType
    {
        Negative = -2,
        Positive = -1,
    }
}
