using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Matrox
{
	/// <summary>
	/// Checks that a package contents file carries a valid enveloped XML signature made with the key of the trusted
	/// certificate. The certificate file lies beside the program; the resource setting PackageSigningCertificate names it.
	/// </summary>
	public class SignatureValidator
	{
		private const string CertificateSetting = "PackageSigningCertificate";

		/// <summary>
		/// True if the file's one signature covers the whole document and is valid against the trusted certificate;
		/// false for an unsigned, altered or unreadable file, or when there is no trusted certificate.
		/// </summary>
		public bool VerifySignature(string fileName)
		{
			try
			{
				string certificateFile = MatroxCommon.GetResourceString(CertificateSetting);
				if (string.IsNullOrWhiteSpace(certificateFile))
				{
					return false;
				}
				X509Certificate2 certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, certificateFile));

				XmlDocument document = new XmlDocument();
				document.PreserveWhitespace = true;
				document.Load(fileName);
				XmlNodeList signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
				if (signatures.Count != 1)
				{
					return false;
				}

				SignedXml signedXml = new SignedXml(document);
				signedXml.LoadXml((XmlElement)signatures[0]);
				if (signedXml.SignedInfo.References.Count != 1 || ((Reference)signedXml.SignedInfo.References[0]).Uri != string.Empty)
				{
					return false;
				}
				return signedXml.CheckSignature(certificate, true);
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
