/*
 * Groups manifest packages by kind into sound, configuration, model, livery and shared arrays.
 * Beside these it keeps a combined package list and a Guid-keyed package lookup.
 */
#pragma warning disable 1591 // Xml comment warning disable
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway
{
    public class PackageManifestEx
    {
        Package[] m_SoundPackages;
        ConfigurationPackage[] m_ConfigurationPackages;
        Package[] m_ModelPackages;
        LiveryPackage[] m_LiveryPackages;
        Package[] m_SharedPackages;

        public Package[] SoundPackages { set { } }
        
        public ConfigurationPackage[] ConfigurationPackages { set { } }
        
        public Package[] ModelPackages { set { } }
        
        public LiveryPackage[] LiveryPackages { set { } }

        public Package[] SharedPackages { set { } }

        List<Package> m_AllPackages;

        /// <summary>
        /// IgnoreDataMember leaves this list, and the dictionary below, out of data-contract
        /// serialization, so neither is read from or written to a serialized manifest.
        /// </summary>
        [IgnoreDataMember]
        public List<Package> AllPackages { set { } }

        Dictionary<Guid, Package> m_PackageDictionary;

        [IgnoreDataMember]
        public Dictionary<Guid, Package> PackageDictionary { set { m_PackageDictionary = value; } }

    }
}
