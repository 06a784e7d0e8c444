/*
 * Hashes a stream with one of five algorithms chosen by an enum value and returns the result as
 * hex text. Create maps the value to a new algorithm instance, and Hash disposes that instance
 * after its single computation.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace VPhone.Framework.Data
{
    public static class HashManager
    {
        /// <summary>
        /// The hash of the stream as hex pairs joined with '-' ("0A-1B-...").
        /// </summary>
        public static string Hash(HashAlgorithmType type, Stream stream)
        {
            // ComputeHash reads from the stream's current position to its end, so the caller must
            // set the position first.
            using (var algorithm = Create(type))
                return BitConverter.ToString(algorithm.ComputeHash(stream));
        }

        private static HashAlgorithm Create(HashAlgorithmType type)
        {
            switch (type)
            {
                case HashAlgorithmType.MD5: return MD5.Create();
                case HashAlgorithmType.SHA1: return SHA1.Create();
                case HashAlgorithmType.SHA256: return SHA256.Create();
                case HashAlgorithmType.SHA384: return SHA384.Create();
                case HashAlgorithmType.SHA512: return SHA512.Create();
                default: throw new ArgumentOutOfRangeException(nameof(type));
            }
        }
    }
}
