/*
 * Collects manifest packages in five typed arrays, one per kind. The flat list and the GUID lookup
 * are marked IgnoreDataMember, so serializers that honor that attribute skip them. The constructor
 * creates both empty, so they start non-null for the code that later fills them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
	public class PackageManifestEx
	{
		public Package[] SoundPackages
		{
			get;
			set;
		}
		public ConfigurationPackage[] ConfigurationPackages
		{
			get;
			set;
		}
		public Package[] ModelPackages
		{
			get;
			set;
		}
		public LiveryPackage[] LiveryPackages
		{
			get;
			set;
		}
		public Package[] SharedPackages
		{
			get;
			set;
		}
		[IgnoreDataMember]
		public List<Package> AllPackages
		{
			get;
			set;
		}
		[IgnoreDataMember]
		public Dictionary<Guid, Package> PackageDictionary
		{
			get;
			set;
		}
		public PackageManifestEx()
		{
			AllPackages = new List<Package>();
			PackageDictionary = new Dictionary<Guid, Package>();
		}
	}
}
