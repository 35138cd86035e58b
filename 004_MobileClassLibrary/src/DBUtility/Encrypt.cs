/*
 * Turns a string into Base64-encoded DES ciphertext and back. Encode and Decode use the same fixed
 * 8-byte ASCII key and IV, so text produced by Encode round-trips through Decode. Encode writes
 * the text through a StreamWriter, which uses UTF-8 by default, into an encrypting CryptoStream
 * over a memory buffer. Decode reverses that chain with a reading CryptoStream and a StreamReader.
 * Both methods return null or empty input unchanged.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace DBUtility
{
    public class Encrypt
    {
        // 创建默认的Provider
        public static string Encode(string data)
        {
            if (string.IsNullOrEmpty(data)) return data;
            // The key and IV bytes must match those in Decode exactly, or decryption fails.
            const string KEY_64 = "KEY8_HRE";
            const string IV_64 = "IV8_HERE";
            byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes(KEY_64);
            byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes(IV_64);

            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            int i = cryptoProvider.KeySize;
            MemoryStream ms = new MemoryStream();
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateEncryptor(byKey, byIV), CryptoStreamMode.Write);

            StreamWriter sw = new StreamWriter(cst);
            sw.Write(data);
            // The writer is flushed before FlushFinalBlock so its buffered characters reach the
            // cipher before the final padded block is written; otherwise trailing text would be
            // missing from the output.
            sw.Flush();
            cst.FlushFinalBlock();
            sw.Flush();

            // GetBuffer returns the whole backing array, which can be longer than the data
            // written, so the count is bounded by ms.Length to keep unused trailing bytes out of
            // the Base64 text.
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }

        public static string Decode(string data)
        {
            if (string.IsNullOrEmpty(data)) return data;

            const string KEY_64 = "KEY8_HRE";
            const string IV_64 = "IV8_HERE";
            byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes(KEY_64);
            byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes(IV_64);

            byte[] byEnc;
            // Input that is not valid Base64 yields null instead of an exception. Failures during
            // decryption itself, such as a padding mismatch raised in ReadToEnd, are not caught
            // here and reach the caller.
            try
            {
                byEnc = Convert.FromBase64String(data);
            }
            catch
            {
                return null;
            }

            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            System.IO.MemoryStream ms = new System.IO.MemoryStream(byEnc);
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateDecryptor(byKey, byIV), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cst);
            return sr.ReadToEnd();
        }

    }

}
