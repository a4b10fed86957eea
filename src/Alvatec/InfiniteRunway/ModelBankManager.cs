/*
 * Keeps a static catalogue of model definitions read from JSON bank and bundle files under the
 * content root, indexed by reference name and by path. The static constructor loads the catalogue
 * on first use. DownloadSceneryPackage checks whether the configured asset URL differs from the
 * one recorded locally. If it does, a HEAD request fetches the size, the zip is downloaded to a
 * temp file and extracted under Airport Assets, the URL is recorded and the catalogue reloaded.
 * State tracks this across background tasks and download events, and failures raise a retry alert
 * through Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Resources;
using Microsoft.Xna.Framework;
using System.IO.Compression;
using System.Net;
using System.Threading;

namespace Alvatec.InfiniteRunway
{
	static class ModelBankManager
	{
		public enum DownloadState{NotStarted, Pending, Ready, Failed}
		/// <summary>
		/// Written from background tasks and download callbacks, and read by DownloadSceneryPackage
		/// to avoid starting twice.
		/// </summary>
		public static DownloadState State = DownloadState.NotStarted;
		static List<ModelBankFile> Banks = new List<ModelBankFile>();
		public static List<ModelInfo> Models { get; set; }
		public static List<ModelBundle> Bundles { get; set; }
		private static int fileLength;
		private static string newDBURL;
		private static string dbURLFilename;
		/// <summary>
		/// GetModel looks in these; a later model with the same key replaces an earlier one.
		/// </summary>
		static Dictionary<string, ModelInfo> modelsByRef = new Dictionary<string,ModelInfo>();
		static Dictionary<string, ModelInfo> modelsByPath = new Dictionary<string,ModelInfo>();

		static string tmpFilename = string.Empty;
		/// <summary>
		/// initial loading of model banks and creation of the dictionary of models by name for quick lookup
		/// </summary>
		static ModelBankManager()
		{
			LoadModelManifests();
		}

		
		static void LoadModelManifests()
		{
			// The lists are replaced on each load, so a reload after a download drops their
			// previous contents.
			Models = new List<ModelInfo>();
			Bundles = new List<ModelBundle>();
			Banks = new List<ModelBankFile>();
			
			string directory = FileSystem.FixPathForPlatform(FileSystem.ContentRoot + "\\Content\\Airport Assets\\Object Banks\\");
			if (Directory.Exists(directory))
			{
				// Each .bank file holds a JSON array; a file that fails to deserialize is skipped
				// silently.
				var files = FileSystem.GetFiles(directory, "*.bank");
				foreach (var file in files)
				{
					try
					{
						var models = Serializer.DeserializeJsonFromFile<ModelInfo[]>(file);
						Banks.Add(new ModelBankFile { Path=file, Models=models });
						Models.AddRange(models);
					}
					catch(Exception e)
					{
					}				
					
				}
			}
			
			directory = FileSystem.FixPathForPlatform(FileSystem.ContentRoot + "\\Content\\Airport Assets\\Bundles\\");
			if (Directory.Exists(directory))
			{
				var files = FileSystem.GetFiles(directory, "*.bundle");
				foreach (var file in files)
				{
					try
					{
						var bundles = Serializer.DeserializeJsonFromFile<ModelBundle[]>(file);
						// if one bundle contents, didn't come in as an array, try it as a single bundle (as an array is expected)
						if(bundles != null && bundles.Length == 0)
						{
							var bundle = Serializer.DeserializeJsonFromFile<ModelBundle>(file);
							bundles = new ModelBundle[]{bundle};
						}
						// A null result throws here, and the catch skips that file.
						foreach(var bundle in bundles)
							bundle.Path = file;
						Bundles.AddRange(bundles);
					}
					catch(Exception e)
					{
					}				
					
				}
			}
			
			// Numbers models that share a ModelPath in load order. For three models with path "a",
			// the first gets SkinID 0 and stores 0, and the next ones find 0 and then 1, so they
			// get SkinID 1 and 2. A model with a null path gets 0.
			Dictionary<string, int> objects = new Dictionary<string, int>();
			for (int i = 0; i < Models.Count; i++)
			{
				ModelInfo info = Models[i];
				int index = 0;
				if(info.ModelPath != null && objects.TryGetValue(info.ModelPath, out index))
					index++;
				if(info.ModelRefName != null)
					modelsByRef[info.ModelRefName] = info;
				if(info.ModelPath != null)
					modelsByPath[info.ModelPath] = info;	
				info.SkinID = index;
				if(info.ModelPath != null)
					objects[info.ModelPath] = index++;
			}
			
			// add any content packages as virtual models
			if(AircraftManager.AircraftDataModels != null)
			{
				foreach(AircraftDataModel m in AircraftManager.AircraftDataModels)
				{
					// Only the first livery is used, and its package, the aircraft's manifest and
					// the configuration package must all be Available.
					if(m.Liveries.Length == 0)
						continue;
					var livery = m.Liveries[0];
					if(livery.Package.Status == PackageManifestStatus.Available && m.PackageManifest.Status == PackageManifestStatus.Available && 
						m.ConfigurationPackage.Status == PackageManifestStatus.Available)
					{
						var paths = new string[]{Path.Combine(FileSystem.ContentRoot, m.Path, "Liveries", livery.TexturePrefix),Path.Combine(FileSystem.ContentRoot, m.Path, "Liveries","Shared")};
						var info = new ModelInfo 
						{ 
							Group = "Airplanes", 
							ModelPath = m.Path.Replace("Content", string.Empty) + Path.DirectorySeparatorChar, 
							ModelRefName = m.ShortName, 
							Name = m.Name, 
							Radius = 5, 
							Helper = true,
							TexturePaths = paths,
							VisibleGroups = livery.VisibleGroups
						};
						Models.Add(info);
						modelsByRef[info.ModelRefName] = info;
					}				
				}
			}

		}

		/// <summary>
		/// Writes back only the bank files; bundles and aircraft models are not saved here.
		/// </summary>
		internal static void Save()
		{
			foreach(ModelBankFile file in Banks)
			{
				Serializer.SerializeJsonToFile(file.Path, file.Models);
			}
		}

		public static void DownloadSceneryPackage()
		{
			// Pending, Ready and Failed all ignore the call; a retry resets State to NotStarted
			// first.
			if (State == DownloadState.NotStarted)
			{
				newDBURL = InfiniteRunwayGame.Instance.GlobalConfiguration.GetValue("AirportAssetsURL");
				
				dbURLFilename = FileSystem.FixPathForPlatform(Path.Combine(FileSystem.ContentRoot, "Content/Airport Assets/AirportAssets.db.url"));
				
				if(isNewDBDownloadRequired(newDBURL))
				{
					string saveDir = Path.GetDirectoryName(dbURLFilename);
					if (!FileSystem.DirectoryExists(saveDir))
					{
						FileSystem.CreateDirectory(saveDir);
					}
					State = DownloadState.Pending;
					// The HEAD request runs on a worker thread. A length of -1 shows the error
					// alert and leaves State Pending until Retry.
					Task downloadFileSizeTask = new Task(async () =>
					{
						await Task.Run(() => { return RetrieveFileLength(); }).ContinueWith(antecedent =>
						{
							if (antecedent.Result > -1)
							{
								fileLength = antecedent.Result;
								StartDownload();
							}
							else
							{
								DatabaseErrorMessage("Download Error", "An error occured while downloading a required component. Please check your internet connectivity");
							}
						});
					});
					downloadFileSizeTask.Start();
				}
				else
				{
					State = DownloadState.Ready;
				}
			}



		}
		
		private static void DatabaseErrorMessage(string title, string message)
		{
			Dispatcher.BeginInvoke(
			() =>
			{
				if (WindowContainer.Instance.CurrentPage.GetType() == typeof(SplashScreenPage))
				{
					(WindowContainer.Instance.CurrentPage as SplashScreenPage).HideLoadingText();
				}

				ModalAlert.Show(title, message, "Retry", null, true,
					(r2) =>
					{

						if (r2 == ModalAlert.ModalAlertResult.Left)
						{
							State = DownloadState.NotStarted;
							DownloadSceneryPackage();
						}
					});


			});

		}

		private static int RetrieveFileLength()
		{
			try
			{
				// A missing or unparseable Content-Length, including values above int.MaxValue,
				// falls back to a fixed length; any exception is tracked and gives -1.
				var req = WebRequest.Create(newDBURL);
				req.Method = "HEAD";
				req.Timeout = 10000;
				using (var resp = req.GetResponse())
				{
					int length;
					if (!int.TryParse(resp.Headers.Get("Content-Length"), out length))
						length = 20971520;
					return length;
				}
			}
			catch (Exception ex)
			{
				Analytics.TrackError(ex);
				return -1;
			}
			
		}
		private static bool isNewDBDownloadRequired(string newURL)
		{
			if(!FileSystem.FileExists(FileSystem.FixPathForPlatform(Path.Combine(FileSystem.ContentRoot, "Content/Airport Assets/Object Banks/Main_Objects_Bank.bank"))))
			{
				return true;
			}
			if (FileSystem.FileExists(dbURLFilename))
			{
				using(StreamReader sr = new StreamReader(FileSystem.OpenFile(dbURLFilename)))
				{
					// Only the first line is compared, exactly and case-sensitively.
					string url = sr.ReadLine();
					if (url == newURL)
					{
						return false;
					}
				}				
			}
			return true;
		}
		private static void StartDownload()
		{
			tmpFilename = FileSystem.GetTempFolder() + "/alvatec_tmp_download_models";
			
			var client = new WebClient();
			client.DownloadProgressChanged += Client_DownloadProgressChanged;
			client.DownloadFileCompleted += DownloadClient_DownloadFileCompleted;
			client.DownloadFileAsync(new Uri(newDBURL), tmpFilename);
		}

		/// <summary>
		/// A failed or cancelled download sets State to Failed and offers a retry.
		/// </summary>
		private static void DownloadClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			(sender as WebClient).Dispose();
			
			if(e.Error != null || e.Cancelled)
			{
				State = DownloadState.Failed;
				DatabaseErrorMessage("Download Error", "An error occured while downloading a required component. Please check your internet connectivity");
				return;
			}

			Task downloadTask = new Task(() =>
			{
				try
				{
					string objectBankDIrectory = FileSystem.FixPathForPlatform(Path.Combine(FileSystem.ContentRoot,  @"Content/Airport Assets"));
					FileSystem.CreateDirectory(objectBankDIrectory);
					// The trailing separator keeps the prefix test below from matching a sibling
					// folder; entries whose resolved path leaves this root are skipped.
					string objectBankRoot = Path.GetFullPath(objectBankDIrectory);
					if (!objectBankRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
						objectBankRoot += Path.DirectorySeparatorChar;


					using(ZipArchive archive = ZipFile.OpenRead(tmpFilename))
					{
						foreach(ZipArchiveEntry entry in archive.Entries)
						{
							// Entries with no data, such as directory entries and empty files, are
							// not extracted.
							if(entry.Length > 0)
							{
								string zippedFileName = objectBankDIrectory + Path.DirectorySeparatorChar.ToString() + entry.FullName;
								zippedFileName = FileSystem.FixPathForPlatform(zippedFileName);
								if (!Path.GetFullPath(zippedFileName).StartsWith(objectBankRoot, StringComparison.Ordinal))
									continue;
								FileSystem.CreateDirectory(Path.GetDirectoryName(zippedFileName));
								entry.ExtractToFile(zippedFileName, true);
							}
						}
					}
					// The URL is recorded only after every entry is extracted, so a failure leaves
					// the old record and a later call downloads again.
					FileSystem.DeleteFile(tmpFilename);
					using(StreamWriter sw = new StreamWriter(dbURLFilename))
					{
						sw.WriteLine(newDBURL);
					}
					LoadModelManifests();
					
					State = DownloadState.Ready;
				}
				catch(Exception ex)
				{
					State = DownloadState.Failed;
					return;
				}

				Dispatcher.BeginInvoke(() =>
				{
				});
			});

			downloadTask.Start();

		}

		private static void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{

			// Progress shows only once aviation data is ready; 5,000,000 of 20,000,000 bytes shows
			// 25%, capped at 100.
			if(InfiniteRunwayCore.Instance.AviationDataManager.LoadingState == AviationDataManager.DatabaseLoadingState.Ready)
			{
				int progress = Math.Min(100, (int)(e.BytesReceived / (float)fileLength * 100));

				Dispatcher.BeginInvoke(() =>
				{
					if(WindowContainer.Instance.CurrentPage.GetType() == typeof(SplashScreenPage))
					{
						(WindowContainer.Instance.CurrentPage as SplashScreenPage).ShowLoadingText(string.Format("{0} {1}%", AppResources.SplashScreen_DownloadingAirportData, progress));
					}
				});
			}

		}

		/// <summary>
		/// The bundle leaves the list only if its file existed and was deleted; exceptions are
		/// swallowed.
		/// </summary>
		internal static void DeleteBundle(ModelBundle modelBundle)
		{
			try
			{
				if(File.Exists(modelBundle.Path))
				{
					File.Delete(modelBundle.Path);
					Bundles.Remove(modelBundle);
				}
				else
				{
					ModalAlert.Show("Unable to delete, bundle file not found.", modelBundle.Path);
				}
			}
			catch(Exception e)
			{
				
			}
		}

		/// <summary>
		/// Tries the name as a reference name first and then as a model path; a null name makes
		/// TryGetValue throw.
		/// </summary>
		internal static ModelInfo GetModel(ref string modelRefName)
		{
			ModelInfo info;
			if(modelsByRef.TryGetValue(modelRefName, out info))
				return info;
			if(modelsByPath.TryGetValue(modelRefName, out info))
				return info;
			return null;
		}
	}
}
