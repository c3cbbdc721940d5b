/*
 * Packs the saved settings for PlayerPrefs: Compress gzips a string's UTF-8 bytes and gives them as
 * base64 text, Decompress turns such text back into the string.
 */
using System;
using System.IO;
using System.Text;
using Ionic.Zlib;

public static class GZipHelper
{
    public static string Compress(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        using (MemoryStream output = new MemoryStream())
        {
            using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
            {
                gzip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }
    }

    /// <summary>
    /// Throws on text that is not base64 of gzip data (the callers catch it).
    /// </summary>
    public static string Decompress(string compressedText)
    {
        byte[] bytes = Convert.FromBase64String(compressedText);
        using (MemoryStream input = new MemoryStream(bytes))
        using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
        using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
        {
            return reader.ReadToEnd();
        }
    }
}
