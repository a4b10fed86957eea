/*
 * Describes one livery: its package, name, texture and variation prefixes, visible and animation
 * group names, and flags for default, pro-only and aerial-refueling roles. Values arrive only
 * through property setters after the empty constructor. Until a setter runs, its reference field
 * is null. Description is the one string that accepts null, but it stores null as the empty
 * string, so its getter returns null only before the property is first assigned.
 */
using System;

using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Model of one livery built from a livery package; reference setters reject null, except
    /// Description.
    /// </summary>
    public partial class LiveryDefinition {
        private LiveryPackage package;
        private string name;
        private string description;
        private bool isDefault;
        private bool proOnly;
        private string texturePrefix;
        private string[] visibleGroups;
        private string variationPrefix;
        private string[] animationGroups;
        private bool aerialRefueling;
        private bool aerialRefuelingTanker;

        public LiveryPackage Package {
            get {
                return this.package;
            }
            set {
                this.package = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        /// <summary>
        /// Leaves ID as Guid.Empty, Index as 0, every flag false and every reference field null.
        /// </summary>
        public LiveryDefinition() {
        }

        public Guid ID { set; get; }
        /// <summary>
        /// Accepts any int, including negative values. Nothing in this class checks it against
        /// other liveries.
        /// </summary>
        public int Index { get; set; }
        public string Name {
            get {
                return this.name;
            }
            set {
                this.name = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string Description {
            get {
                return this.description;
            }
            set {
                // Null and empty descriptions both become the empty string, so a livery never
                // rejects a missing description.
                if (string.IsNullOrEmpty(value))
                    this.description = string.Empty;
                else
                    this.description = value;
            }
        }
        public bool IsDefault {
            get {
                return this.isDefault;
            }
            set {
                this.isDefault = value;
            }
        }
        public bool IsProOnly {
            get {
                return this.proOnly;
            }
            set {
                this.proOnly = value;
            }
        }
        public string TexturePrefix {
            get {
                return this.texturePrefix;
            }
            set {
                this.texturePrefix = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        /// <summary>
        /// Stores the array reference without copying it, so a caller that later edits the array's
        /// elements changes this livery's groups too. AnimationGroups below works the same way.
        /// </summary>
        public string[] VisibleGroups {
            get {
                return this.visibleGroups;
            }
            set {
                this.visibleGroups = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string VariationPrefix {
            get {
                return this.variationPrefix;
            }
            set {
                this.variationPrefix = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string[] AnimationGroups {
            get {
                return this.animationGroups;
            }
            set {
                this.animationGroups = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public bool AerialRefueling {
            get {
                return this.aerialRefueling;
            }
            set {
                this.aerialRefueling = value;
            }
        }
        /// <summary>
        /// AerialRefueling and AerialRefuelingTanker are independent flags, and nothing here stops
        /// both from being true at once.
        /// </summary>
        public bool AerialRefuelingTanker {
            get {
                return this.aerialRefuelingTanker;
            }
            set {
                this.aerialRefuelingTanker = value;
            }
        }
    }
}
