/*
 * Packs bytes as gzip and then Base64 text, and unpacks by the reverse, so UnpackData(PackData(x))
 * returns x. Text that is not valid Base64 makes FromBase64String throw.
 */
using System;
using System.IO;
using Ionic.Zlib;

public static class BSUtil
{
    public static string PackData(byte[] data)
    {
        byte[] compressedData = CompressData(data);
        string dataString = Convert.ToBase64String(compressedData);
        return dataString;
    }

    public static byte[] UnpackData(string dataString)
    {
        byte[] compressedData = Convert.FromBase64String(dataString);
        byte[] data = DecompressData(compressedData);
        return data;
    }

    private static byte[] CompressData(byte[] input)
    {
        using (MemoryStream memoryStream = new MemoryStream())
        {
            // The gzip stream leaves the memory stream open and must be disposed before reading,
            // since disposing writes out the remaining compressed data and trailer.
            using (GZipStream zlibStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                zlibStream.Write(input, 0, input.Length);
            }

            // Rewinds so the whole stream is copied out from its first byte.
            memoryStream.Seek(0, SeekOrigin.Begin);

            byte[] output = new byte[memoryStream.Length];
            memoryStream.Read(output, 0, (int)memoryStream.Length);

            return output;
        }
    }

    private static byte[] DecompressData(byte[] input)
    {
        using (MemoryStream inputStream = new MemoryStream(input))
        {
            using (MemoryStream outputStream = new MemoryStream())
            {
                using (GZipStream zlibStream = new GZipStream(inputStream, CompressionMode.Decompress, true))
                {
                    byte[] buffer = new byte[4096];
                    int numberRead = 0;

                    // Reads in 4096-byte chunks until a read returns 0, which marks the end of the
                    // decompressed data.
                    do
                    {
                        numberRead = zlibStream.Read(buffer, 0, 4096);

                        if (numberRead > 0)
                        {
                            outputStream.Write(buffer, 0, numberRead);
                        }
                    }
                    while (numberRead > 0);
                }

                outputStream.Seek(0, SeekOrigin.Begin);

                byte[] output = new byte[outputStream.Length];
                outputStream.Read(output, 0, (int)outputStream.Length);

                return output;
            }
        }
    }
}
