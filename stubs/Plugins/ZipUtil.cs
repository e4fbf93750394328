// Stands in for the ZipUtil native unzip plug-in (global namespace), using System.IO.Compression.
using System.IO;
using System.IO.Compression;

public class ZipUtil
{
    public static void Unzip(string zipFile, string folder)
    {
        Directory.CreateDirectory(folder);
        ZipFile.ExtractToDirectory(zipFile, folder, true);
    }
}
