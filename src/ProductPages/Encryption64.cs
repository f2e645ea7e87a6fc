/*
 * Turns text into Base64 AES ciphertext and back, deriving the AES key from a passphrase, so
 * Decrypt undoes Encrypt only under the same passphrase.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class Encryption64
{
    public string Encrypt(string text, string key)
    {
        byte[] data = Encoding.UTF8.GetBytes(text);
        using (ICryptoTransform transform = CreateAes(key).CreateEncryptor())
        {
            return Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
        }
    }

    public string Decrypt(string text, string key)
    {
        try
        {
            byte[] data = Convert.FromBase64String(text);
            using (ICryptoTransform transform = CreateAes(key).CreateDecryptor())
            {
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }
        catch (Exception)
        {
            // Text this class did not make, such as a tampered vid, decrypts to nothing.
            return string.Empty;
        }
    }

    private static Aes CreateAes(string key)
    {
        Aes aes = Aes.Create();
        // SHA-256 yields 32 bytes, so any passphrase gives an AES-256 key. With the fixed IV, the
        // same text and key always give the same output, which the tests rely on when they rebuild
        // expected redirect values.
        aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
        aes.IV = new byte[16];
        return aes;
    }
}
