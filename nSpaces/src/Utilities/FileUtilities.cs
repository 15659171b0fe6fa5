/*
 * Static helpers for the application's files. They build paths for the settings file and the data
 * folder under the roaming application data folder, wrap File and Directory calls, and apply EFS
 * encryption. The path getters read _AppName on every call, so setAppName changes every path built
 * afterwards. create, update and delete turn an IOException into a false result; other exceptions
 * reach the caller.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace nSpaces.Utilities
{
    class FileUtilities
    {
        private static string _AppName = "nspaces_briririx";

        private FileUtilities()
        {
        }             
        
        /// <summary>
        /// This must run before paths are built to affect them; strings already returned keep the
        /// old name.
        /// </summary>
        public static void setAppName(string name)
        {
            _AppName = name;
        }

        public static string getSettingFilePath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + _AppName + "\\setting.xml";
        }

        public static string getLocalDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + _AppName + "\\Data";
        }       

        public static bool create(String text, String filename)
        {
            bool  b = true;
            // File.CreateText creates or truncates the file. Exceptions from opening it are not
            // caught; only an IOException raised while writing gives false.
            using (StreamWriter sw = File.CreateText(filename))
            {
                try
                {
                    sw.Write(text);
                }
                catch (IOException)
                {
                    b = false;
                } 
                return b;
            }
        }

        public static bool update(String text, String filename)
        {
            bool b = true;
            try
            {                
                // Passing false for append replaces any existing content. An IOException from
                // opening or writing gives false.
                using (StreamWriter sw = new StreamWriter(filename, false))
                {
                    sw.Write(text);
                }
            }
            catch (IOException)
            {
                b = false;
            }
            return b;
        }

        public static bool delete(String filename)
        {
            bool b = true;
            try
            {
                // File.Delete does not throw when the file is missing, so that case still returns
                // true.
                File.Delete(filename);
            }
            catch (IOException)
            {
                b = false;
            }
            return b;
        }

        public static StreamReader read(String filename)
        {
            // The caller owns the returned reader and must dispose it.
            return File.OpenText(filename);
        }

        public static String[] getFiles(string folder, string searchPattern)
        {
            return Directory.GetFiles(folder, searchPattern);
        }

        public static void createFolder(string folder)
        {
            // Creating a folder that already exists is not an error, and any missing parent
            // folders are created too.
            Directory.CreateDirectory(folder);           
        }

        public static bool isFolderExist(string folder)
        {
            return Directory.Exists(folder);
        }

        public static bool isFileExist(string path)
        {
            return File.Exists(path);
        }

        public static void addEncryption(string filename)
        {
            // File.Encrypt uses the Windows Encrypting File System, which needs an NTFS volume.
            File.Encrypt(filename);
        }

        public static void removeEncryption(string filename)
        {
            File.Decrypt(filename);        
        }

        public static string getServicePath()
        {
            return Application.StartupPath + "\\BriririxService.exe";
        }

    }
}
