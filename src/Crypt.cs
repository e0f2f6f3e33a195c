/// <summary>
/// The save file's scrambling. Each character is XORed with the key, so the same call both
/// scrambles and unscrambles.
/// </summary>
public static class Crypt
{
    public static string SimpleXOREncryptionDecryption(string text, int key)
    {
        char[] chars = text.ToCharArray();

        for (int i = 0; i < chars.Length; i++)
        {
            chars[i] = (char)(chars[i] ^ key);
        }

        return new string(chars);
    }
}
