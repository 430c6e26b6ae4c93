/*
 * Extensions for hashing files: one hashes a file's contents with algorithm T, and the other lists
 * every file below a directory, subfolders included.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace FilesHashes
{
    public static partial class Extensions
    {
        public static String GetHash<T>(this String filePath) where T : HashAlgorithm
        {
            try
            {
                using(var file = File.OpenRead(filePath)) return file.GetHash<T>();
            }
            catch(Exception)
            {
                // Any failure to open or hash the file yields null instead of an exception.
                return null;
            }
        }

        public static String[] Files(this String directory)
        {
            return Directory.GetFiles(directory, "*.*", SearchOption.AllDirectories);
        }
    }
}
