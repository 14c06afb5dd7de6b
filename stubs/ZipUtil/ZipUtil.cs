// Stand-in for the ZipUtil plugin over System.IO.Compression.
using System.IO;
using System.IO.Compression;

public static class ZipUtil
{
    public static void Unzip(string zipFilePath, string location)
    {
        Directory.CreateDirectory(location);
        ZipFile.ExtractToDirectory(zipFilePath, location, true);
    }

    public static void Zip(string zipFileName, params string[] files)
    {
        if (File.Exists(zipFileName)) File.Delete(zipFileName);
        using var zip = ZipFile.Open(zipFileName, ZipArchiveMode.Create);
        foreach (var f in files) zip.CreateEntryFromFile(f, Path.GetFileName(f));
    }
}
