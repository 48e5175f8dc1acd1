// Stand-in for FM.IceLink.Certificate (the conference library cannot be had here): a real
// self-signed X.509 certificate whose SHA-256 fingerprint goes into the SDP.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace FM.IceLink
{
    public class Certificate
    {
        private Certificate(X509Certificate2 certificate)
        {
            Fingerprint = string.Join(":", SHA256.HashData(certificate.RawData).Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// SHA-256 of the DER certificate, as SDP writes it: "AB:CD:...".
        /// </summary>
        internal string Fingerprint { get; private set; }

        public static Certificate GenerateCertificate()
        {
            using (ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
            {
                CertificateRequest request = new CertificateRequest("CN=IceLink", key, HashAlgorithmName.SHA256);
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30)))
                {
                    VALMEBEX.Log.Debug("IceLink: generated a self-signed certificate.");
                    return new Certificate(certificate);
                }
            }
        }
    }
}
