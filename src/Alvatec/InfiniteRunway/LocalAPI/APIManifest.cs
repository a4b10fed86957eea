/*
 * Holds the runways as a list that starts empty and is never replaced.
 */
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.LocalAPI
{
    public class APIManifest
    {
        public List<Runway> Runways { get; } = new List<Runway>();
    }
}
