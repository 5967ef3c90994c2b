/*
 * Resolves two roots lazily and caches each in a static field: the per-user working folder under
 * LocalApplicationData and the application's base directory. Every other folder property is built
 * from one of these roots. The getters for custom templates, logs, attachments and persistence
 * create their directory on each access. DatabaseFile, DatabaseFolder and TemplatesFolder only
 * combine paths. A private migration routine copies the Documents\Velrevio tree into a target
 * folder. It replaces the database file from the roaming ApplicationData folder when
 * UserSettings.IsAlternativeDB is set, and then appends a note to a README in the old folder.
 * Recursive copy helpers support both the migration and the public Copy method.
 */
using System;
using System.IO;
using Velrevio.Common.Utils;

namespace Velrevio.Common.FileSystem
{
    /// <summary>
    /// This class is responsible for managing folders used by Velrevio. It also holds the migration of files
    /// from Documents/Velrevio/* to the application data folder.
    /// </summary>
    public static class VelrevioFileSystem
    {
        /// <summary>
        /// Stays null until WorkingFolder is first read.
        /// </summary>
        private static string _WorkingFolder;
        private static string _InstallFolder;

        /// <summary>
        /// Root for all per-user data: LocalApplicationData plus "Velrevio". It is resolved once
        /// per process.
        /// </summary>
        public static string WorkingFolder
        {
            get
            {
                if (string.IsNullOrEmpty(_WorkingFolder))
                {
                    _WorkingFolder = GetWorkingDataFolder();
                }
                return _WorkingFolder;
            }
        }

        public static string InstallFolder
        {
            get
            {
                // AppDomain BaseDirectory is never empty for a running process, so in practice
                // this resolves only on the first read.
                if (string.IsNullOrEmpty(_InstallFolder))
                {
                    _InstallFolder = GetInstallFolder();
                }
                return _InstallFolder;
            }
        }

        /// <summary>
        /// Only combines paths and does not create the Database folder. The backslash in the
        /// literal makes this a Windows-style relative path.
        /// </summary>
        public static string DatabaseFile => Path.Combine(WorkingFolder, @"Database\Velrevio.sdf");

        public static string DatabaseFolder => Path.Combine(WorkingFolder, @"Database");

        public static string TemplatesFolder
        {
            // Built under the install folder rather than the per-user folder, and it is not
            // created on access.
            get { return Path.Combine(InstallFolder, "Templates"); }
        }

        public static string CustomTemplatesFolder
        {
            get
            {
                string result = Path.Combine(WorkingFolder, @"Templates\Custom");
                // Runs on every read, so each access checks the disk. Directory.CreateDirectory
                // also creates the intermediate Templates level when it is missing.
                EnsureExists(result);
                return result;
            }
        }

        public static string LogsFolder
        {
            get
            {
                string result = Path.Combine(WorkingFolder, @"Logs");
                EnsureExists(result);
                return result;
            }
        }

        public static string AttachmentsFolder
        {
            get
            {
                string attachmentDir = Path.Combine(WorkingFolder, @"Attachments");
                EnsureExists(attachmentDir);
                return attachmentDir;
            }
        }

        public static string PersistenceFolder
        {
            get
            {
                var subFolder = Path.Combine(WorkingFolder, @"Persistence");
                EnsureExists(subFolder);
                return subFolder;

            }
        }


