/*
 * SettingsContainer wraps a string-to-object property map for data-contract serialization.
 * InputSettings is registered as a known type, so it can appear among the object values. Settings
 * provides static Saving and Loaded events, static add, save and load entry points, and InputKey
 * to name the input entry.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Runtime.CompilerServices;

using Microsoft.Xna.Framework;

using Alvatec.Framework;
using ProtoBuf;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Core.Utils
{
    [DataContract]
    [KnownType(typeof(InputSettings))]
    public class SettingsContainer
    {
        Dictionary<string, object> properties;
        [DataMember]
        public Dictionary<string, object> Properties { set { properties = value; } }
    }

    public class Settings
    {
        public const string InputKey = "Input";

        public Settings()
        {
        }

        /// <summary>
        /// The empty delegates keep each invocation list non-null, so these events can be raised
        /// without a null check.
        /// </summary>
        public static event EventHandler Saving = delegate { };
        public static event EventHandler Loaded = delegate { };

        static SettingsContainer _container;

        public static void AddSetting(string key, object obj)
        {
        }

        public static void Save()
        {
        }

        public static void Load()
        {
        }
    }
}
