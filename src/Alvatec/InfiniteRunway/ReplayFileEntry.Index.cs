/*
 * Builds replay entries from a recording path and the JSON manifest next to it, copying the times,
 * start location, comment and favourite flag. SaveIndex writes only the comment back into that
 * manifest. EntryMetadata creates a manifest for a file from its last write time. The
 * ReplayFileMoves extensions copy and move files, replacing any file already at the destination.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A recording in the replay folder (name.trk) and its index, the manifest beside it (name.json).
    /// </summary>
    public partial class ReplayFileEntry
    {
        public const string FlightRecordingExtension = ".trk";
        public const string MetaDataExtension = ".json";

        public string Id { get; set; }
        public string FileName { get; set; }
        public string FullName { get; set; }
        public bool IsInbox { get; set; }
        public string Group { get; set; }
        public string SharedLink { get; set; }
        public string PurchaseId { get; set; }
        public ReplayUser[] Users { get; set; } = new ReplayUser[0];
        public bool IsPrivated { get; set; }
        public bool Incomplete { get; set; }
        /// <summary>
        /// Stored in comments, the field that SaveIndex writes.
        /// </summary>
        public string Comment { get { return comments; } set { comments = value; } }

        public class ReplayUser
        {
            public string Type { get; set; }
        }

        public static ReplayFileEntry FromRecording(string file)
        {
            var entry = new ReplayFileEntry { FileName = Path.GetFileName(file), FullName = file, Name = Path.GetFileNameWithoutExtension(file) };
            string manifest = Path.ChangeExtension(file, MetaDataExtension);
            // A missing manifest is replaced by a new default manifest, so every recording still
            // yields an entry.
            entry.ApplyMetadataAndOptional(File.Exists(manifest) ? ReadManifest(manifest) : new LiveReplaySystem.RecorderFileManifest(), false, false);
            return entry;
        }

        /// <summary>
        /// A recording whose manifest has no end time after its start was not stopped.
        /// </summary>
        public void ApplyMetadataAndOptional(LiveReplaySystem.RecorderFileManifest metadata, bool local, bool shared)
        {
            Id = metadata.FlightID;
            // The manifest times are Windows file times in UTC; FromFileTimeUtc throws for
            // negative values.
            Date = DateTime.FromFileTimeUtc(metadata.StartTime);
            EndTime = DateTime.FromFileTimeUtc(metadata.EndTime);
            Location = new Coordinate(metadata.StartLongitude, metadata.StartLatitude);
            // The entry counts as incomplete unless the end is strictly later than the start;
            // EntryMetadata.CreateFromFile sets both to the same time, so its entries count as
            // incomplete.
            Incomplete = metadata.EndTime <= metadata.StartTime;
            Comment = metadata.Comments;
            Favorite = metadata.Favorite;
        }

        /// <summary>
        /// Writes the comment into the manifest in the folder.
        /// </summary>
        public void SaveIndex(string folder)
        {
            string file = Path.Combine(folder, Path.ChangeExtension(FileName, MetaDataExtension));
            // An existing manifest is read first so that its other fields survive; a new one
            // carries only FlightID and the comment.
            var manifest = File.Exists(file) ? ReadManifest(file) : new LiveReplaySystem.RecorderFileManifest { FlightID = Id };
            manifest.Comments = comments;
            // Rewrites the whole manifest file.
            File.WriteAllText(file, Serializer.SerializeJson(manifest));
        }

        static LiveReplaySystem.RecorderFileManifest ReadManifest(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                return Serializer.DeserializeJsonFromStreamDataContract<LiveReplaySystem.RecorderFileManifest>(stream);
            }
        }
    }

    /// <summary>
    /// The manifest written for a recording imported into the replay folder, with where it came from.
    /// </summary>
    [DataContract]
    public class EntryMetadata : LiveReplaySystem.RecorderFileManifest
    {
        [DataMember]
        public string Source { get; set; }

        public static EntryMetadata CreateFromFile(string file)
        {
            long time = File.GetLastWriteTimeUtc(file).ToFileTimeUtc();
            // Version 1, the file name without extension as FlightID, and the file's last write
            // time as both start and end.
            return new EntryMetadata { Version = 1, FlightID = Path.GetFileNameWithoutExtension(file), StartTime = time, EndTime = time };
        }
    }

    static class ReplayFileMoves
    {
        public static void CopyFile(this string source, string destination)
        {
            // An existing destination file is overwritten.
            File.Copy(source, destination, true);
        }

        public static void EnqueueMove(this string source, string destination, string folder)
        {
            // Moves the file at once, replacing any file already at the destination.
            File.Move(source, destination, true);
        }
    }
}
