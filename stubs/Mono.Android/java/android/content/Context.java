// Stand-in for Android's android.content.Context (Java side): the system services PasswordCheck uses.
package android.content;

import android.app.KeyguardManager;

public class Context {
    public static final String KEYGUARD_SERVICE = "keyguard";

    public Object getSystemService(String name) {
        return KEYGUARD_SERVICE.equals(name) ? new KeyguardManager() : null;
    }
}
