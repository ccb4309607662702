/*
 * File-system contract for the app: temp, general and database paths, and writing, reading,
 * copying, checking and deleting files.
 */
namespace Receiving
{
    public interface IFileIO
    {
        string GetTempPath();
        bool WriteData(string fileName, byte[] buffer);
        bool WriteString(string fileName, string buffer);
        bool DeleteFile(string fileName);
        /// <summary>
        /// The read methods report success and an error message through out parameters, along with
        /// the data they return.
        /// </summary>
        byte[] ReadFile(string fileName, out string ErrorMessage, out bool result);
        string ReadString(string fileName, out string ErrorMessage, out bool result);
        string GetPath(string fileName);
        string GetDatabasePath(string fileName);
        bool FileExists(string filePath);
        bool FileDelete(string filePath);
        bool FileCopy(string fromFilePath, string toFilePath);
    }
}
