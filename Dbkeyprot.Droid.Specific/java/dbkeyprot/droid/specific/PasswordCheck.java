package dbkeyprot.droid.specific;

import android.app.KeyguardManager;
import android.content.Context;

/** Whether the phone has a secure lock screen (PIN, pattern or password). */
public class PasswordCheck {
    public boolean IsPhoneLockSet(Context context) {
        KeyguardManager keyguardManager = (KeyguardManager) context.getSystemService(Context.KEYGUARD_SERVICE);
        return keyguardManager.isKeyguardSecure();
    }
}
