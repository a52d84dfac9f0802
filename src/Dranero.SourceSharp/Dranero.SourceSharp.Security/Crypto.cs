using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Exchanges keys with RSA
	/// </summary>
	public class KeyExchange
	{
		/// <summary>
		/// UseMachineKeyStore is static, so this changes every RSACryptoServiceProvider made
		/// afterwards in the process.
		/// </summary>
		public static void SetSecureChannelEstablished(bool established)
		{
			RSACryptoServiceProvider.UseMachineKeyStore = established;
		}

		/// <summary>
		/// Encrypts data, such as a key, for the owner of a public key
		/// </summary>
		public byte[] Encrypt(byte[] data, string publicKeyXml)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				rsa.FromXmlString(publicKeyXml);
				// true selects OAEP padding; Decrypt must use the same padding to read the data
				// back.
				return rsa.Encrypt(data, true);
			}
		}

		/// <summary>
		/// Decrypts data with a private key
		/// </summary>
		public byte[] Decrypt(byte[] data, string keyXml)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				rsa.FromXmlString(keyXml);
				return rsa.Decrypt(data, true);
			}
		}

		/// <summary>
		/// A fresh random key
		/// </summary>
		public static byte[] NewKey()
		{
			// 32 bytes make a 256-bit key, a size the Aes class below accepts.
			byte[] key = new byte[32];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
				random.GetBytes(key);
			return key;
		}
	}

	/// <summary>
	/// Seals text with AES; the IV goes in front of the sealed bytes
	/// </summary>
	public class AsymetricEncryption
	{
		/// <summary>
		/// The output is the IV (16 bytes for AES) followed by the ciphertext. Aes.Create makes a
		/// new IV for each call, so the same text seals differently every time.
		/// </summary>
		public byte[] Encrypt(string text, byte[] key)
		{
			using (Aes aes = Aes.Create())
			using (MemoryStream output = new MemoryStream())
			{
				aes.Key = key;
				// The IV goes first and unencrypted, so Decrypt can read it back.
				output.Write(aes.IV, 0, aes.IV.Length);
				using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] data = Encoding.UTF8.GetBytes(text);
					crypto.Write(data, 0, data.Length);
				}
				// ToArray is called only after the CryptoStream is disposed, because disposing it
				// writes the final padded block.
				return output.ToArray();
			}
		}

		public string Decrypt(byte[] data, byte[] key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				// BlockSize is in bits: 128 / 8 gives 16 bytes of IV.
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy(data, iv, iv.Length);
				aes.IV = iv;
				// The bytes after the IV are the ciphertext; a wrong key or damaged data can throw
				// CryptographicException here.
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
					return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
			}
		}
	}
}
