using System;
using System.Text;

namespace AlvoRo
{
    /// <summary>
    /// Save-data encoding: the UTF-8 text XORed with the password's bytes in turn, then Base64.
    /// </summary>
    public static class B64X
    {
        public static string Encrypt(string plain, string password) => Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(plain), password));

        public static string Decrypt(string cipher, string password) => Encoding.UTF8.GetString(Xor(Convert.FromBase64String(cipher), password));

        private static byte[] Xor(byte[] data, string password)
        {
            byte[] key = Encoding.UTF8.GetBytes(password);
            var result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ key[i % key.Length]);
            }

            return result;
        }
    }
}
