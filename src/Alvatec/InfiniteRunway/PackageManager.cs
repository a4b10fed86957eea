/*
 * Loads a gzip-compressed JSON package manifest from the server, links each package to the
 * packages it depends on, works out from disk whether each package is installed and current, and
 * publishes one aircraft model per model package. Downloads go through a queue that a background
 * loop started by the constructor drains one task at a time. For each task it peeks the head as
 * CurrentTask, asks for the file size with a HEAD request, downloads the zip to a temp file, and
 * waits until the completion handler signals. It then extracts the zip into the content folder and
 * writes a per-package JSON file listing the installed files, which later status checks and
 * removal read back. CurrentTask and Tasks are shared by the loop, the WebClient callbacks and
 * callers that queue or clear downloads. The head entry is dequeued only when its download
 * finishes, fails, or is found to be already available.
 */
using System;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using System.Threading;
using System.IO.Compression;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Holds the loaded manifest and the download queue, and runs one download and install at a
    /// time on a background loop.
    /// </summary>
    public class PackageManager
    {        
        /// <summary>
        /// Set by DownloadAirplanesManifest; GetPackage, ProcessPackages and AddTestAirplane all
        /// read it, so the manifest must be loaded before they are used.
        /// </summary>
        public PackageManifestEx PackageManifest { get; set; }
        /// <summary>
        /// The task the loop is working on; null means the loop may take the head of Tasks. The
        /// loop, HandleDownloadFileCompleted and InstallPackage all set it back to null when a task
        /// ends.
        /// </summary>
        public DownloadTask CurrentTask { get; set; }
        /// <summary>
        /// FIFO of pending downloads. The task being worked on stays at the head until it ends, so
        /// DownloadPackage can still find it and return it instead of queuing a copy.
        /// </summary>
        public ConcurrentQueue<DownloadTask> Tasks { get; set; } = new ConcurrentQueue<DownloadTask>();
        public string ServerURL { get; private set; } 

        private Dictionary<string, bool> pendingThumbnailRequests = new Dictionary<string, bool>();
        /// <summary>
        /// Reads the server address once and starts the download loop, which never returns and runs
        /// for the life of the object.
        /// </summary>
        public PackageManager()
        {
            ServerURL = ApplicationSettings.Instance.CloudServer;
            Task.Factory.StartNew(() =>
            {
                DownloadTaskThread();
            });
		}
        /// <summary>
        /// Returns true after the manifest has been parsed, indexed, linked and status-checked, and
        /// AircraftManager has been given the new aircraft list. Any exception on the way, for
        /// instance from decompression or a duplicate ID in AddPackagesToDictionary, is caught and
        /// gives false, and PackageManifest may then hold a partly built manifest.
        /// </summary>
        public async Task<bool> DownloadAirplanesManifest()
        {
            try
            {
                // The response body is gzip-compressed JSON; it is buffered in memory so
                // GZipStream can read it from the start.
                byte[] jsonString = await ApiCall.GetPackageManifest();                
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    memoryStream.Write(jsonString, 0, jsonString.Length);
                    // Write leaves the position at the end, so the stream is rewound before it is
                    // decompressed.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                    {
                        using (MemoryStream outMemory = new MemoryStream())
                        {
                            gZipStream.CopyTo(outMemory);
                            // Rewound again so the deserializer reads the decompressed JSON from
                            // its first byte.
                            outMemory.Seek(0, SeekOrigin.Begin);
                            this.PackageManifest = Serializer.DeserializeJsonFromStreamDataContract<PackageManifestEx>(outMemory);
                            // AllPackages joins the five typed arrays into one list, which the
                            // dependency linking below and ProcessPackages walk over.
                            PackageManifest.AllPackages.AddRange(PackageManifest.ConfigurationPackages);
                            PackageManifest.AllPackages.AddRange(PackageManifest.LiveryPackages);
                            PackageManifest.AllPackages.AddRange(PackageManifest.ModelPackages);
                            PackageManifest.AllPackages.AddRange(PackageManifest.SoundPackages);
                            PackageManifest.AllPackages.AddRange(PackageManifest.SharedPackages);
                            // The ID index is rebuilt for each load. A duplicate ID in any of the
                            // five groups makes AddPackagesToDictionary throw, so the method
                            // returns false.
                            PackageManifest.PackageDictionary = new Dictionary<Guid, Package>();
                            AddPackagesToDictionary(PackageManifest.ConfigurationPackages);
                            AddPackagesToDictionary(PackageManifest.LiveryPackages);
                            AddPackagesToDictionary(PackageManifest.ModelPackages);
                            AddPackagesToDictionary(PackageManifest.SoundPackages);
                            AddPackagesToDictionary(PackageManifest.SharedPackages);

                            // Turns each package's DependencyIDs into objects in its Dependencies
                            // list. For a livery, the model and configuration dependencies are
                            // also stored in Model and ConfigurationPackage so callers can reach
                            // them directly.
                            foreach (Package package in PackageManifest.AllPackages)
                            {
                                if (package.DependencyIDs != null)
                                {
                                    foreach (Guid dependencyID in package.DependencyIDs)
                                    {
                                        // Looks the ID up in AllPackages, so a dependency can be
                                        // of any of the five package types.
                                        Package dependency = PackageManifest.AllPackages.Where(x => x.ID == dependencyID).FirstOrDefault();

                                        if (dependency.Type == PackageType.Model && package.Type == PackageType.Livery)
                                        {
                                            (package as LiveryPackage).Model = dependency as Package;
                                        }
                                        if (dependency.Type == PackageType.Configuration && package.Type == PackageType.Livery)
                                        {
                                            (package as LiveryPackage).ConfigurationPackage = dependency as ConfigurationPackage;
                                        }
                                        package.Dependencies.Add(dependency);
                                    }
                                }
                            }
                            // Get the status of the packages
                            ProcessPackages();

                            // Builds one AircraftDataModel per model package. Its liveries are the
                            // livery packages whose ModelID equals the model's ID, and its
                            // configuration is taken from the first of those liveries.
                            var output = new List<AircraftDataModel>();
                            
                            foreach (Package airplanePackage in PackageManifest.ModelPackages)
                            {
                                var tempLiveryGroups = PackageManifest.LiveryPackages.Where(x => x.ModelID == airplanePackage.ID);

                                var tempConfigPackage = tempLiveryGroups.FirstOrDefault().ConfigurationPackage;
                                var tempModel = new AircraftDataModel(airplanePackage, tempConfigPackage);
                                var tempLiveryModels = new List<LiveryDefinition>();
                                // Numbers liveries in manifest order from 0; for example, three
                                // matching liveries get Index 0, 1 and 2.
                                int tempIndex = 0;
                                foreach (LiveryPackage group in tempLiveryGroups)
                                {
                                    tempLiveryModels.Add(new LiveryDefinition(group) { Index = tempIndex++ });
                                }
                                tempModel.Liveries = tempLiveryModels.ToArray();
                                output.Add(tempModel);
                            }
                            // Replaces the shared aircraft list only on the success path; a failed
                            // load leaves the previous list in place.
                            AircraftManager.AircraftDataModels = output;
                            return true;
                        }
                    }   
                }     
            } 
            catch
            {
                return false;
            }       
        }

        /// <summary>
        /// Builds a local model, configuration and one livery per entry of liveryIDs, then appends
        /// them to the manifest's typed arrays. liveryNames is read at the same indexes, so it must
        /// be at least as long as liveryIDs. A sound package with the name used below must already
        /// be in the manifest. AllPackages and PackageDictionary are not updated here.
        /// </summary>
        private void AddTestAirplane(string airplaneName, string manufacturer,
            Guid modelID, Guid sharedPackageID, Guid[] liveryIDs, string[] liveryNames, Guid configurationID)
        {
            List<LiveryPackage> liveryPackages = new List<LiveryPackage>();
            for (int liveryIndex = 0; liveryIndex < liveryIDs.Length; liveryIndex++)
            {
                Guid tempLiveryID = liveryIDs[liveryIndex];
                string tempLiveryName = liveryNames[liveryIndex];
                LiveryPackage tempLiveryPackage = new LiveryPackage()
                {
                    Name = tempLiveryName,
                    ID = tempLiveryID,
                    Version = 1,
                    Path = string.Format("Content\\Aircraft\\{0}\\Liveries\\{1}", airplaneName, tempLiveryName),
                    Type = PackageType.Livery,
                    Local = true
                };                                
                liveryPackages.Add(tempLiveryPackage);                
            }
            Package modelPackage = new Package()
            {
                Name = "AircraftName-Model",
                ID = modelID,
                Path = "Content\\Aircraft\\" + airplaneName,
                Type = PackageType.Model,
                Version = 1,
                Local = true,
            };
            ConfigurationPackage configurationPackage = new ConfigurationPackage()
            {
                Name = "Configuration",
                ID = configurationID,
                Path = "Content\\Aircraft\\" + airplaneName,
                Type = PackageType.Configuration,
                Manufacturer = manufacturer,
                ReleaseDate = DateTime.Now,
                ShortName = airplaneName,
                Class = AircraftClass.HeavyJet,
                TypeDesignator = "A350",
                Version = 1,
                Local = true,
            };
            Package soundPackage = this.PackageManifest.SoundPackages
                .Where(x => x.Name == "Boeing777Sounds").FirstOrDefault();

            //Wire up the livery dependencies
            foreach (LiveryPackage liveryPackage in liveryPackages)
            {
                liveryPackage.ModelID = modelPackage.ID;
                liveryPackage.VisibleGroups = new string[] { "winglet", "RB211"};
                // Each livery lists its own ID, the model, the configuration and the sound package
                // as dependencies.
                liveryPackage.DependencyIDs = new Guid[] { liveryPackage.ID, modelPackage.ID
                , configurationPackage.ID 
                , soundPackage.ID};
            }
            
            //Add them to the packages available in the manifest
            var tempLiveryList = this.PackageManifest.LiveryPackages.ToList();
            tempLiveryList.AddRange(liveryPackages);
            this.PackageManifest.LiveryPackages = tempLiveryList.ToArray();
            var tempModelList = this.PackageManifest.ModelPackages.ToList();
            tempModelList.Add(modelPackage);
            this.PackageManifest.ModelPackages = tempModelList.ToArray();
            var tempConfigList = this.PackageManifest.ConfigurationPackages.ToList();
            tempConfigList.Add(configurationPackage);
            this.PackageManifest.ConfigurationPackages = tempConfigList.ToArray();            
        }

        /// <summary>
        /// Registers each package under its ID. The first repeated ID, whether within one group or
        /// across groups, throws and aborts the manifest load.
        /// </summary>
        private void AddPackagesToDictionary(Package[] packages)
        {            
            foreach (Package package in packages)
            {
                if (!this.PackageManifest.PackageDictionary.ContainsKey(package.ID))
                {
                    this.PackageManifest.PackageDictionary[package.ID] = package;
                }
                else
                {
                    throw new Exception(string.Format("Duplicated package ID found: {0}", package.ID));
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown ID; it needs PackageDictionary, which is built only by
        /// DownloadAirplanesManifest.
        /// </summary>
        internal Package GetPackage(Guid packageID)
        {
            Package package = null;
            if(this.PackageManifest.PackageDictionary.TryGetValue(packageID, out package))
            {
                return package;
            }
            return null;
        }

        /// <summary>
        /// Refreshes Status for every package. InstallPackage calls this again after each install
        /// so that other packages' statuses reflect the new content.
        /// </summary>
        private void ProcessPackages()
        {
            foreach (Package package in this.PackageManifest.AllPackages)
            {
                CheckPackageStatus(package);
            }
        }

        /// <summary>
        /// Any failure, such as a missing or locked directory, is swallowed, so the caller gets no
        /// signal.
        /// </summary>
        public static void ClearDirectory(string directory)
        {
            try
            {
                FileSystem.DeleteDirectory(directory);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Status is taken from the package's JSON file at ContentRoot/Path/&lt;ID&gt;.json. If the
        /// folder exists but that file does not, the file is first rebuilt for a sound package
        /// whose expected bank files are present. If every file listed in the JSON exists, the
        /// package is Available, or UpdatePending when the manifest's version differs from the
        /// recorded one. A missing file or an unreadable JSON file gives Unavailable. Local
        /// packages end up Available whatever was found.
        /// </summary>
        private static void CheckPackageStatus(Package package)
        {
            // Default to Unavailable
            package.Status = PackageManifestStatus.Unavailable;            
            // The package's folder under the content root; the JSON file named after the package
            // ID sits inside it.
            string contentRoot = Path.Combine(FileSystem.ContentRoot, package.Path);            
            contentRoot = FileSystem.FixPathForPlatform(contentRoot);
            var visualManifestFile = Path.Combine(contentRoot, string.Format("{0}.json", package.ID));
            visualManifestFile = FileSystem.FixPathForPlatform(visualManifestFile);
            
            try
            {
                //Read from manifest if we have the content on disk
                if (FileSystem.DirectoryExists(contentRoot))
                {
                    if (!FileSystem.FileExists(visualManifestFile))
                    {
                        //Ignore shared packages
                        if (package.Type != PackageType.Livery && package.Type != PackageType.Model && package.Type == PackageType.Sound)
                        {
                            // A name not listed below leaves this array empty. The check loop then
                            // runs zero times, isValid stays true, and a JSON file with no files
                            // is written.
                            string[] criticalFiles = new string[0];
                            if(package.Name == "JetEngineSounds")
                            {
                                criticalFiles = new string[] { "737_Exterior.bank", "737_Interior.bank" };
                            }
                            else if(package.Name == "A10Sounds")
                            {
                                criticalFiles = new string[] { "A-10_Exterior.bank", "A-10_Interior.bank" };
                            }
                            else if (package.Name == "FighterJetEngineSounds")
                            {
                                criticalFiles = new string[] { "F16_Interior.bank", "F16_Exterior.bank" };
                            }
                            else if(package.Name == "MilitaryQuadTurboProp")
                            {
                                criticalFiles = new string[] { "C-130_Interior.bank", "C-130_Exterior.bank" };
                            }
                            else if(package.Name == "TBM930Sounds")
                            {
                                criticalFiles = new string[] { "TBM930_Interior.bank", "TBM930_Exterior.bank" };
                            }
                            else if(package.Name == "TwinTurboPropEngineSounds")
                            {
                                criticalFiles = new string[] { "TwinTurboPropEngineSounds_Interior.bank", "TwinTurboPropEngineSounds_Exterior.bank" };
                            }
                            else if(package.Name == "TurboPropEngineSounds")
                            {
                                criticalFiles = new string[] { "Cessna208_Interior.bank", "Cessna208_Exterior.bank" };
                            }
                            else if(package.Name == "WarbirdEngineSounds")
                            {
                                criticalFiles = new string[] { "Spitfire_Interior.bank", "Spitfire_Exterior.bank" };
                            }
                            else if(package.Name == "Cessna172Sounds")
                            {
                                criticalFiles = new string[] { "Cessna172_Interior.bank", "Cessna172_Exterior.bank" };
                            }
                            else if (package.Name == "Boeing777Sounds")
                            {
                                criticalFiles = new string[] { "Boeing_777_Exterior.bank", "Boeing_777_Interior.bank" };
                            }
                            else if (package.Name == "Boeing757Sounds")
                            {
                                criticalFiles = new string[] { "Boeing_757_Exterior.bank", "Boeing_757_Interior.bank" };
                            }

                            // Stops at the first missing bank file. No JSON file is written in
                            // that case, so the status stays Unavailable.
                            bool isValid = true;
                            var indexedFiles = new List<string>();
                            foreach (string criticalFile in criticalFiles)
                            {
                                string testFile = Path.Combine(contentRoot, criticalFile);
                                testFile = FileSystem.FixPathForPlatform(testFile);
                                if (!FileSystem.FileExists(testFile))
                                {
                                    isValid = false;
                                    break;
                                }
                                else
                                {
                                    indexedFiles.Add(testFile);
                                }
                            }

                            if (isValid)
                            {                                
                                // Stores paths relative to the content root, matching how
                                // InstallPackage records files and how the check below rebuilds
                                // full paths.
                                for (int i = 0; i < indexedFiles.Count; i++)
                                {
                                    indexedFiles[i] = indexedFiles[i].Replace(FileSystem.ContentRoot, string.Empty);                                    
                                }
                                ////Create a package definition file for this package                                
                                var tempManifest = new Package()
                                {
                                    Files = indexedFiles.ToArray(),
                                    ID = package.ID,
                                    Path = package.Path,
                                    Name = package.Name,
                                    Type = package.Type,
                                    Version = package.Version
                                };
                                // With the file written, this call and later checks follow the
                                // normal path below.
                                Serializer.SerializeJsonToFile(visualManifestFile, tempManifest);
                            }
                        }
                    }
                }
            } 
            catch(Exception) { }

            // Runs whether the JSON file was just generated or was already there.
            if (FileSystem.FileExists(visualManifestFile))
            {
                try
                {
                    var data = Serializer.DeserializeJsonFromFile<Package>(visualManifestFile);
                    bool dataIsValid = true;
                    // A single missing listed file makes the package Unavailable.
                    foreach (string check in data.Files)
                    {
                        var fullPath = Path.Combine(FileSystem.ContentRoot, check);
                        fullPath = FileSystem.FixPathForPlatform(fullPath);
                        if (!File.Exists(fullPath))
                        {
                            dataIsValid = false;
                            break;
                        }
                    }
                    if(dataIsValid)
                    {                     
                        // Compares the manifest version with the recorded one; for example,
                        // manifest 3 and file 2 give UpdatePending, and DownloadPackage then
                        // removes the old files before queuing the new version.
                        if (package.Version != data.Version)
                        {                        
                            package.Status = PackageManifestStatus.UpdatePending;
                        }
                        else
                        {
                            package.Status = PackageManifestStatus.Available;
                        }
                    }                   
                    else
                    {
                        package.Status = PackageManifestStatus.Unavailable;
                    }

                    // Checks dependencies recursively, but only when this package's JSON file
                    // exists. Local dependencies are marked Available without looking at disk.
                    foreach (Package subPackage in package.Dependencies)
                    {
                        if (subPackage.Local)
                        {
                            subPackage.Status = PackageManifestStatus.Available;
                        }
                        else
                        {
                            CheckPackageStatus(subPackage);
                        }
                    }
                }
                catch (Exception) 
                {
                    // A JSON file that cannot be read or parsed is deleted, so later checks treat
                    // the content as missing.
                    try
                    {
                        FileSystem.DeleteFile(visualManifestFile);
                    }
                    catch { }
                    package.Status = PackageManifestStatus.Unavailable; 
                }
            }
            // Local overrides every result above.
            if(package.Local)
            {
                package.Status = PackageManifestStatus.Available;
            }            
        }

        /// <summary>
        /// Only stored here; nothing in this class computes it.
        /// </summary>
        public int TotalPackageSizeToDownload { get; internal set; }
        /// <summary>
        /// Set by SetError from the download loop and handlers; nothing in this class clears Error.
        /// </summary>
        public bool Error { get; set; } = false;
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Empties the whole queue, including the head entry for the task in progress, since that
        /// entry is only peeked until the task ends.
        /// </summary>
        public void ClearDownloadQueue()
        {
			try
			{
                while (this.Tasks.Count > 0)
                {
                    DownloadTask dummyTask;
                    this.Tasks.TryDequeue(out dummyTask);
                }
            }
			catch (Exception) { }
        }

        /// <summary>
        /// First queues every dependency that is not Available, recursively. Dependencies therefore
        /// sit ahead of the package in the FIFO and are installed earlier. If a queued task already
        /// has this package (compared with ==), that task is returned and nothing new is queued.
        /// </summary>
        public DownloadTask DownloadPackage(Package package)
        {
            foreach (Package dependency in package.Dependencies)
            {
                if (dependency.Status != PackageManifestStatus.Available)
                {
                    this.DownloadPackage(dependency);
                }
            }

            var resultTask = Tasks.Where(x => x.Package == package);
            if (resultTask.Any())
            {
                //This task is already queued. Continue.
                return resultTask.FirstOrDefault(); 
            }
            else
            {                
                // Removes the old files and JSON file before the new version is downloaded.
                if (package.Status == PackageManifestStatus.UpdatePending)
                {
                    //Delete it, we're re-downloading it
                    RemovePackage(package);
                }

                //Task Setup
                string packageName = package.ID.ToString() + "_v" + package.Version.ToString() + ".zip";                
                // For example, version 3 of a package gives "Packages/<id>_v3.zip".
                string url = string.Format("Packages/{0}", packageName);
                // Every task uses the same temp file; this works because the loop runs only one
                // download at a time, and InstallPackage deletes the file after extraction.
                string tempFilename = FileSystem.GetTempFolder() + "/download.zip";
                string fullUrl = string.Format("{0}{1}", ServerURL, url);

                DownloadTask task = new DownloadTask()
                {
                    Url = fullUrl,
                    TempFilename = tempFilename,
                    Package = package,
                    Status = PackageStatus.DownloadPending
                };                

                //Queue It
                Tasks.Enqueue(task);
                return task;
            }
        }

        /// <summary>
        /// Marks the package Unavailable, then deletes each file listed in its JSON file and the
        /// JSON file itself. Files not in the list stay. A failure on one listed file is skipped;
        /// any other failure ends the method silently.
        /// </summary>
        public void RemovePackage(Package package)
        {
            try
            {
                var visualManifestFile = Path.Combine(FileSystem.ContentRoot, package.Path, string.Format("{0}.json", package.ID));
                package.Status = PackageManifestStatus.Unavailable;
                visualManifestFile = FileSystem.FixPathForPlatform(visualManifestFile);
                if (FileSystem.FileExists(visualManifestFile))
                {
                    var packageDefinition = Serializer.DeserializeJsonFromFile<Package>(visualManifestFile);
                    //Delete Files
                    foreach (string file in packageDefinition.Files)
                    {
                        string filePath = Path.Combine(FileSystem.ContentRoot, file);
                        filePath = FileSystem.FixPathForPlatform(filePath);
                        if (File.Exists(filePath))
                        {
                            try
                            {
                                FileSystem.DeleteFile(filePath);
                            }
                            catch { }
                        }
                    }
                    //Delete the package manifest
                    FileSystem.DeleteFile(visualManifestFile);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Polls every 500 ms and starts work only when no task is current. The await covers the
        /// continuation, which blocks until the download completes and the install runs, so one
        /// pass handles one whole task. An exception caught here clears CurrentTask without
        /// dequeuing, so the same head task is tried again on a later pass.
        /// </summary>
        private async void DownloadTaskThread()
        {
			while (true)
			{
                try
                {
                    if ((CurrentTask == null) && (Tasks.Count > 0))
                    {
                        DownloadTask task;
                        // Peeks rather than dequeues; the entry leaves the queue only when the
                        // task ends.
                        Tasks.TryPeek(out task);

                        CurrentTask = task;
                        // A package made Available meanwhile, for example installed as another
                        // task's dependency, is dropped from the queue without downloading.
                        if (CurrentTask.Package.Status == PackageManifestStatus.Available)
                        {
                            //Dequeue because its complete already
                            DownloadTask dummyTask;
                            Tasks.TryDequeue(out dummyTask);
                            CurrentTask.Status = PackageStatus.Downloaded;
                            CurrentTask = null;

                            // Is there loading? Kill those tasks
                            if (InfiniteRunwayCore.Instance.GameState == GameState.Loading)
                            {
                                ClearDownloadQueue();
                            }
                        }
                        else
                        {
                            // The HEAD request runs on a pool thread; the continuation gets its
                            // result and does the download.
                            await Task.Run(() => RetrieveFileLength()).ContinueWith((result) =>
                            {
                                // RetrieveFileLength returns -1 when the HEAD request fails.
                                if (result.Result > -1)
                                {
                                    CurrentTask.TotalBytesToReceive = result.Result;
                                    // A fresh event per attempt; HandleDownloadFileCompleted sets
                                    // it on both success and failure.
                                    CurrentTask.EventSet = new AutoResetEvent(false);

                                    WebClient client = new WebClient();
                                    client.DownloadProgressChanged += client_DownloadProgressChanged;
                                    client.DownloadFileCompleted += HandleDownloadFileCompleted;
                                    client.DownloadFileAsync(new Uri(CurrentTask.Url), CurrentTask.TempFilename);
                                    // Blocks until the completion handler signals. On failure that
                                    // handler has already nulled CurrentTask, so the check below
                                    // skips installation.
                                    CurrentTask.EventSet.WaitOne();
                                    if (CurrentTask != null)
                                    {
                                        try
                                        {
                                            var success = FileSystem.FileExists(CurrentTask.TempFilename);
                                            // On success InstallPackage dequeues the task and
                                            // clears CurrentTask itself.
                                            InstallPackage(CurrentTask.TempFilename);
                                        }
                                        catch (Exception)
                                        {
                                            // The error is set at once, and a second message is
                                            // set through the Dispatcher.
                                            SetError("Installation Error. Check available storage space");
                                            Dispatcher.BeginInvoke(() =>
                                            {
                                                this.SetError("An error occured while installing the package. Please try again later.");
                                            });

                                            //Dequeue Task
                                            DownloadTask dummyTask;
                                            Tasks.TryDequeue(out dummyTask);

                                            CurrentTask.Status = PackageStatus.Downloadable;
                                            CurrentTask = null;

                                            // Are we loading? We have to abort this
                                            if (InfiniteRunwayCore.Instance.GameState == GameState.Loading)
                                            {
                                                ClearDownloadQueue(); // Aborting!
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A failed size request marks the task Failed and dequeues it;
                                    // it is not retried.
                                    SetError("Network Error (Could not get file size)");
                                    //Dequeue It
                                    DownloadTask dummyTask;
                                    Tasks.TryDequeue(out dummyTask);

                                    CurrentTask.Status = PackageStatus.Failed;
                                    CurrentTask = null;

                                    // Are we loading? We have to abort this
                                    if (InfiniteRunwayCore.Instance.GameState == GameState.Loading)
                                    {
                                        ClearDownloadQueue(); // Aborting!
                                    }
                                }

                            });
                        }
                    }
                    Thread.Sleep(500);
                }
                catch(Exception)
                {
                    SetError("General Download Error");
                    CurrentTask = null;
                }              
            }
        }

        /// <summary>
        /// Raises the error flag and records the text; the last call's message is the one kept.
        /// </summary>
        private void SetError(string message)
        {
            this.Error = true;
            this.ErrorMessage = message;
        }

        /// <summary>
        /// Runs when the WebClient finishes. On error it picks a disk-space message when the error
        /// or its inner error is an IOException, dequeues the head task, marks it Failed and wakes
        /// the loop. On success it only wakes the loop, which installs the file. The client is
        /// disposed through the Dispatcher in both cases.
        /// </summary>
        private void HandleDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            WebClient client = sender as WebClient;

            if (e.Error != null)
            {                
                Dispatcher.BeginInvoke(() => 
                {
                    if(e.Error != null)
                    {
                        if(e.Error.InnerException is IOException || e.Error is IOException)
                        {
                            this.SetError("An error has occured while installing this package. Check available disk space.");
                            return;
                        }
                    }
                    this.SetError("An error occured while installing the package. Please try again later.");
                });
                
                DownloadTask dummyTask;
                Tasks.TryDequeue(out dummyTask);
                CurrentTask.Status = PackageStatus.Failed;

                // The event is taken from this task before CurrentTask is nulled and is set after,
                // because the worker waits on it and checks CurrentTask once it wakes.
                AutoResetEvent eventSet = CurrentTask.EventSet;
                CurrentTask = null;
                eventSet.Set();

                // Are we loading? We have to abort this
                if (InfiniteRunwayCore.Instance.GameState == GameState.Loading)
                {
                    ClearDownloadQueue(); // Aborting!
                }
            }
            else
            {
                CurrentTask.EventSet.Set();
            }

            // Disposal is deferred to the Dispatcher rather than done inside the client's own
            // event.
            Dispatcher.BeginInvoke(() => 
            {
                client.Dispose();
                client = null;
            });            
        }

        /// <summary>
        /// Extracts each non-empty zip entry under ContentRoot/package.Path, records the paths
        /// relative to the content root, writes the package's JSON file and marks it Available. It
        /// then refreshes all statuses and ends the current task. Exceptions propagate to the loop,
        /// which marks the task Downloadable; files already extracted stay on disk.
        /// </summary>
        private void InstallPackage(string zipFilename)
        {

            Package package = CurrentTask.Package;

            List<string> files = new List<string>();

            using (ZipArchive archive = ZipFile.OpenRead(zipFilename))
            {
                CurrentTask.Status = PackageStatus.Installing;

                string toFolder = Path.Combine(FileSystem.ContentRoot, package.Path);
                if (!FileSystem.DirectoryExists(toFolder))
                {
                    FileSystem.CreateDirectory(toFolder);
                }
                // A trailing separator is added so the prefix check cannot match a sibling folder;
                // for example, a root ending in "Y/" does not match ".../Y2/file".
                string rootFolder = Path.GetFullPath(FileSystem.FixPathForPlatform(toFolder));
                if (!rootFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    rootFolder += Path.DirectorySeparatorChar;
                }

                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Entries of length 0, such as directory entries, are skipped, so empty files
                    // are neither extracted nor listed.
                    if (entry.Length > 0)
                    {
                        string filename = string.Concat(toFolder, Path.DirectorySeparatorChar.ToString(), entry.FullName);
                        filename = FileSystem.FixPathForPlatform(filename);
                        // An entry such as "../x.bank" resolves outside the package folder and
                        // stops the install with InvalidDataException.
                        if (!Path.GetFullPath(filename).StartsWith(rootFolder, StringComparison.Ordinal))
                        {
                            throw new InvalidDataException(string.Format("Package entry lies outside the package folder: {0}", entry.FullName));
                        }
                        // Create directory in in content folder
                        FileSystem.CreateDirectory(Path.GetDirectoryName(filename));
                        // Overwrites files left by an earlier install of the same package.
                        entry.ExtractToFile(filename, true);

                        string localFile = filename;
                        // Strips the content root so recorded paths stay relative, in the same
                        // form CheckPackageStatus and RemovePackage combine with ContentRoot.
                        if (string.IsNullOrEmpty(FileSystem.ContentRoot) == false)
                        {
                            localFile = localFile.Replace(FileSystem.ContentRoot, string.Empty);
                        }
                        files.Add(localFile);
                    }
                }
            }

            DeleteTempFile(CurrentTask.TempFilename);            
            package.Files = files.ToArray();
            // Guid text is already lower case, so this is the same file name CheckPackageStatus
            // and RemovePackage look for.
            string jsonFilename = Path.Combine(FileSystem.ContentRoot, package.Path, string.Format("{0}.json", package.ID.ToString().ToLower(), package.Version));
            var visualManifest = new Package()
            {
                Files = package.Files,
                ID = package.ID,
                Path = package.Path,
                Name = package.Name,
                Type = package.Type,
                Version = package.Version
            };
            Serializer.SerializeJsonToFile(FileSystem.FixPathForPlatform(jsonFilename), visualManifest);
            package.Status = PackageManifestStatus.Available;

            // Rechecks every package so that ones depending on this content pick up its new
            // status.
            this.ProcessPackages();

            DownloadTask temp;
            // Removes the head entry, which is this task because the loop only peeked it.
            this.Tasks.TryDequeue(out temp);
            CurrentTask.Status = PackageStatus.Downloaded;            
            CurrentTask = null;
        }

        private void DeleteTempFile(string file)
        {
            if (FileSystem.FileExists(file))
            {
                try
                {
                    FileSystem.DeleteFile(file);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Sends a HEAD request with a 10 second timeout for the current task's URL. A missing or
        /// unparsable Content-Length, including one larger than an int, gives a fixed fallback
        /// size. Any request failure returns -1.
        /// </summary>
        private int RetrieveFileLength()
        {
            try
            {
                var req = System.Net.WebRequest.Create(CurrentTask.Url);
                req.Method = "HEAD";
                req.Timeout = 10000;
                using (System.Net.WebResponse resp = req.GetResponse())
                {
                    int ContentLength;
                    if (!int.TryParse(resp.Headers.Get("Content-Length"), out ContentLength))
                    {
                        ContentLength = 20971520;
                    }
                    return ContentLength;
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Percentage is received over expected bytes times 100, capped at 100; for example,
        /// 5,000,000 of 20,000,000 gives 25. The cap matters when the fallback size is smaller than
        /// the real file.
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (this.CurrentTask != null)
            {
                int percentage = Math.Min(100, (int)(((float)e.BytesReceived / (float)(CurrentTask.TotalBytesToReceive)) * 100.0f));
                this.CurrentTask.Percentage = percentage;
                this.CurrentTask.BytesReceived = e.BytesReceived;
            }
        }

        /// <summary>
        /// Fetches &lt;ServerURL&gt;Thumbnails/&lt;ID&gt;.png to the given local file. If building
        /// the URL or starting the download throws, completed is called with true.
        /// </summary>
        public void RequestThumbnail(Package package, string texturePrefix, string filename, Action<bool> completed)
        {
            try
            {
                filename = FileSystem.FixPathForPlatform(filename);

                string url = string.Format("{0}Thumbnails/{1}.png", this.ServerURL, package.ID);
                DownloadFile(url, filename, completed);
            }
            catch
            {
                completed.Invoke(true);
            }
        }

        /// <summary>
        /// Encodes spaces as %20 and passes the local file's modification time to FileDownloader,
        /// forwarding the flag its callback reports to completed.
        /// </summary>
        protected void DownloadFile(string url, string location, Action<bool> completed)
        {
            url = url.Replace(" ", "%20");
            FileDownloader.DownloadFileAsync(
                url, 
                FileSystem.GetModificationTime(location), 
                location, 
                (modified) => 
                { 
                    completed.Invoke(modified); 
                });
        }
    }
}