        /// <summary>
        /// Creates the directory only when it is absent. A creation failure, such as missing access
        /// rights, propagates to the property getter that called it.
        /// </summary>
        private static void EnsureExists(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// Returns LocalApplicationData\Velrevio. No folder is created on disk here.
        /// </summary>
        private static string GetWorkingDataFolder()
        {
            string workingFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Velrevio");

            return workingFolder;
        }

        private static string GetInstallFolder()
        {
            // The application's base directory, which is where the Templates subfolder is
            // expected.
            string result = AppDomain.CurrentDomain.BaseDirectory;
            return result;
        }

        private static void MigrateFromDocumentsToAppData(string targetFolder)
        {
            // SpecialFolder.Personal is the user's Documents folder, which is the source of the
            // migration.
            DirectoryInfo documentsFolder = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Velrevio"));
            DirectoryInfo appDataFolder = new DirectoryInfo(targetFolder);

            try
            {
                // A missing Documents folder skips only this copy. The database step and the
                // README step still run.
                if (documentsFolder.Exists)
                {
                    Copy(documentsFolder.FullName, targetFolder);
                }

                // Migrate Database file
                DirectoryInfo sourceFolder = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Velrevio"));
                // The database is taken from the roaming ApplicationData\Velrevio folder, not from
                // the Documents tree.
                FileInfo databaseFile = new FileInfo(Path.Combine(sourceFolder.FullName, "Velrevio.sdf"));
                DirectoryInfo targetDatabaseDir = new DirectoryInfo(Path.Combine(appDataFolder.FullName, "Database"));
                string targetDatabasePath = Path.Combine(targetFolder, @"Database\Velrevio.sdf");

                // Without this setting, the database in the target folder is left untouched.
                if (UserSettings.IsAlternativeDB)
                {
                    if (File.Exists(targetDatabasePath))
                    {
                        // Deletes the existing target file first, and CopyFile then copies with
                        // overwrite enabled. File.Copy needs targetDatabaseDir and the source file
                        // to exist, or it throws.
                        File.Delete(targetDatabasePath);
                    }
                    CopyFile(databaseFile, targetDatabaseDir);
                }
            }
            catch (Exception ex)
            {
                ClientExceptionLogger.LogError(ex);
                // Any copy or database failure is logged and rethrown, so the README step is never
                // reached in that case.
                throw ex;
            }

            try
            {
                // Writes the README into the old Documents folder. If that folder does not exist,
                // AppendText throws, and the failure is only logged.
                CreateReadMe(documentsFolder, targetFolder);
            }
            catch (Exception ex)
            {
                ClientExceptionLogger.LogError(ex);
            }
        }

        private static void CopyDirectories(DirectoryInfo[] directories, DirectoryInfo targetDir)
        {
            for (int i = 0; i < directories.Length; i++)
            {
                // Each source subdirectory maps to a subdirectory of the same name under the
                // target.
                DirectoryInfo subdir = new DirectoryInfo(Path.Combine(targetDir.FullName, directories[i].Name));
                CopyDirectory(directories[i], subdir);
            }
        }

        private static void CopyDirectory(DirectoryInfo sourceDir, DirectoryInfo targetDir)
        {
            // Copy each file into the new directory.
            if (!targetDir.Exists)
            {
                // The target is created first. A missing source then throws
                // InvalidOperationException.
                targetDir.Create();
            }

            if (!sourceDir.Exists)
            {
                throw new InvalidOperationException("Directory does not exist: " + sourceDir.FullName);
            }

            // Copies files before subdirectories. CopyDirectories calls back into CopyDirectory,
            // which makes the copy recursive over the whole tree.
            CopyFiles(sourceDir.GetFiles(), targetDir);
            CopyDirectories(sourceDir.GetDirectories(), targetDir);
        }

        private static void CopyFiles(FileInfo[] files, DirectoryInfo targetDir)
        {
            // Copy each file into the new directory.
            for (int i = 0; i < files.Length; i++)
            {
                CopyFile(files[i], targetDir);
            }
        }

        private static void CopyFile(FileInfo sourceFile, DirectoryInfo targetDir)
        {
            string filename = sourceFile.Name;
            string targetFilename = Path.Combine(targetDir.FullName, filename);
            // Keeps the source file name and overwrites any file of that name already in the
            // target.
            File.Copy(sourceFile.FullName, targetFilename, true);
        }

        /// <summary>
        /// Public entry point that copies a whole tree. Existing target files are overwritten, and
        /// extra target files are left in place.
        /// </summary>
        public static void Copy(string sourceDirectory, string targetDirectory)
        {
            DirectoryInfo diSource = new DirectoryInfo(sourceDirectory);
            DirectoryInfo diTarget = new DirectoryInfo(targetDirectory);

            CopyAll(diSource, diTarget);
        }

        private static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }
            foreach (FileInfo fi in source.GetFiles())
            {
                // Overwrite is true, so re-running the copy replaces earlier copies rather than
                // failing.
                fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
            }

            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory returns the subdirectory whether it already existed or was
                // just created, so the recursion works over a partly copied target.
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        private static void CreateReadMe(DirectoryInfo targetDir, string migrationTargetDirectory)
        {
            string filename = "README.txt";
            string txtPath = Path.Combine(targetDir.FullName, filename);


            // AppendText creates the file if it is missing and otherwise appends, so each run adds
            // another line.
            using (TextWriter writer = File.AppendText(txtPath))
                writer.WriteLine("Velrevio documents were moved to: " + migrationTargetDirectory);

        }



    }


}
