/*
 * Encrypts text with AES in CBC mode with PKCS7 padding and returns the ciphertext as a hex
 * string, and Decrypt reverses this. Both methods read their key and IV as Base64 from the string
 * table. ToHex turns the encrypted bytes into text, and FromHex turns that text back into bytes
 * before decryption. Each call creates and disposes its own Aes instance, so calls share no cipher
 * state.
 */
namespace Cryptography.HexCipher {
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    internal static class AesHexCipher {
        public static string Encrypt(string plainText) {
            string result = null;
            using (Aes aes = Aes.Create()) {
                aes.KeySize = 192;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                byte[] key = Convert.FromBase64String(Resources.StringTable.GetString(-841809779 ^ -841808603));
                byte[] iv = Convert.FromBase64String(Resources.StringTable.GetString(-2008444763 ^ -2008443575));
                using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv)) {
                    using (MemoryStream buffer = new MemoryStream()) {
                        using (CryptoStream cryptoStream = new CryptoStream(buffer, encryptor, CryptoStreamMode.Write)) {
                            using (StreamWriter writer = new StreamWriter(cryptoStream)) {
                                // StreamWriter defaults to UTF-8, matching the StreamReader
                                // default used in Decrypt, so text round-trips through the two
                                // methods.
                                writer.Write(plainText);
                            }
                        }
                        // ToArray runs only after the writer and crypto stream are disposed,
                        // because disposal flushes the final padded block. Read inside those using
                        // blocks, the buffer would lack that last block.
                        result = ToHex(buffer.ToArray());
                    }
                }
            }
            return result;
        }

        public static string Decrypt(string cipherText) {
            string result = null;
            using (Aes aes = Aes.Create()) {
                aes.KeySize = 192;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                byte[] key = Convert.FromBase64String(Resources.StringTable.GetString(~1532995310 ^ -1532994375));
                byte[] iv = Convert.FromBase64String(Resources.StringTable.GetString(~1081621861 ^ -1081620618));
                // The input is hex, as produced by Encrypt, and is parsed two characters per byte.
                byte[] cipherBytes = FromHex(cipherText);
                using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv)) {
                    using (MemoryStream buffer = new MemoryStream(cipherBytes)) {
                        using (CryptoStream cryptoStream = new CryptoStream(buffer, decryptor, CryptoStreamMode.Read)) {
                            using (StreamReader reader = new StreamReader(cryptoStream)) {
                                // If the bytes don't decrypt to valid PKCS7 padding, for instance
                                // with a different key or altered ciphertext, the read typically
                                // throws a CryptographicException instead of returning text.
                                result = reader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            return result;
        }

        public static string ToHex(byte[] bytes) {
            StringBuilder builder = new StringBuilder(bytes.Length * 2);
            foreach (byte value in bytes) {
                // FromHex reads back two characters per byte, so a round trip depends on this
                // format producing exactly two hex digits for each byte.
                builder.AppendFormat(Resources.StringTable.GetString(-785499838 ^ -785498270), value);
            }
            return builder.ToString();
        }

        public static byte[] FromHex(string hex) {
            int length = hex.Length;
            byte[] byteArray = new byte[length / 2];
            // Example: "0aff" has length 4. At i=0, "0a" gives 10 at index 0, and at i=2, "ff"
            // gives 255 at index 1. With an odd length, the final Substring(i, 2) throws.
            for (int i = 0; i < length; i += 2) {
                byteArray[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return byteArray;
        }

        static AesHexCipher() {
            Resources.StringTable.Initialize();
        }
    }
}
