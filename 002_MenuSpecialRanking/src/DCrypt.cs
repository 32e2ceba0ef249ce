/*
 * Turns strings into Base64 AES-CBC ciphertext with PKCS7 padding and back. Encrypt and Decrypt
 * build identical cipher settings from the same key string and IV, so Decrypt reverses only output
 * that Encrypt produced with that key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class DCrypt {
	private static readonly string AesKey = "YOUR_16_BYTE_KEY";

	/// <summary>
	/// AES128暗号化
	/// </summary>
	/// <param name='text'>
	/// 暗号化する文字列
	/// </param>
	public static string Encrypt(string text) {
		RijndaelManaged aes = new RijndaelManaged();
		aes.BlockSize = 128;
		aes.KeySize = 128;
		aes.Padding = PaddingMode.PKCS7;
		aes.Mode = CipherMode.CBC;
		// The key string's UTF-8 bytes must number exactly 16 to match KeySize 128, otherwise
		// setting Key throws.
		aes.Key = Encoding.UTF8.GetBytes(AesKey);
		aes.IV = new byte[16];
		ICryptoTransform encrypt = aes.CreateEncryptor();
		MemoryStream ms = new MemoryStream();
		CryptoStream cs = new CryptoStream(ms, encrypt, CryptoStreamMode.Write);
		Byte[] encryptText = Encoding.UTF8.GetBytes(text);
		cs.Write(encryptText, 0, encryptText.Length);
		cs.FlushFinalBlock();
		Byte[] encryptBytes = ms.ToArray();
		// Example: a 5-byte UTF-8 text pads to one 16-byte block, which Base64 turns into 24
		// characters.
		return Convert.ToBase64String(encryptBytes);
	}
	
	/// <summary>
	/// AES128暗号化を複合化
	/// </summary>
	/// <param name='cryptText'>
	/// 複合する文字列
	/// </param>
	public static string Decrypt(string cryptText) {
		RijndaelManaged aes = new RijndaelManaged();
		aes.BlockSize = 128;
		aes.KeySize = 128;
		aes.Padding = PaddingMode.PKCS7;
		aes.Mode = CipherMode.CBC;
		aes.Key = Encoding.UTF8.GetBytes(AesKey);
		aes.IV = new byte[16];
		ICryptoTransform decrypt = aes.CreateDecryptor();
		Byte[] cryptBytes = Convert.FromBase64String(cryptText);
		Byte[] decryptBytes = new Byte[cryptBytes.Length];
		MemoryStream ms = new MemoryStream(cryptBytes);
		CryptoStream cs = new CryptoStream(ms, decrypt,CryptoStreamMode.Read);
		// Padding makes the plaintext shorter than the ciphertext, so a buffer of ciphertext
		// length always suffices. readLength gives the real plaintext byte count.
		int readLength = cs.ReadAtLeast(decryptBytes, decryptBytes.Length, false);
		return Encoding.UTF8.GetString(decryptBytes, 0, readLength);
	}
}
