// Stand-in for the Windows Runtime cryptography that CaltaZo's UWP flavour calls
// (Windows.Security.Cryptography and .Core), handed on to System.Security.Cryptography:
// ImportPublicKey reads a BCrypt RSA public key blob and Encrypt does RSA PKCS#1 v1.5.
using System;
using System.IO;
using System.Security.Cryptography;
using Windows.Storage.Streams;

namespace Windows.Security.Cryptography
{
    public static class CryptographicBuffer
    {
        public static IBuffer CreateFromByteArray(byte[] value)
        {
            return new ByteBuffer((byte[])value.Clone());
        }

        public static string EncodeToBase64String(IBuffer buffer)
        {
            return Convert.ToBase64String(((ByteBuffer)buffer).Bytes);
        }
    }
}

namespace Windows.Security.Cryptography.Core
{
    public enum CryptographicPublicKeyBlobType
    {
        BCryptPublicKey
    }

    public static class AsymmetricAlgorithmNames
    {
        public static string RsaPkcs1 { get { return "RSA_PKCS1"; } }
    }

    public sealed class CryptographicKey
    {
        internal CryptographicKey(RSA rsa)
        {
            Rsa = rsa;
        }

        internal RSA Rsa { get; private set; }
    }

    public sealed class AsymmetricKeyAlgorithmProvider
    {
        private const uint RsaPublicMagic = 0x31415352;

        private AsymmetricKeyAlgorithmProvider()
        {
        }

        public static AsymmetricKeyAlgorithmProvider OpenAlgorithm(string algorithm)
        {
            if (algorithm != AsymmetricAlgorithmNames.RsaPkcs1)
                throw new NotSupportedException("The stand-in knows only " + AsymmetricAlgorithmNames.RsaPkcs1 + ".");
            return new AsymmetricKeyAlgorithmProvider();
        }

        /// <summary>
        /// The blob is a BCRYPT_RSAKEY_BLOB: six little-endian UInt32 (magic, bit length, exponent
        /// length, modulus length, two prime lengths), then the exponent and the modulus, both
        /// big-endian. The lengths must fit the blob and the bit length the modulus.
        /// </summary>
        public CryptographicKey ImportPublicKey(IBuffer keyBlob, CryptographicPublicKeyBlobType blobType)
        {
            byte[] blob = ((ByteBuffer)keyBlob).Bytes;
            if (blobType != CryptographicPublicKeyBlobType.BCryptPublicKey || blob.Length < 24)
                throw new ArgumentException("Not a BCrypt RSA public key blob.");

            BinaryReader reader = new BinaryReader(new MemoryStream(blob));
            uint magic = reader.ReadUInt32();
            uint bitLength = reader.ReadUInt32();
            uint exponentLength = reader.ReadUInt32();
            uint modulusLength = reader.ReadUInt32();
            reader.ReadUInt32();
            reader.ReadUInt32();

            if (magic != RsaPublicMagic)
                throw new ArgumentException("The key blob is not an RSA public key.");
            if (exponentLength == 0 || modulusLength == 0 || 24L + exponentLength + modulusLength != blob.Length)
                throw new ArgumentException("The key blob's lengths do not match its size.");
            if ((bitLength + 7) / 8 != modulusLength)
                throw new ArgumentException("The key blob's bit length does not match its modulus.");

            RSA rsa = RSA.Create();
            rsa.ImportParameters(new RSAParameters { Exponent = reader.ReadBytes((int)exponentLength), Modulus = reader.ReadBytes((int)modulusLength) });
            return new CryptographicKey(rsa);
        }
    }

    public static class CryptographicEngine
    {
        /// <summary>
        /// RSA PKCS#1 v1.5; iv is not used by RSA.
        /// </summary>
        public static IBuffer Encrypt(CryptographicKey key, IBuffer data, IBuffer iv)
        {
            return new ByteBuffer(key.Rsa.Encrypt(((ByteBuffer)data).Bytes, RSAEncryptionPadding.Pkcs1));
        }
    }
}
