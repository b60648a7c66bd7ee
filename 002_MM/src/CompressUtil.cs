/*
 * Decodes a Base64 string, gunzips the bytes and returns them as text read by a default
 * StreamReader.
 */
using UnityEngine;
using System.IO.Compression;
using System;
using System.IO;
 
public class CompressUtil : MonoBehaviour {
	public static string UnZip(string compressed)
    {
        byte[] deflated = Convert.FromBase64String(compressed);
        using (var stream = new GZipStream(new MemoryStream(deflated),CompressionMode.Decompress))
        using (var reader = new StreamReader(stream))
            return reader.ReadToEnd();
    }
}
