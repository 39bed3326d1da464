/*
 * Computes a file's MD5 digest as lowercase hex with no separators, so the 16-byte hash always
 * yields 32 characters.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace LocalBackend;

public class Helper
{

    public string checkMD5(string filename)
    {
        using (var md5 = MD5.Create())
        {
            using (var stream = File.OpenRead(filename))
            {
                var hash = md5.ComputeHash(stream);
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
            }
        }
    }
}
