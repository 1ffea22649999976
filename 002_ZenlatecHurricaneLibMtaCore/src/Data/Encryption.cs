/*
 * Converts strings to and from Base64 or hex. In fast mode this is plain UTF-8 encoding; otherwise
 * the data is Rijndael-encrypted with a key derived from a password. The one-argument overloads
 * use the installation ID from Paths as that password. The shorter overloads chain down to the
 * full one with fast and hex set to false.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Zenlatec.Hurricane.Lib.Mta.Core.Data
{
	public class Encryption
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
		public static string Encrypt(string data)
		{
			Logger.Debug("Encryption is using the Installation ID as its key.");
			return Encrypt(Paths.GetInstallationId(), data);
		}

		public static string Encrypt(string Password, string data)
		{
			return Encrypt(Password, data, false);
		}

		public static string Encrypt(string Password, string data, bool fast)
		{
			return Encrypt(Password, data, fast, false);
		}

		public static string Encrypt(string Password, string data, bool fast, bool hex)
		{
			Logger.Debug("Performing encryption of data of length {0}.", data.Length);
			if (fast)
			{
				if (hex)
				{
					return HexStr(Encoding.UTF8.GetBytes(data));
				}
				return Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
			}

			// Key and then IV are drawn from one generator, so Decrypt must draw them in the same
			// order and sizes to get the same pair; the same password always yields the same key
			// and IV.
			var derivedKeyGenerator = new PasswordDeriveBytes(Password, new byte[8]);
			var rdel = new RijndaelManaged();

			// With RijndaelManaged's default 256-bit key and 128-bit block, this draws 32 bytes
			// for the key and 16 for the IV.
			rdel.Key = derivedKeyGenerator.GetBytes(rdel.KeySize / 8);
			rdel.IV = derivedKeyGenerator.GetBytes(rdel.IV.Length);
			var cTransform = rdel.CreateEncryptor();
			var decrypted = Encoding.UTF8.GetBytes(data);
			var encrypted = cTransform.TransformFinalBlock(decrypted, 0, decrypted.Length);
			if (hex)
			{
				return HexStr(encrypted);
			}
			return Convert.ToBase64String(encrypted);
		}

		public static string Decrypt(string data)
		{
			Logger.Debug("Decryption is using the Installation ID as its key.");
			return Decrypt(Paths.GetInstallationId(), data);
		}

		public static string Decrypt(string Password, string data)
		{
			return Decrypt(Password, data, false);
		}

		public static string Decrypt(string Password, string data, bool fast)
		{
			Logger.Debug("Performing decryption of data of length {0}.", data.Length);
			// Accepts Base64 input only, in both fast and full mode.
			if (fast)
			{
				return Encoding.UTF8.GetString(Convert.FromBase64String(data));
			}

			var derivedKeyGenerator = new PasswordDeriveBytes(Password, new byte[8]);
			var rdel = new RijndaelManaged();

			rdel.Key = derivedKeyGenerator.GetBytes(rdel.KeySize / 8);
			rdel.IV = derivedKeyGenerator.GetBytes(rdel.IV.Length);
			var cTransform = rdel.CreateDecryptor();
			var encrypted = Convert.FromBase64String(data);
			var decrypted = cTransform.TransformFinalBlock(encrypted, 0, encrypted.Length);
			return Encoding.UTF8.GetString(decrypted);
		}

		public static string HexStr(byte[] p)
		{
			// Each byte becomes two uppercase hex digits: values above 9 add 0x37, so 10 maps to
			// 'A'; e.g. 0x3F gives '3' then 'F'.
			char[] c = new char[p.Length * 2];
			byte b;
			for (var y = 0; y < p.Length; y++)
			{
				b = ((byte)(p[y] >> 4));
				c[y * 2] = (char)(b > 9 ? b + 0x37 : b + 0x30);
				b = ((byte)(p[y] & 0xF));
				c[y * 2+ 1] = (char)(b > 9 ? b + 0x37 : b + 0x30);
			}
			return new string(c);
		}
	}
}
