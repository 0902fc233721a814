using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Matrox;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// Signs package contents files with a test key (an enveloped XML signature, as
    /// SignatureValidator checks) and writes the certificate of that key for the program to trust.
    /// </summary>
    internal static class Packages
    {
        private static readonly RSA Key = new RSACryptoServiceProvider(2048);

        private static readonly Lazy<byte[]> Certificate = new Lazy<byte[]>(() =>
        {
            var keyPair = DotNetUtilities.GetRsaKeyPair(Key);
            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.One);
            generator.SetIssuerDN(new X509Name("CN=Package signing test"));
            generator.SetSubjectDN(new X509Name("CN=Package signing test"));
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(keyPair.Public);
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keyPair.Private)).GetEncoded();
        });

        /// <summary>
        /// Writes the key's certificate into the folder under the name the program trusts.
        /// </summary>
        /// <returns>The certificate file.</returns>
        public static string WriteCertificate(string folder)
        {
            string file = Path.Combine(folder, MatroxCommon.GetResourceString("PackageSigningCertificate"));
            File.WriteAllBytes(file, Certificate.Value);
            return file;
        }

        /// <summary>
        /// Writes the contents, signed by the key, to the file (UTF-8 without byte-order mark).
        /// </summary>
        public static void WriteSigned(string file, string contents)
        {
            XmlDocument document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(contents);
            SignedXml signedXml = new SignedXml(document) { SigningKey = Key };
            Reference reference = new Reference(string.Empty);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            using (XmlWriter writer = XmlWriter.Create(file, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                document.Save(writer);
            }
        }
    }
}
