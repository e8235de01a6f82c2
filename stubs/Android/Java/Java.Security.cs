// Stand-in for java.security.MessageDigest of Mono.Android, backed by System.Security.Cryptography.
using System.Security.Cryptography;

namespace Java.Security
{
    public sealed class MessageDigest : Java.Lang.Object
    {
        private readonly IncrementalHash hash;

        private MessageDigest(IncrementalHash hash)
        {
            this.hash = hash;
        }

        public static MessageDigest GetInstance(string algorithm)
        {
            // An unknown algorithm name throws CryptographicException here, not Java's
            // NoSuchAlgorithmException.
            return new MessageDigest(IncrementalHash.CreateHash(new HashAlgorithmName(algorithm.Replace("-", string.Empty))));
        }

        public void Update(byte[] input, int offset, int len)
        {
            hash.AppendData(input, offset, len);
        }

        public byte[] Digest()
        {
            return hash.GetHashAndReset();
        }
    }
}
