/*
 * Manages airplane content packages. Construction creates a concurrent queue of DownloadTask
 * records and queues DownloadTaskThread once on the thread pool. The manager also holds a package
 * manifest, the current task, a server URL, an error flag and message, a running download size and
 * a map of pending thumbnail requests keyed by package guid. UpdateAvailable fetches the machine
 * packages manifest and passes its bytes to getMachinePackages, while AddTestAirplane assembles an
 * in-memory dependency tree of model, shared, livery, texture and configuration packages for one
 * airplane.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.ComponentModel;
using System.Net;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public partial class PackageManager
    {
        /// <summary>
        /// Pending download tasks; a ConcurrentQueue lets several threads enqueue and dequeue at
        /// once without an external lock, and the constructor starts a thread-pool worker alongside
        /// the calling thread.
        /// </summary>
        private ConcurrentQueue<DownloadTask> m_Tasks;
        private PackageManifestEx m_PackageManifest;
        private DownloadTask m_CurrentTask;

        private string m_szServer;
        /// <summary>
        /// Backs TotalPackageSizeToDownload; as an int it holds at most int.MaxValue
        /// (2,147,483,647), whereas DownloadTask counts bytes in long fields.
        /// </summary>
        private int m_iTotalPackageSizeToDownload;
        private bool m_bError;
        private string m_szErrorMessage;

        public ConcurrentQueue<DownloadTask> Tasks
        {
            set
            {
            }
        }
        public PackageManifestEx PackageManifest
        {
            set
            {
            }
        }
        public DownloadTask CurrentTask
        {
            set
            {
            }
        }
        public string ServerURL
        {
            get
            {
                return m_szServer;
            }
            private set
            {
            }
        }

        /// <summary>
        /// Builds a test airplane as a package tree in the local airplaneModelPackage. The root
        /// lists sharedPackage first, then one model package per livery, and each model depends on
        /// a configuration package, the livery package and sharedPackage; every package gets
        /// version 302 and the given manufacturer. liveryNames is indexed by the same i as
        /// liveryIDs, so it must be at least as long or the loop throws IndexOutOfRangeException.
        /// Example: two livery IDs give the root [shared, model0, model1], and an empty liveryIDs
        /// gives just [shared].
        /// </summary>
        private void AddTestAirplane(
            string airplaneName,
            string manufacturer,
            Guid modelID,
            Guid sharedPackageID,
            Guid[] liveryIDs,
            string[] liveryNames,
            Guid configurationID
            )
        {
            // Setup manufacturer and model
            Package airplaneModelPackage = new Package() {
                    description = airplaneName,
                    displayName = airplaneName,
                    fileSize = 100000,
                    guid = modelID.ToString(),
                    latestVersion = new PackageVersion() {
                        iPhone = "302",
                        versionNumber = 302
                    },
                    manufacturer = manufacturer,
                };

            // Shared package
            Package sharedPackage = new Package() {
                    description = "Shared",
                    displayName = "Shared",
                    fileSize = 30000000,
                    guid = sharedPackageID.ToString(),
                    latestVersion = new PackageVersion() {
                        iPhone = "302",
                        versionNumber = 302
                    },
                    manufacturer = manufacturer,
                };

            // This array starts with the shared package, and every loop pass appends its model
            // tree to it.
            airplaneModelPackage.dependentPackages = new Package[1] {
                    sharedPackage,
                };

            // Setup livery
            for (int i = 0; i < liveryIDs.Length; ++i)
            {
                LiveryPackage liveryPackage = new LiveryPackage() {
                        description = airplaneName,
                        displayName = liveryNames[i],
                        fileSize = 500000,
                        guid = liveryIDs[i].ToString(),
                        latestVersion = new PackageVersion {
                            iPhone = "302",
                            versionNumber = 302
                        },
                        manufacturer = manufacturer,
                    };

                // Setup textures
                Package liveryTexture1 = new Package() {
                        description = airplaneName,
                        displayName = airplaneName,
                        fileSize = 2600000,
                        guid = liveryIDs[i].ToString(),
                        latestVersion = new PackageVersion() {
                            iPhone = "302",
                            versionNumber = 302
                        },
                        manufacturer = manufacturer,
                    };

                // Both texture packages reuse liveryIDs[i] as their guid, so each pass yields
                // three packages with one guid, told apart only by size (500000, 2600000, 3500000)
                // and by their place in the tree.
                Package liveryTexture2 = new Package() {
                        description = airplaneName,
                        displayName = airplaneName,
                        fileSize = 3500000,
                        guid = liveryIDs[i].ToString(),
                        latestVersion = new PackageVersion() {
                            iPhone = "302",
                            versionNumber = 302
                        },
                        manufacturer = manufacturer,
                    };

                // Only the first livery gets an iconURL, set on both its livery package and its
                // first texture; the second texture and every later livery get none here.
                if (i == 0)
                {
                    liveryTexture1.iconURL = "http://thumbnails.simulator.example/airplane/airplane-cropped.mbtiles.gz";
                    liveryPackage.iconURL = "http://thumbnails.simulator.example/airplane/airplane-cropped.mbtiles.gz";
                }

                liveryPackage.dependentPackages = new Package[2] {
                        liveryTexture1,
                        liveryTexture2,
                    };

                // Setup configuration and specify dependent packages
                ConfigurationPackage configurationPackage = new ConfigurationPackage() {
                        description = airplaneName,
                        displayName = airplaneName,
                        fileSize = 900000,
                        hasCarrierBase = false,
                        hasCarrierDetails = false,
                        hasCarrierInfo = false,
                        hasCarrierTower = false,
                        hasShipyardBase = false,
                        guid = configurationID.ToString(),
                        latestVersion = new PackageVersion() {
                            iPhone = "302",
                            versionNumber = 302
                        },
                        manufacturer = manufacturer,
                    };

                // configurationID does not vary with i, so every pass's configuration package and
                // configuration texture share that one guid across all liveries.
                Package configurationTexture = new Package() {
                        description = airplaneName,
                        displayName = airplaneName,
                        fileSize = 2000000,
                        guid = configurationID.ToString(),
                        latestVersion = new PackageVersion() {
                            iPhone = "302",
                            versionNumber = 302
                        },
                        manufacturer = manufacturer,
                    };

                // liveryPackage is listed here and again in newModelPackage's list, so one
                // instance is reachable by two paths in the same model tree.
                configurationPackage.dependentPackages = new Package[2] {
                        configurationTexture,
                        liveryPackage,
                    };

                // Setup model and specify dependent packages
                Package newModelPackage = new Package() {
                        description = airplaneName,
                        displayName = airplaneName,
                        fileSize = 77902333,
                        guid = modelID.ToString(),
                        isRequired = true,
                        latestVersion = new PackageVersion {
                            iPhone = "302",
                            versionNumber = 302
                        },
                        manufacturer = manufacturer,
                    };

                // Each pass makes a new model package that reuses modelID, the root's own guid,
                // and marks it isRequired. Counting each package in one model tree once, its sizes
                // add to 87,402,333 (77,902,333 model + 900,000 configuration + 2,000,000
                // configuration texture + 500,000 livery + 2,600,000 + 3,500,000 textures);
                // sharedPackage's 30,000,000 is shared by all trees and the root.
                newModelPackage.dependentPackages = new Package[3] {
                        configurationPackage,
                        liveryPackage,
                        sharedPackage,
                    };

                // Add to main airplane package
                airplaneModelPackage.dependentPackages = new List<Package>(airplaneModelPackage.dependentPackages) { newModelPackage }.ToArray();
            }
        }

        private void AddPackagesToDictionary(Package[] packages)
        {
        }

        private void ProcessPackages()
        {
        }

        /// <summary>
        /// Assigns m_Tasks before queuing the worker, so the queue already exists when
        /// DownloadTaskThread starts, which can happen before the constructor returns. The worker
        /// is queued once per manager, and the lambda ignores the thread-pool state argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PackageManager()
        {
            // Setup queue for tasks
            m_Tasks = new ConcurrentQueue<DownloadTask>();

            // Setup thread message handling
            ThreadPool.QueueUserWorkItem((object stateInfo) =>
                {
                    DownloadTaskThread();
                }
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearDirectory(string directory)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckPackageStatus(Package package)
        {
        }

        public int TotalPackageSizeToDownload
        {
            get
            {
                return m_iTotalPackageSizeToDownload;
            }
            internal set
            {
            }
        }
        public bool Error
        {
            set
            {
            }
        }
        public string ErrorMessage
        {
            set
            {
            }
        }
        public void ClearDownloadQueue()
        {
        }

        public void RemovePackage(Package package)
        {
        }

        /// <summary>
        /// Entered once per manager from the work item queued in the constructor; being async void,
        /// it returns no Task that anyone could await.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void DownloadTaskThread()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetError(string message)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InstallPackage(string zipFilename)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteTempFile(string file)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void client_DownloadProgressChanged(Object sender, DownloadProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Assigning through the indexer adds the key with false if no entry exists and overwrites
        /// it otherwise, so an unknown guid does not throw. A null package throws
        /// NullReferenceException at package.Guid, and a null Guid value makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        public void MarkThumbnailRequestNoLongerPending(Package package)
        {
            // pendingThumbnailRequests is created when the manager is constructed.
            pendingThumbnailRequests[package.Guid] = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RequestThumbnail(Package package, string texturePrefix, string filename, Action<bool> completed)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void DownloadFile(string url, string location, Action<bool> completed)
        {
        }

        /// <summary>
        /// Returns true whenever GetMachinePackagesManifest yields non-null bytes, after handing
        /// them to getMachinePackages, and false on null. No version comparison happens here, and
        /// an exception from either call faults the returned Task.
        /// </summary>
        public async Task<bool> UpdateAvailable()
        {
            byte[] manifestBytes = await GetMachinePackagesManifest();

            if (manifestBytes != null)
            {
                getMachinePackages(manifestBytes);

                return true;

            }
            return false;
        }

        /// <summary>
        /// Keyed by package.Guid strings; MarkThumbnailRequestNoLongerPending sets entries to
        /// false.
        /// </summary>
        Dictionary<string, bool> pendingThumbnailRequests = new Dictionary<string, bool>();
    }

    /// <summary>
    /// Record for one queued download: source URL, temp file, percentage and byte counters, status,
    /// the owning Package, file length and an event for signalling between threads.
    /// </summary>
    public class DownloadTask
    {
        #region Private Variables

        private string m_szUrl;
        private string m_szFilename;
        private int m_iPercentage;
        private long m_iTotalBytesToReceive;
        private long m_iBytesReceived;
        private PackageStatus m_iStatus;
        private Package m_Package;
        private long m_FileLength;
        /// <summary>
        /// An AutoResetEvent releases one waiting thread per Set and then resets itself, so each
        /// signal wakes at most one waiter.
        /// </summary>
        private AutoResetEvent m_EventSet;

        #endregion

        #region Public Properties

        public string Url { set { } }
        public string TempFilename { set { } }
        public int Percentage { set { } }
        public long TotalBytesToReceive { set { } }
        public long BytesReceived { set { } }
        public PackageStatus Status { set { } }
        public Package Package { set { } }
        /// <summary>
        /// FileLength and EventSet can be read by anyone but set only from this assembly.
        /// </summary>
        public long FileLength { get { return m_FileLength; } internal set { } }

        public AutoResetEvent EventSet { get { return m_EventSet; } internal set { } }

        #endregion
    }
}
