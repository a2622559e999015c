using System;
using System.Security.Cryptography;
using System.Text;

namespace Telmelin
{
	/// <summary>
	/// AES(CBC, PKCS7) 암호화. 게임 클라이언트(CHttpDelegate)와 서버가 같이 쓴다.
	/// Key, IV 는 16바이트를 hex 로 쓴 32자 문자열, HashKey 는 키에 섞는 salt.
	/// 암호문은 Base64 문자열.
	/// </summary>
	public class AESCipher
	{
		private	string	m_sKey;
		private	string	m_sIV;
		private	string	m_sHashKey;

		/// <summary>
		/// 세션용: 키와 IV 를 새로 만든다. (HashKey 는 나중에 정한다)
		/// </summary>
		public AESCipher()
		{
			m_sKey = byte2Hex(RandomNumberGenerator.GetBytes(16));
			m_sIV = byte2Hex(RandomNumberGenerator.GetBytes(16));
		}

		public AESCipher(string sKey, string sIV, string sSalt)
		{
			m_sKey = sKey;
			m_sIV = sIV;
			m_sHashKey = sSalt;
		}

		public	string	Key { get { return m_sKey; } }

		public	string	IV { get { return m_sIV; } }

		public	string	HashKey {
			get { return m_sHashKey; }
			set { m_sHashKey = value; }
		}

		public	string	Encrypt(string sText)
		{
			using (Aes aes = CreateAes())
			{
				return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(sText), aes.IV));
			}
		}

		public	string	Decrypt(string sText)
		{
			using (Aes aes = CreateAes())
			{
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(sText), aes.IV));
			}
		}

		public	void	Clear()
		{
			m_sKey = null;
			m_sIV = null;
			m_sHashKey = null;
		}

		public	byte[]	hex2Byte(string sHex)
		{
			return Convert.FromHexString(sHex);
		}

		public	string	byte2Hex(byte[] arrByte)
		{
			return Convert.ToHexString(arrByte);
		}

		/// <summary>
		/// AES-256 키 = SHA-256(Key + HashKey), IV = hex2Byte(IV)
		/// </summary>
		private	Aes	CreateAes()
		{
			Aes aes = Aes.Create();
			aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(m_sKey + m_sHashKey));
			aes.IV = hex2Byte(m_sIV);
			return aes;
		}
	}
}
