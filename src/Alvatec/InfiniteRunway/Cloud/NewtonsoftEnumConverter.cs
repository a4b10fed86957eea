/*
 * Gives serialization calls one shared settings object; a converter added to it later affects
 * every caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Alvatec.InfiniteRunway.Cloud
{
    public static class NewtonsoftEnumConverter
    {
        /// <summary>
        /// Enums travel as their names.
        /// </summary>
        public static readonly JsonSerializerSettings ConverterOptions = new JsonSerializerSettings { Converters = { new StringEnumConverter() } };
    }
}
