// Stand-in for the CLZF2 LZF compressor: compresses with System.IO.Compression's Deflate instead.
using System.IO;
using System.IO.Compression;

public static class CLZF2 {
    public static byte[] Compress(byte[] inputBytes) {
        using (var output = new MemoryStream()) {
            using (var deflate = new DeflateStream(output, CompressionLevel.Optimal)) {
                deflate.Write(inputBytes, 0, inputBytes.Length);
            }
            return output.ToArray();
        }
    }

    /// <summary>
    /// Real CLZF2 output is LZF, not Deflate, so this cannot read it.
    /// </summary>
    public static byte[] Decompress(byte[] inputBytes) {
        using (var deflate = new DeflateStream(new MemoryStream(inputBytes), CompressionMode.Decompress))
        using (var output = new MemoryStream()) {
            deflate.CopyTo(output);
            return output.ToArray();
        }
    }
}
