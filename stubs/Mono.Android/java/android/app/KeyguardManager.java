// Stand-in for Android's android.app.KeyguardManager (Java side): the device answers whether a lock
// screen is set (the managed stand-in registers the native method).
package android.app;

public class KeyguardManager {
    public native boolean isKeyguardSecure();
}
