/*
 * Encrypts text with the RC4 stream cipher and writes the result as uppercase hex, two characters
 * per byte, so equal text and key always give equal output.
 */
using System.Configuration;
using System.Text;

public class EncryptionRC4
{
    public string EncKey
    {
        get { return ConfigurationManager.AppSettings["EncKey"]; }
    }

    public string Encrypt(string text, string key)
    {
        // An empty key makes i % keyBytes.Length divide by zero, so this throws.
        byte[] keyBytes = Encoding.UTF8.GetBytes(key);
        byte[] s = new byte[256];
        for (int i = 0; i < 256; i++)
        {
            s[i] = (byte)i;
        }
        for (int i = 0, j = 0; i < 256; i++)
        {
            j = (j + s[i] + keyBytes[i % keyBytes.Length]) % 256;
            Swap(s, i, j);
        }
        StringBuilder hex = new StringBuilder();
        byte[] data = Encoding.UTF8.GetBytes(text);
        for (int n = 0, i = 0, j = 0; n < data.Length; n++)
        {
            i = (i + 1) % 256;
            j = (j + s[i]) % 256;
            Swap(s, i, j);
            // Each UTF-8 byte of the text becomes one keystream-XORed byte, so a 16-digit card
            // number yields 32 hex characters.
            hex.Append((data[n] ^ s[(s[i] + s[j]) % 256]).ToString("X2"));
        }
        return hex.ToString();
    }

    private static void Swap(byte[] s, int i, int j)
    {
        byte t = s[i];
        s[i] = s[j];
        s[j] = t;
    }
}
