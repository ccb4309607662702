/*
 * Provides Android file helpers and registers them through the assembly-level Xamarin.Forms
 * Dependency attribute, so shared code asking DependencyService for IFileIO gets this class. No
 * call lets an exception escape. Failures instead come back as false, null or empty results, or an
 * error message in an out parameter. WriteString, WriteData and DeleteFile also log through
 * DALLocal.Log. Paths are built from the Personal special folder, and the class holds no state
 * between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
[assembly: Xamarin.Forms.Dependency(typeof(Receiving.Droid.FileIo))]

namespace Receiving.Droid
{
    public class FileIo : IFileIO
    {
        public string GetTempPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        public bool WriteString(string fileName, string buffer)
        {
            try
            {
                // Passing false means any existing file is overwritten rather than appended to; a
                // missing file is created.
                using (var output = new StreamWriter(fileName, false))
                {
                    output.Write(buffer);
                }
                return true;
            }
            catch (Exception e)
            {
                DALLocal.Log("Error WriteString failed " + e.Message, e.StackTrace);
                return false;
            }
        }

        public bool WriteData(string fileName, byte[] buffer)
        {
            try
            {
                // Append creates a missing file and adds to the end of an existing one, so
                // repeated calls build up one file; a null buffer still opens or creates it and
                // returns true.
                using (var output = new FileStream(fileName, FileMode.Append))
                {
                    if (buffer != null)
                        output.Write(buffer, 0, buffer.Length);
                }
                return true;
            }
            catch (Exception e)
            {
                DALLocal.Log("Error WriteDataFailed " + e.Message, e.StackTrace);
                return false;
            }
        }

        public bool DeleteFile(string fileName)
        {
            try
            {
                // File.Delete does not throw for an absent file, so that case also returns true;
                // unlike FileDelete, errors here are logged.
                File.Delete(fileName);
                return true;
            }
            catch (Exception e)
            {
                DALLocal.Log("Error DeleteFile " + e.Message, e.StackTrace);
                return false;
            }
        }

        public string GetDatabasePath(string fileName)
        {
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // GetDirectoryName yields the parent of the Personal folder, so the database path sits
            // one level above where GetPath puts files; a null parent gives an empty string.
            var dbPath = Path.GetDirectoryName(path);
            if (dbPath != null) return Path.Combine(dbPath, fileName);
            return "";
        }

        public string GetPath(string fileName)
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), fileName);
        }

        public byte[] ReadFile(string fileName, out string ErrorMessage, out bool result)
        {
            try
            {
                Byte[] b;

                using (var sr = File.OpenRead(fileName))
                {
                    // The whole file goes into one buffer sized from the stream length; on any
                    // exception the method returns null with result false.
                    b = new Byte[(int)sr.Length];
                    using (var memstr = new MemoryStream())
                    {
                        sr.Read(b, 0, b.Length);
                        ErrorMessage = "";
                        result = true;
                    }
                }
                return b;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                result = false;
            }
            return null;
        }

        public String ReadString(string fileName, out string ErrorMessage, out Boolean result)
        {
            String returnValue;
            try
            {
                // Both out values get defaults first, and result becomes true only after
                // ReadAllText returns.
                ErrorMessage = "";
                result = false;
                returnValue = File.ReadAllText(fileName);
                result = true;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                result = false;
                returnValue = "";
            }
            return returnValue;
        }

        public bool FileExists(string fileName)
        {
            return (File.Exists(fileName));
        }

        public bool FileDelete(string fileName)
        {
            try
            {
                File.Delete(fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool FileCopy(string fromFileName, string toFileName)
        {
            try
            {
                // Without an overwrite flag, File.Copy throws when the target exists, so that case
                // returns false.
                File.Copy(fromFileName, toFileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
