/*
 * Holds the details of one airport backup: cloud or local, file name, modification time,
 * changelog, identifier and size.
 */
using System;

namespace Alvatec.InfiniteRunway
{
    public class AirportBackupFile
    {
        public bool IsCloudBackup { get; set; }
        public DateTime LastModified { get; set; }
        public string FileName { get; set; }

        public string Changelog { get; set; }

        public Guid Id { get; set; }
        public long FileSize { get; internal set; }
    }
}
