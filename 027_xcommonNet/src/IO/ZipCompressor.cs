/*
 * Converts text to and from GZip-compressed bytes in memory, with one shared UTF-8 encoder for
 * both directions so that text zipped here comes back unchanged from Unzip. Zip encodes the text,
 * compresses it and copies the stream into an array. Unzip decompresses in 4096-byte reads and
 * decodes once at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace x.common.Net.IO
{
    public class ZipCompressor
    {
        static UTF8Encoding encoder = new UTF8Encoding();

        public static byte[] Zip(string uncompressedString)
        {
            MemoryStream ms = new MemoryStream();
            // The true leaveOpen flag keeps ms usable after the GZip stream is closed below.
            GZipStream gzipMs = new GZipStream(ms, CompressionMode.Compress, true);
            byte[] byteArray = ZipCompressor.encoder.GetBytes(uncompressedString);
            gzipMs.Write(byteArray, 0, byteArray.Length);

            // Closing writes the final compressed block and the GZip footer into ms, so reading ms
            // before this would give incomplete data.
            gzipMs.Close();
            gzipMs.Dispose();

            byte[] buffer = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(buffer, 0, buffer.Length);

            ms.Close();
            ms.Dispose();

            return buffer;
        }

        public static string Unzip(byte[] compressedBuffer)
        {
            using (MemoryStream ms = new MemoryStream(compressedBuffer, false))
            {
                GZipStream gzipMs = new GZipStream(ms, CompressionMode.Decompress);

                //use buffering
                byte[] tempBuffer = new byte[4096];
                // Each entry pairs a chunk array with the number of bytes actually read into it,
                // because a read may fill only part of the 4096 bytes.
                List<Tuple<byte[], int>> bufferInfo = new List<Tuple<byte[], int>>();
                int numRead = 0;
                string decompressedString = "";
                while (true)
                {
                    numRead = gzipMs.Read(tempBuffer, 0, tempBuffer.Length);
                    if (numRead != 0)
                    {
                        bufferInfo.Add(new Tuple<byte[], int>(tempBuffer, numRead));
                        tempBuffer = new byte[4096]; //reinit tempBuffer for next use to avoid data conflict
                    }
                    if (numRead == 0)
                    {
                        break;
                    }
                }
                if (bufferInfo.Count == 1)
                {
                    decompressedString = ZipCompressor.encoder.GetString(bufferInfo[0].Item1, 0, bufferInfo[0].Item2);
                }
                else
                {
                    // The bytes are joined before decoding so that a UTF-8 character split across
                    // two reads still decodes correctly. For example, reads of 4096 and 904 bytes
                    // give a StringSize of 5000. When nothing is read, StringSize is 0 and the
                    // result is an empty string.
                    int StringSize = bufferInfo.Sum(p => p.Item2);
                    //combine the tempBuffer to buffer
                    byte[] buffer = new byte[StringSize];
                    int runningLength = 0;
                    foreach (var info in bufferInfo)
                    {
                        Array.Copy(info.Item1, 0, buffer, runningLength, info.Item2);
                        runningLength += info.Item2;
                    }

                    decompressedString = ZipCompressor.encoder.GetString(buffer);
                }
                gzipMs.Close();
                gzipMs.Dispose();
                return decompressedString;
            }
        }
    }
}
