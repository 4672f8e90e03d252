public static class Obfuscation
{
    // Symmetric: the same call encodes and decodes.
    public static string Xor(string source, string key)
    {
        char[] result = new char[source.Length];
        for (int i = 0; i < source.Length; i++)
        {
            result[i] = (char)(source[i] ^ key[i % key.Length]);
        }
        return new string(result);
    }
}
