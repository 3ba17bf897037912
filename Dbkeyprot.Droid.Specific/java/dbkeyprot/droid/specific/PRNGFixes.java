package dbkeyprot.droid.specific;

import java.io.DataInputStream;
import java.io.FileInputStream;
import java.io.FileOutputStream;
import java.io.IOException;
import java.security.Provider;
import java.security.SecureRandomSpi;
import java.security.Security;

/**
 * Makes SecureRandom draw from the Linux kernel's generator, /dev/urandom: apply() puts
 * LinuxPRNGSecureRandomProvider first among the JVM's providers.
 */
public final class PRNGFixes {
    private static final String URANDOM = "/dev/urandom";

    private PRNGFixes() {
    }

    public static synchronized void apply() {
        if (Security.getProviders()[0] instanceof LinuxPRNGSecureRandomProvider)
            return;
        Security.removeProvider(LinuxPRNGSecureRandomProvider.NAME);
        Security.insertProviderAt(new LinuxPRNGSecureRandomProvider(), 1);
    }

    /** Random bytes read from /dev/urandom; a seed is mixed in by writing it there. */
    public static class LinuxPRNGSecureRandom extends SecureRandomSpi {
        @Override
        protected void engineSetSeed(byte[] bytes) {
            try (FileOutputStream out = new FileOutputStream(URANDOM)) {
                out.write(bytes);
            } catch (IOException e) {
                throw new SecurityException("Failed to mix the seed into " + URANDOM, e);
            }
        }

        @Override
        protected void engineNextBytes(byte[] bytes) {
            try (DataInputStream in = new DataInputStream(new FileInputStream(URANDOM))) {
                in.readFully(bytes);
            } catch (IOException e) {
                throw new SecurityException("Failed to read " + URANDOM, e);
            }
        }

        @Override
        protected byte[] engineGenerateSeed(int size) {
            byte[] seed = new byte[size];
            engineNextBytes(seed);
            return seed;
        }
    }

    /** Serves LinuxPRNGSecureRandom as the SecureRandom algorithm SHA1PRNG. */
    public static class LinuxPRNGSecureRandomProvider extends Provider {
        static final String NAME = "LinuxPRNG";

        public LinuxPRNGSecureRandomProvider() {
            super(NAME, "1.0", "SecureRandom from " + URANDOM);
            put("SecureRandom.SHA1PRNG", LinuxPRNGSecureRandom.class.getName());
        }
    }
}
