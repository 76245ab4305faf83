namespace TelroTor {

	using System;
	using System.Security.Cryptography;
	using System.Text;

	public static class AdvancedCryptolol {

		/// <summary>
		/// Encrypts a text with a key (AES, CBC) and returns it as Base64. The same text and key always give the same result
		/// (the IV comes from the key), so a stored password can be compared with a new one.
		/// </summary>
		/// <param name="text">The text to encrypt</param>
		/// <param name="key">The key text</param>
		/// <param name="hashkey">true: the key is the SHA-256 hash of the key text; false: the key text itself, padded or cut to 32 bytes</param>
		public static string EncryptString(string text, string key, bool hashkey) {
			byte[] keybytes = Encoding.UTF8.GetBytes(key);
			if (hashkey) {
				using (SHA256 sha = SHA256.Create()) {
					keybytes = sha.ComputeHash(keybytes);
				}
			} else {
				// Zero bytes pad a key text under 32 UTF-8 bytes and a longer one is cut, so AES
				// always gets a 256-bit key.
				Array.Resize(ref keybytes, 32);
			}
			byte[] iv = new byte[16];
			Array.Copy(keybytes, iv, iv.Length);
			using (Aes aes = Aes.Create()) {
				aes.Key = keybytes;
				aes.IV = iv;
				using (ICryptoTransform encryptor = aes.CreateEncryptor()) {
					byte[] plain = Encoding.UTF8.GetBytes(text);
					// CBC with PKCS7 padding gives a multiple of 16 bytes, at least 16 even for
					// empty text.
					return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
				}
			}
		}
	}
}
