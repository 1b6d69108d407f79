/*
 * Static FileInfo helpers: one reports whether a file exists, the other deletes it only if
 * present, so a missing file is ignored.
 */
using System.IO;

namespace JALRERA.Scripts.Network.IO
{
    public static class IoUtility
    {
        public static bool IsExist(string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            return fileInfo.Exists;
        }

        public static void Delete(string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            
            if (fileInfo.Exists)
                fileInfo.Delete();
        }
    }
}
