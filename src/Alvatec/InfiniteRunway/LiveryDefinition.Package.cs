/*
 * Creates a livery definition from its package by copying the identity, flags, texture and
 * variation prefixes, visible and animation groups, and aerial refuelling settings.
 */
using System;

using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A livery built from its livery package.
    /// </summary>
    public partial class LiveryDefinition
    {
        public LiveryDefinition(LiveryPackage livery) {
            // Every following line reads this.package, so the Package assignment has to come
            // first.
            this.Package = livery;
            this.ID = this.package.ID;
            this.Name = this.package.Name;
            this.Description = this.package.Description;
            this.IsDefault = this.package.IsDefault;
            this.IsProOnly = this.package.IsProOnly;
            this.TexturePrefix = this.package.TexturePrefix;
            this.VisibleGroups = this.package.VisibleGroups;
            this.VariationPrefix = this.package.VariationPrefix;
            this.AnimationGroups = this.package.AnimationGroups;
            this.AerialRefueling = this.package.AerialRefueling;
            this.AerialRefuelingTanker = this.package.AerialRefuelingTanker;
        }
    }
}
