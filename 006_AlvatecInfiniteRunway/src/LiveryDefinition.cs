using System;

using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Ui.Metal;

namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Model of one livery built from a livery package; reference setters reject null, except
    /// Description.
    /// </summary>
    public class LiveryDefinition {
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
            set {
                this.package = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        public LiveryDefinition() {
        }

        public LiveryDefinition(LiveryPackage livery) {
            // Package is set first because every other value is copied from it.
            this.Package = livery;
            this.ID = this.package.ID;
            this.Name = this.package.Name;
            this.Description = this.package.Description;
            this.IsDefault = this.package.IsDefault;
            this.IsProOnly = this.package.IsProOnly;
            this.TexturePrefix = this.package.TexturePrefix;
            // The package's arrays are stored as given, so later changes through those arrays show
            // up here.
            this.VisibleGroups = this.package.VisibleGroups;
            this.VariationPrefix = this.package.VariationPrefix;
            this.AnimationGroups = this.package.AnimationGroups;
            this.AerialRefueling = this.package.AerialRefueling;
            this.AerialRefuelingTanker = this.package.AerialRefuelingTanker;
        }

        public Guid ID { set; get; }
        public string Name {
            set {
                this.name = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string Description {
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
            set {
                this.isDefault = value;
            }
        }
        public bool IsProOnly {
            set {
                this.proOnly = value;
            }
        }
        public string TexturePrefix {
            set {
                this.texturePrefix = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string[] VisibleGroups {
            set {
                this.visibleGroups = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string VariationPrefix {
            set {
                this.variationPrefix = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string[] AnimationGroups {
            set {
                this.animationGroups = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public bool AerialRefueling {
            set {
                this.aerialRefueling = value;
            }
        }
        public bool AerialRefuelingTanker {
            set {
                this.aerialRefuelingTanker = value;
            }
        }
    }
}
