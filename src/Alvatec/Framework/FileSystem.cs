/*
 * A static wrapper over System.IO that points both ContentRoot and AppDataRoot at the local
 * application data folder when the type is first used. Every path goes through FixPathForPlatform,
 * so relative paths written with backslashes also work where the separator is '/'. Most methods
 * only normalize the path and then pass it to File or Directory. They never prepend a root, so
 * callers must build full paths from ContentRoot or AppDataRoot themselves.
 * TransferFileFromStorage moves a file out of isolated storage into AppDataRoot through
 * CreateFile.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Alvatec.Framework
{

    /// <summary>
    /// La racine du système de fichier en fonction de la plateforme.
    /// Fixe la racine de tous les chemins.
    /// </summary>
    public static class FileSystem
    {

        /// <summary>
        /// Chemin du "disque" de l'application.
        /// Pour les ressources en non-modifiables telles que les meshs, les shaders, etc.
        /// </summary>
        public static string ContentRoot;

        /// <summary>
        /// Chemin du disque de l'application où l'on peut stocker les préférences, des fichiers temporaires, etc.
        /// </summary>
        public static string AppDataRoot;

        static FileSystem()
        {
            // SpecialFolderOption.Create makes the folder if it does not exist yet, so later file
            // calls under the root have a parent directory.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            // The trailing separator lets callers concatenate a relative name directly. For
            // example, "/home/u/.local/share" becomes "/home/u/.local/share/", and adding
            // "save.dat" gives a valid file path.
            ContentRoot = folder + Path.DirectorySeparatorChar;
            // Both roots start as the same folder. They are public fields, so other code may
            // reassign either one.
            AppDataRoot = ContentRoot;            
        }

        public static void TransferFileFromStorage(string filename)
        {
            try
            {
                // The same relative filename is the key in isolated storage and the relative path
                // under AppDataRoot.
                IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();

                if (isolatedStorage.FileExists(filename))
                {

                    using (IsolatedStorageFileStream isoFileStream = isolatedStorage.OpenFile(filename, FileMode.Open))
                    {
                        // FileMode.Create replaces any existing file of that name. If a subfolder
                        // in the name is missing under AppDataRoot, this throws and the exception
                        // is swallowed below.
                        using (Stream input = CreateFile(AppDataRoot + filename))
                        {
                            isoFileStream.CopyTo(input);
                        }
                    }
                    // The delete runs only after both using blocks have closed the streams. If
                    // opening or copying throws, this line is skipped and the source file stays in
                    // isolated storage.
                    isolatedStorage.DeleteFile(filename);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Adapte les chemin à la plateforme
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string FixPathForPlatform(string path)
        {
            // Only backslashes are converted. On a '/' platform, "titi\tata" becomes "titi/tata",
            // while forward slashes are left as they are everywhere.
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Crée un répertoire à partir d'un chemin relatif comme "titi\tata".
        /// </summary>
        /// <param name="directory"></param>
        public static string CreateDirectory(string directory)
        {
            directory = FixPathForPlatform(directory);
            // Trims separators of either style from the end. For example, "titi\tata\" becomes
            // "titi/tata" on a '/' platform.
            directory = directory.TrimEnd('\\').TrimEnd('/');

            //Pour faire fonctionner le createdirectory on supprime le dernier '/' comme sous droidX
            directory = directory.TrimEnd(Path.DirectorySeparatorChar);

            // Creates any missing parent directories and does nothing if the directory already
            // exists. The trimmed path is returned so callers can reuse the normalized form.
            Directory.CreateDirectory(directory);
            return directory;
        }

        public static FileStream OpenFile(string filename)
        {
            FileStream fileStream = null;
            filename = FixPathForPlatform(filename);

            // Throws if the file is missing. The caller owns the returned stream and must dispose
            // it.
            fileStream = File.OpenRead(filename);
            return fileStream;
        }

        public static void ShowDirectoryStructure(string directory, int level)
        {
            string tabs = string.Empty;

            for (int i = 0; i < level; i++)
            {
                tabs += "\t";
            }

            string[] directories = Directory.GetDirectories(directory);

            foreach (string dir in directories)
            {
                // Recursion goes one level deeper for each subdirectory before the files of the
                // current directory are listed.
                ShowDirectoryStructure(dir, level + 1);
            }

            string[] files = GetFiles(directory, "*");

            foreach (string file in files)
            {

            }
        }

        public static FileStream OpenWrite(string filename)
        {
            filename = FixPathForPlatform(filename);
            // File.OpenWrite does not truncate, so writing fewer bytes than the file already holds
            // leaves the old tail in place.
            return File.OpenWrite(filename);
        }

        public static bool DirectoryExists(string directory)
        {
            directory = FixPathForPlatform(directory);
            return Directory.Exists(directory);
        }

        public static Stream CreateFile(string filename)
        {
            filename = FixPathForPlatform(filename);
            // Creates the file, or truncates it to zero length if it already exists.
            return File.Open(filename, FileMode.Create);
        }

        public static void DeleteFile(string filename)
        {
            try
            {
                filename = FixPathForPlatform(filename);
                // File.Delete does nothing for a missing file. Other failures are swallowed by the
                // catch.
                File.Delete(filename);
            }
            catch (Exception)
            {
            }
        }

        public static bool FileExists(string filename)
        {
            filename = FixPathForPlatform(filename);
            return File.Exists(filename);
        }

        public static void DeleteDirectory(string target_dir)
        {
            target_dir = FixPathForPlatform(target_dir);

            // Directory.GetFiles returns full paths, so the entries are deleted without further
            // normalization.
            string[] files = Directory.GetFiles(target_dir);
            string[] dirs = Directory.GetDirectories(target_dir);

            foreach (string file in files)
            {
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            // With recursive set to false, the directory must already be empty. This is why files
            // are deleted and subdirectories recursed into first.
            Directory.Delete(target_dir, false);
        }

        public static string[] GetFiles(string path, string filter)
        {
            path = FixPathForPlatform(path);
            string[] files = Directory.GetFiles(path, filter);

            return files;
        }

        public static void MoveFile(string filename, string newFilename)
        {
            filename = FixPathForPlatform(filename);
            newFilename = FixPathForPlatform(newFilename);

            File.Move(filename, newFilename);
        }

        public static string GetTempFolder()
        {
            string tempFolder = string.Empty;
            // The returned path ends with a directory separator.
            tempFolder = Path.GetTempPath();

            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }

            return tempFolder;
        }

        public static DateTime GetCreationTime(string filename)
        {
            filename = FixPathForPlatform(filename);
            // Returns local time, whereas the modification-time methods below work in UTC.
            return File.GetCreationTime(filename);
        }

        public static DateTime GetModificationTime(string filename)
        {
            try
            {
                filename = FixPathForPlatform(filename);
                return File.GetLastWriteTimeUtc(filename);
            }
            catch
            {
                // Any failure yields DateTime.MinValue, which callers can compare against.
                return DateTime.MinValue;
            }
        }

        public static void SetLastModificationTime(string filename, DateTime date)
        {
            filename = FixPathForPlatform(filename);
            // The date is treated as UTC, matching GetModificationTime, so values read by one
            // method can be written back by the other unchanged.
            File.SetLastWriteTimeUtc(filename, date);
        }
    }
}
