// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security: CrossPlatformValidator,
// IPurchaseReceipt, IAPSecurityException) and the game's obfuscated store keys (GooglePlayTangle,
// AppleTangle). The tangles hold no key, so the validator refuses every receipt, throwing
// IAPSecurityException as the real one does when it refuses.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException()
		{
		}

		public IAPSecurityException(string message) : base(message)
		{
		}
	}

	public interface IPurchaseReceipt
	{
		string productID { get; }
	}

	public class CrossPlatformValidator
	{
		readonly byte[] m_googlePublicKey;
		readonly byte[] m_appleRootCert;
		readonly string m_appBundleId;

		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
			m_googlePublicKey = googlePublicKey;
			m_appleRootCert = appleRootCert;
			m_appBundleId = appBundleId;
		}

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			Debug.Log("CrossPlatformValidator.Validate for " + m_appBundleId + ": refused (Google key " + m_googlePublicKey.Length + " bytes, Apple certificate " + m_appleRootCert.Length + " bytes)");
			throw new IAPSecurityException("The receipt cannot be validated: no store key");
		}
	}

	// The game's generated Google Play key; this stand-in holds none.
	public static class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	// The game's generated Apple root certificate; this stand-in holds none.
	public static class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}
}
