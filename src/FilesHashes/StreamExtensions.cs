using System;
using System.IO;
using System.Security.Cryptography;

namespace FilesHashes
{
    public static partial class Extensions
    {
        /// <summary>
        /// The hash of the whole stream as lowercase hex.
        /// </summary>
        public static String GetHash<T>(this Stream stream) where T : HashAlgorithm
        {
            using(var algorithm = (T)Activator.CreateInstance(typeof(T)))
            {
                return BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", String.Empty).ToLowerInvariant();
            }
        }
    }
}
