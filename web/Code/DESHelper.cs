/*
 * Encrypts or decrypts raw bytes with DES, using the first 8 ASCII characters of key as both key
 * and IV. EncryptDES and DecryptDES wrap crypt for UTF-8 text carried as Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// DES 加密/解密（CBC，密钥与向量同为 key 的前 8 个字符），结果为 Base64
/// </summary>
public class DESHelper
{
    public static string EncryptDES(string text, string key)
    {
        return Convert.ToBase64String(crypt(Encoding.UTF8.GetBytes(text), key, true));
    }
    public static string DecryptDES(string text, string key)
    {
        return Encoding.UTF8.GetString(crypt(Convert.FromBase64String(text), key, false));
    }
    public static byte[] crypt(byte[] data, string key, bool encrypt)
    {
        // A key shorter than 8 characters makes Substring throw. Non-ASCII characters become '?'
        // before use.
        byte[] k = Encoding.ASCII.GetBytes(key.Substring(0, 8));
        using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
        using (MemoryStream ms = new MemoryStream())
        {
            ICryptoTransform t = encrypt ? des.CreateEncryptor(k, k) : des.CreateDecryptor(k, k);
            // Disposing the CryptoStream flushes the final padded block into ms, so ToArray must
            // run after this using closes. With the default PKCS7 padding, 5 input bytes encrypt
            // to 8 and 8 bytes encrypt to 16.
            using (CryptoStream cs = new CryptoStream(ms, t, CryptoStreamMode.Write))
            {
                cs.Write(data, 0, data.Length);
            }
            return ms.ToArray();
        }
    }
}
