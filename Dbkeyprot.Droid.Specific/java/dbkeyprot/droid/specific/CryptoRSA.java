package dbkeyprot.droid.specific;

import java.security.GeneralSecurityException;
import java.security.Key;
import java.security.KeyFactory;
import java.security.KeyPair;
import java.security.KeyPairGenerator;
import java.security.spec.PKCS8EncodedKeySpec;
import java.security.spec.X509EncodedKeySpec;
import javax.crypto.Cipher;

/**
 * RSA key pair in software. Keys are exported encoded (public: X.509, private: PKCS#8); data is
 * encrypted with PKCS#1 v1.5 padding when Algorithm is 1 (AlgorithmPKI.PKCS1), else with OAEP SHA-256.
 */
public class CryptoRSA {
    private long algorithm;
    private KeyPair keyPair;

    public long GetAlgorithm() {
        return algorithm;
    }

    public void SetAlgorithm(long value) {
        algorithm = value;
    }

    public void PKIGenerateKeys(int keySize) throws GeneralSecurityException {
        KeyPairGenerator generator = KeyPairGenerator.getInstance("RSA");
        generator.initialize(keySize);
        keyPair = generator.generateKeyPair();
    }

    public byte[] ExportPublicKey() {
        return keyPair.getPublic().getEncoded();
    }

    public byte[] ExportPrivateKey() {
        return keyPair.getPrivate().getEncoded();
    }

    public byte[] EncryptData(byte[] data, byte[] publicKey) throws GeneralSecurityException {
        return run(Cipher.ENCRYPT_MODE, KeyFactory.getInstance("RSA").generatePublic(new X509EncodedKeySpec(publicKey)), data);
    }

    public byte[] DecryptData(byte[] data, byte[] privateKey) throws GeneralSecurityException {
        return run(Cipher.DECRYPT_MODE, KeyFactory.getInstance("RSA").generatePrivate(new PKCS8EncodedKeySpec(privateKey)), data);
    }

    private byte[] run(int mode, Key key, byte[] data) throws GeneralSecurityException {
        Cipher cipher = Cipher.getInstance(algorithm == 1 ? "RSA/ECB/PKCS1Padding" : "RSA/ECB/OAEPWithSHA-256AndMGF1Padding");
        cipher.init(mode, key);
        return cipher.doFinal(data);
    }
}
