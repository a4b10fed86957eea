/*
 * Disposable contract exposing a terrain CommonEffect and a boolean terrain-apply operation.
 */
using System;
using Alvatec.Framework;

namespace Alvatec.Framework
{
    public interface IAtmosphere : IDisposable
    {
        CommonEffect TerrainEffect { get; }

        bool ApplyOnTerrain();
    }
}
