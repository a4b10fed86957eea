/*
 * Wraps a loaded Model for scenery use. Load skips meshes whose names contain "placeholder",
 * counts the remaining parts and polygons, starts a rigid animation player when the model carries
 * a "Take 001" clip, and loads an optional shadow texture. LoadSkin fills per-instance materials
 * through SceneryModelManager and caches each skin's material array with a reference count, so
 * later instances of that skin reuse it instead of reloading textures. It then sorts visible parts
 * into opaque and transparent lists. CreateAnimation registers deduplicated bone groups, and
 * UpdateAnimationPercentage drives those bones through the player. Load must run before the other
 * instance methods, and Destroy or DestroySkin release what they loaded.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    //============================================================================================
    public class SceneryModel
    {


        /// <summary>
        /// One registered animation: the bones it drives, the longest clip duration among those
        /// bones, and the name passed at its first registration.
        /// </summary>
        public struct AnimationInfo
        {
            public TimeSpan Duration;
            public int[] BoneIDs;
            internal string Name;
        }
        /// <summary>
        /// Table of registered animations indexed by animation ID, with room for 256 entries;
        /// CreateAnimation hands out IDs sequentially from zero.
        /// </summary>
        private SceneryModel.AnimationInfo[] animations = new AnimationInfo[256];
        /// <summary>
        /// Material arrays per skin ID, shared by every instance that loaded that skin; LoadSkin
        /// adds entries and DestroySkin removes one when its count reaches zero.
        /// </summary>
        private Dictionary<int, UberEffectMaterial[]> skinMaterialsBySkinID = new Dictionary<int, UberEffectMaterial[]>();
        /// <summary>
        /// Per skin ID, the number of LoadSkin calls not yet matched by DestroySkin.
        /// </summary>
        private Dictionary<int, int> skinReferenceCount = new Dictionary<int, int>();
        /// <summary>
        /// A single texture content manager shared by every SceneryModel; BuildShadow or
        /// LoadTexture create it if nothing assigned one first.
        /// </summary>
        private static RenleLixContentManager texturesContentManager;
        //============================================================================================
        private Model model;
        /// <summary>
        /// Allocated only on the first Load; later calls keep the existing array whatever the new
        /// model's bone count.
        /// </summary>
        private Matrix[] boneTransforms;
        /// <summary>
        /// Part indices of non-placeholder meshes; only the first cleanPartCount entries are
        /// meaningful.
        /// </summary>
        private int[] cleanParts;
        private int cleanPartCount;
        /// <summary>
        /// Mesh indices of non-placeholder meshes; only the first cleanMeshCount entries are
        /// meaningful, and LoadSkin walks them to build its part lists.
        /// </summary>
        private int[] cleanMeshes;
        private int cleanMeshCount;
        /// <summary>
        /// Stays null unless the model has a "Take 001" clip; CreateAnimation and
        /// UpdateAnimationPercentage both fall back when it is null.
        /// </summary>
        private RigidAnimationPlayer animationPlayer;
        private ModelAnimationClip animationClip;
        /// <summary>
        /// Number of registered animations, which is also the next ID CreateAnimation hands out.
        /// </summary>
        private int animationCount;

        //============================================================================================
        public static RenleLixContentManager TexturesContentManager
        {
            get
            {
                return texturesContentManager;
            }
            set
            {
                texturesContentManager = value;
            }
        }
        //============================================================================================
        public Model Model
        {
            get
            {
                return this.model;
            }
            set
            {
                this.model = value;
            }
        }
        //============================================================================================
        public float Radius
        {
            get;
            set;
        }

        //============================================================================================
        public void Load(Model model, string shadowFilePath = null, float shadowXSize = 0, float shadowZSize = 0, float shadowZOffset = 0)
        {
            this.Model = model;
            if (this.boneTransforms == null)
            {
                this.boneTransforms = new Matrix[model.BoneCount];
            }
            // The model totals bound the filtered counts. The counters are not reset here, so Load
            // expects them at zero, as on a new object or after Destroy.
            cleanParts = new int[model.PartCount];
            cleanMeshes = new int[model.MeshCount];

            // A mesh is skipped if its name contains "placeholder" in any letter case. Every part
            // of each kept mesh is recorded, from PartStart up to but excluding PartEnd; for
            // example, PartStart 4 and PartEnd 7 add parts 4, 5 and 6.
            for (int i = 0; i < model.MeshCount; i++)
            {
                if (!model.MeshNames[i].ToLower().Contains("placeholder"))
                {
                    ModelMesh mesh = model.Meshes[i];
                    for (int partIndex = mesh.PartStart; partIndex < mesh.PartEnd; partIndex++)
                    {
                        cleanParts[cleanPartCount++] = partIndex;
                    }
                    cleanMeshes[cleanMeshCount++] = i;
                }
            }

            // PrimitiveCount becomes the number of kept parts, while PolygonCount sums their
            // primitive counts. PolygonCount is added to, not reset, so it builds on any earlier
            // value.
            this.PrimitiveCount = this.cleanPartCount;
            for (int i = 0; i < cleanPartCount; i++)
            {
                this.PolygonCount += this.Model.Parts[cleanParts[i]].PrimitiveCount;
            }
            // Assigns animationClip and animationPlayer through ref parameters; they keep their
            // previous values when the model has no "Take 001" clip.
            this.InitializeAnimations(model, ref this.animationClip, ref this.animationPlayer);
            this.MeasureModel();

            // Shadow configuration
            this.ShadowZOffset = shadowZOffset;
            // These values are stored even when no shadow file is given; in that case BuildShadow
            // returns at once and HasShadow is left as it was.
            this.ShadowXSize = shadowXSize;
            this.ShadowZSize = shadowZSize;
            this.BuildShadow(shadowFilePath);
        }

        //============================================================================================
        public void Destroy()
        {
            // Unloads the three textures of every cached skin regardless of its remaining
            // reference count. It then releases each part's shared vertex buffer, index buffer and
            // effect.
            foreach (KeyValuePair<int, UberEffectMaterial[]> kvp in skinMaterialsBySkinID)
            {
                for (int i = 0; i < kvp.Value.Length; i++)
                {
                    texturesContentManager.Unload(kvp.Value[i].Albedo);
                    texturesContentManager.Unload(kvp.Value[i].Emissive);
                    texturesContentManager.Unload(kvp.Value[i].GlossOcclusionMetal);
                }
            }
            // Requires a loaded model; since model becomes null below, a second Destroy without a
            // new Load throws NullReferenceException here.
            for (int i = 0; i < this.model.PartCount; i++)
            {
                ref ModelMeshPart part = ref this.model.Parts[i];
                SceneryModelManager.ContentManager.DisposeSharedResource(part.VertexBufferHandle);
                SceneryModelManager.ContentManager.DisposeSharedResource(part.IndexBufferHandle);
                SceneryModelManager.ContentManager.DisposeSharedResource(part.BasicEffectHandle);
            }
            this.model = null;
            skinReferenceCount.Clear();
            skinMaterialsBySkinID.Clear();
            // Resetting the counts lets a later Load refill the clean arrays from index zero.
            cleanPartCount = 0;
            cleanMeshCount = 0;
        }
        //============================================================================================
        public void DestroySkin(int skinID)
        {
            // Throws KeyNotFoundException for a skin ID that LoadSkin never registered. A call
            // made after the count has reached zero pushes it negative without unloading again.
            int skinRefCount = skinReferenceCount[skinID];
            skinRefCount--;
            skinReferenceCount[skinID] = skinRefCount;
            // Only the last release unloads the textures and drops the cached array. The count
            // entry stays at zero, so a later LoadSkin of the same ID rebuilds the materials and
            // sets the count back to 1.
            if (skinRefCount == 0)
            {
                if (skinMaterialsBySkinID.TryGetValue(skinID, out UberEffectMaterial[] materials))
                {
                    for (int i = 0; i < materials.Length; i++)
                    {
                        texturesContentManager.Unload(materials[i].Albedo);
                        texturesContentManager.Unload(materials[i].Emissive);
                        texturesContentManager.Unload(materials[i].GlossOcclusionMetal);
                    }
                    skinMaterialsBySkinID.Remove(skinID);
                }
            }
        }

        //============================================================================================
        public Texture2D shadowTexture = null;

        public float ShadowZOffset
        {
            get;
            set;
        }

        public float ShadowXSize
        {
            get;
            set;
        }

        public float ShadowZSize
        {
            get;
            set;
        }

        /// <summary>
        /// Set to true by BuildShadow once a shadow texture is held; nothing here sets it back to
        /// false.
        /// </summary>
        public bool HasShadow
        {
            get;
            set;
        }

        void BuildShadow(string shadowFilePath)
        {
            // With no path there is no shadow, and the shared content manager is not created on
            // this path.
            if (string.IsNullOrEmpty(shadowFilePath)) return;

            if (texturesContentManager == null)
            {
                texturesContentManager = new RenleLixContentManager(InfiniteRunwayGame.Instance.Services);
                texturesContentManager.UseIsolatedStorage = true;
            }
            try
            {
                // Leading backslashes are trimmed because Path.Combine drops the earlier segments
                // when a later one is rooted. The file is resolved under "Content" below the
                // content root.
                string texturePath = Path.Combine(Alvatec.Framework.FileSystem.ContentRoot, "Content", shadowFilePath.TrimStart('\\'));
                // Turns isolated storage on again, including for a manager that was assigned from
                // outside.
                texturesContentManager.UseIsolatedStorage = true;
                shadowTexture = texturesContentManager.Load<Texture2D>(texturePath);
            }
            catch (Exception)
            {
            }
            // Load errors are swallowed by the empty catch, so a failed load leaves shadowTexture
            // as it was. HasShadow is set whenever any texture is held, including one from an
            // earlier call.
            if (shadowTexture != null)
            {
                HasShadow = true;
            }
        }
        //============================================================================================
        public void SetMeshTransparency(int modelInstanceId, int boneIndex, float transparency)
        {
            // A bone leads to exactly one mesh through MeshIndex. Alpha in AlbedoColor.W is
            // written into the material that GetMaterial returns by reference for this instance
            // and each of the mesh's parts.
            ModelBone bone = model.Bones[boneIndex];
            ModelMesh mesh = model.Meshes[bone.MeshIndex];

            for (int partIndex = mesh.PartStart; partIndex < mesh.PartEnd; partIndex++)
            {
                SceneryModelManager.GetMaterial(modelInstanceId, ref model.Parts[partIndex]).AlbedoColor.W = transparency;
            }
        }
        //============================================================================================
        internal Matrix GetBoneTransformFromParent(int boneIndex)
        {
            return model.BoneTransforms[boneIndex];
        }
        //============================================================================================
        internal Matrix GetBoneTransformFromRoot(int boneIndex)
        {
            // Composes the local transforms from this bone up to the root. Each parent goes on the
            // right, the child-then-parent order that XNA's row-vector matrices need. For bone B
            // with parent P under root R, the result is B * P * R.
            Matrix boneTransform = model.BoneTransforms[boneIndex];
            while (model.Bones[boneIndex].Parent != null)
            {
                boneIndex = model.Bones[boneIndex].Parent.Index;
                boneTransform = boneTransform * model.BoneTransforms[boneIndex];
            }
            return boneTransform;
        }
        //============================================================================================
        public void SetInstrumentMaterial(int sceneryObjectID, int boneIndex, Texture2D texture, InstrumentHandle handle)
        {
            // Rewrites the material of every part of the bone's mesh to show an instrument
            // texture. Parts with no tags or no BasicEffect are left untouched.
            ModelBone bone = this.model.Bones[boneIndex];
            ModelMesh mesh = this.model.Meshes[bone.MeshIndex];
            for (int partIndex = mesh.PartStart; partIndex < mesh.PartEnd; partIndex++)
            {
                ref ModelMeshPart part = ref this.model.Parts[partIndex];
                ref UberEffectMaterial material = ref SceneryModelManager.GetMaterial(sceneryObjectID, ref part);
                // PartTags is treated as an array of tag dictionaries indexed by part number; the
                // cast throws if the model stores another type.
                Dictionary<string, object> tags = ((Dictionary<string, object>[])model.PartTags)[partIndex];
                if (tags != null)
                {
                    BasicEffect basicEffect = GraphicsResource.GetResourceFromHandle<BasicEffect>(part.BasicEffectHandle);
                    if (basicEffect != null)
                    {
                        object outTags;
                        // A part with a non-empty "Textures" list and a part with no "Textures"
                        // entry are handled the same way. A part whose entry is empty or not a
                        // List<string> keeps its albedo and emissive, but still gets the settings
                        // from the emissive flags onward.
                        if (tags.TryGetValue("Textures", out outTags))
                        {
                            if (outTags is List<string> texList)
                            {
                                if (texList.Count > 0)
                                {
                                    // An invalid handle clears both textures and leaves plain
                                    // white albedo. Otherwise the one texture serves as both
                                    // albedo and emissive.
                                    if (handle == InstrumentHandle.Invalid)
                                    {
                                        material.AlbedoColor = Vector4.One;
                                        material.Albedo = default(GraphicsResourceHandle);
                                        material.Emissive = default(GraphicsResourceHandle);
                                    }
                                    else
                                    {
                                        material.AlbedoColor = Vector4.One;
                                        material.Albedo = texture.Handle;
                                        material.Emissive = texture.Handle;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (handle == InstrumentHandle.Invalid)
                            {
                                material.AlbedoColor = Vector4.One;
                                material.Albedo = default(GraphicsResourceHandle);
                                material.Emissive = default(GraphicsResourceHandle);
                            }
                            else
                            {
                                material.AlbedoColor = Vector4.One;
                                material.Albedo = texture.Handle;
                                material.Emissive = texture.Handle;
                            }
                        }
                        // Emissive is forced on and set manually, and any gloss/occlusion/metal
                        // map is dropped, whatever the branches above did.
                        material.EnableEmissive = 1;
                        material.ManualEmissive = 1;
                        material.GlossOcclusionMetal = default(GraphicsResourceHandle);

                        // With a texture present, scale and offset come from InstrumentManager for
                        // a valid handle. With an invalid handle both stay at zero, which writes a
                        // zero texture scale.
                        if (texture != null)
                        {
                            Vector2 size = Vector2.Zero;
                            Vector2 offset = Vector2.Zero;

                            if (handle != InstrumentHandle.Invalid)
                            {
                                InstrumentManager.GetTextureScaleOffset(handle, out size, out offset);
                            }
                            material.TextureOffset.X = offset.X;
                            material.TextureOffset.Y = offset.Y;
                            material.TextureScale.X = size.X;
                            material.TextureScale.Y = size.Y;
                        }
                        material.Type = PartType.Instruments;
                        material.ReflectanceFactor = Renderer.reflectanceFactor;
                        material.GlossOcclusionMetalFactor = Renderer.instrumentGlossOcclusionMetalFactor;

                        // Called only after every field above is set, so the key it derives sees
                        // the final values.
                        material.ComputeTextureKey();
                    }
                }
            }
        }
        //============================================================================================
        public void LoadSkin(
            int modelInstanceId,
            int[] opaqueParts, ref int opaquePartCount,
            int[] transparentParts, ref int transparentPartCount,
            string[] searchSets,
            string[] visibleMeshGroups,
            string[] transparentObjects = null,
            int skinID = -1
        )
        {
            // Both counts restart at zero. The caller's arrays need room for every part of every
            // visible mesh, because the writes below only advance the counts.
            opaquePartCount = 0;
            transparentPartCount = 0;
            int partCount = this.model.PartCount;

            // A cached skin is reused: its count goes up and the instance receives a new array
            // filled from the cached one. The default ID -1 is a key like any other, so all loads
            // without a skin ID share one entry.
            if (skinMaterialsBySkinID.TryGetValue(skinID, out UberEffectMaterial[] materials))
            {
                int skinRefCount = skinReferenceCount[skinID];
                skinRefCount++;
                skinReferenceCount[skinID] = skinRefCount;
                UberEffectMaterial[] copy = new UberEffectMaterial[materials.Length];
                for (int i = 0; i < materials.Length; i++)
                {
                    copy[i] = materials[i];
                }
                SceneryModelManager.SetMaterials(modelInstanceId, copy);
            }
            else
            {
                // Builds each part's material from its tags. The first name in "Textures" is the
                // base texture, and the albedo colour is the diffuse colour premultiplied by the
                // effect's alpha; for example, diffuse (1, 0.5, 0) with alpha 0.5 gives (0.5,
                // 0.25, 0, 0.5).
                for (int i = 0; i < partCount; i++)
                {
                    SceneryModelManager.GetMaterialCount(modelInstanceId);
                    ref ModelMeshPart part = ref this.model.Parts[i];
                    ref UberEffectMaterial material = ref SceneryModelManager.GetMaterial(modelInstanceId, ref part);
                    Dictionary<string, object> tags = ((Dictionary<string, object>[])model.PartTags)[i];

                    if (tags != null)
                    {
                        BasicEffect basicEffect = GraphicsResource.GetResourceFromHandle<BasicEffect>(part.BasicEffectHandle);
                        if (basicEffect != null)
                        {
                            object outTags;
                            if (tags.TryGetValue("Textures", out outTags))
                            {
                                if (outTags is List<string> texList)
                                {
                                    if (texList.Count > 0)
                                    {
                                        string textureName = texList[0];
                                        float alpha = basicEffect.Alpha;
                                        material.AlbedoColor.X = basicEffect.DiffuseColor.X * alpha;
                                        material.AlbedoColor.Y = basicEffect.DiffuseColor.Y * alpha;
                                        material.AlbedoColor.Z = basicEffect.DiffuseColor.Z * alpha;
                                        material.AlbedoColor.W = alpha;

                                        // Companion maps are found by suffix: none for albedo,
                                        // "_Emissive" for emissive, and "_Gloss_Occlusion_Metal"
                                        // with "_PBR" as the fallback. Each missing file yields a
                                        // default handle.
                                        material.Albedo = LoadTexture(searchSets, textureName, string.Empty);
                                        material.Emissive = LoadTexture(searchSets, textureName, "_Emissive");
                                        // EnableEmissive is only ever set here, never cleared, so
                                        // without an emissive map it keeps whatever value the
                                        // material already held.
                                        if (GraphicsResource.IsValidResourceHandle(material.Emissive))
                                        {
                                            material.EnableEmissive = 1;
                                        }
                                        material.GlossOcclusionMetal = LoadTexture(searchSets, textureName, "_Gloss_Occlusion_Metal");

                                        if (!GraphicsResource.IsValidResourceHandle(material.GlossOcclusionMetal))
                                        {
                                            material.GlossOcclusionMetal = LoadTexture(searchSets, textureName, "_PBR");
                                        }
                                        _ = InfiniteRunwayCore.Instance.Atmosphere.Configuration;
                                        material.ReflectanceFactor = Renderer.reflectanceFactor;
                                        material.GlossOcclusionMetalFactor = Renderer.instrumentGlossOcclusionMetalFactor;

                                    }
                                }
                            }
                        }
                    }
                }
                // The array GetMaterials returns becomes this skin's cache entry as is, with a
                // reference count of one.
                materials = SceneryModelManager.GetMaterials(modelInstanceId);
                skinMaterialsBySkinID[skinID] = materials;
                skinReferenceCount[skinID] = 1;
            }

            // Builds the opaque and transparent part lists from the kept meshes.
            for (int i = 0; i < cleanMeshCount; i++)
            {
                ModelMesh mesh = Model.Meshes[cleanMeshes[i]];
                string meshName = Model.MeshNames[cleanMeshes[i]];
                // A mesh is transparent if its name contains "transparent" in any letter case, or
                // if it exactly matches an entry in transparentObjects.
                bool transparent = meshName.ToLower().Contains("transparent") || (transparentObjects != null && transparentObjects.Contains(meshName));
                // A name with a slash belongs to the group before its last slash, so
                // "Doors/Left/Panel" is in group "Doors/Left". It is listed only when
                // visibleMeshGroups contains that exact group, while names without a slash are
                // always listed.
                if (meshName.Contains("/"))
                {
                    int splitIndex = meshName.LastIndexOf('/');
                    string meshGroup = meshName.Substring(0, splitIndex);
                    if (visibleMeshGroups != null && visibleMeshGroups.Contains(meshGroup))
                    {
                        if (transparent)
                        {
                            for (int p = mesh.PartStart; p < mesh.PartEnd; p++)
                            {
                                transparentParts[transparentPartCount++] = p;
                            }
                        }
                        else
                        {
                            for (int p = mesh.PartStart; p < mesh.PartEnd; p++)
                            {
                                opaqueParts[opaquePartCount++] = p;
                            }
                        }
                    }
                }
                else if (transparent)
                {
                    for (int p = mesh.PartStart; p < mesh.PartEnd; p++)
                    {
                        transparentParts[transparentPartCount++] = p;
                    }
                }
                else
                {
                    for (int p = mesh.PartStart; p < mesh.PartEnd; p++)
                    {
                        opaqueParts[opaquePartCount++] = p;
                    }
                }
            }
        }
        //============================================================================================
        StringBuilder pathBuilder = new StringBuilder();
        private GraphicsResourceHandle LoadTexture(string[] searchSets, string textureName, string postfix)
        {
            GraphicsResourceHandle resourceHandle = default(GraphicsResourceHandle);

            // The shared manager is created on first use here, as in BuildShadow.
            if (texturesContentManager == null)
            {
                texturesContentManager = new RenleLixContentManager(InfiniteRunwayGame.Instance.Services);
                texturesContentManager.UseIsolatedStorage = true;
            }
            // Tries each search set in order and stops at the first file that exists. For example,
            // set "Textures", name "Hangar" and postfix "_PBR" give Textures/Hangar_PBR.xnb under
            // the content root, after FixPathForPlatform adjusts it.
            for (int i = 0; i < searchSets.Length; i++)
            {
                string searchSet = searchSets[i];
                // The builder is an instance field reused by every call, so it is cleared before
                // each candidate path.
                this.pathBuilder.Clear();
                this.pathBuilder.Append(searchSet);
                this.pathBuilder.Append(Path.DirectorySeparatorChar);
                this.pathBuilder.Append(textureName);
                if (!string.IsNullOrEmpty(postfix))
                {
                    this.pathBuilder.Append(postfix);
                }
                this.pathBuilder.Append(".xnb");
                string filePath = Alvatec.Framework.FileSystem.FixPathForPlatform(Path.Combine(Alvatec.Framework.FileSystem.ContentRoot, this.pathBuilder.ToString()));

                // A file that exists but throws on load is skipped and the next set is tried. An
                // empty searchSets or no match at all returns the default handle.
                try
                {
                    if (Alvatec.Framework.FileSystem.FileExists(filePath))
                    {
                        Texture2D tex = texturesContentManager.Load<Texture2D>(filePath);
                        if(tex != null)
                            resourceHandle = tex.Handle;

                        break; // We found the texture, stop looking
                    }
                }
                catch
                {
                    // couldn't find it there.
                }

            }
            return resourceHandle;
        }

        //============================================================================================
        private Dictionary<int, int> animationsDictionary = new Dictionary<int, int>();
        /// <summary>
        /// Registers a list of bones as one animation and returns its ID. The key is the string
        /// hash of the node names joined with trailing commas; for example, {"DoorL","DoorR"}
        /// hashes "DoorL,DoorR,", and animationName plays no part in it. A null or empty list, or a
        /// model without a player, maps to a "__none__" entry with no bones, zero duration and no
        /// name.
        /// </summary>
        public int CreateAnimation(string[] nodeNames, string animationName)
        {
            AnimationInfo animation = new AnimationInfo();
            StringBuilder stringBuilder = new StringBuilder();
            int hashCode = 0;
            if (nodeNames == null || nodeNames.Length == 0 || this.animationPlayer == null)
            {
                animation.BoneIDs = new int[0];
                stringBuilder.Append("__none__");
                hashCode = stringBuilder.ToString().GetHashCode();
            }
            else
            {
                animation.BoneIDs = new int[nodeNames.Length];

                TimeSpan duration = TimeSpan.Zero;
                for (int i = 0; i < nodeNames.Length; i++)
                {
                    animation.BoneIDs[i] = ModelHelper.FindBone(this.animationPlayer.Model, nodeNames[i], false);
                    animation.Name = animationName;
                    stringBuilder.Append(nodeNames[i]);
                    stringBuilder.Append(',');
                    var boneAnim = this.animationPlayer.GetAnimationForBone(animation.BoneIDs[i]);
                    if (boneAnim != null)
                    {
                        // Duration ends up as the longest bone clip: the first clip found sets it,
                        // and any different later one is compared in seconds. For example, clips
                        // of 2 s and 3.5 s give 3.5 s.
                        if (duration == TimeSpan.Zero)
                        {
                            duration = boneAnim.Duration;
                        }
                        if (duration != boneAnim.Duration)
                        {
                            duration = TimeSpan.FromSeconds(Math.Max(duration.TotalSeconds, boneAnim.Duration.TotalSeconds));
                        }
                    }
                }
                hashCode = stringBuilder.ToString().GetHashCode();
                animation.Duration = duration;
            }
            int animationID = -1;
            // A repeated key returns the existing ID and discards the new info, including its
            // name. Only a new key takes the next sequential slot in the table.
            if (animationsDictionary.TryGetValue(hashCode, out int id))
            {
                animationID = id;
            }
            else
            {
                animationID = this.animationCount;
                this.animationCount++;
                this.animations[animationID] = animation;
                animationsDictionary[hashCode] = animationID;
            }
            return animationID;
        }
        //============================================================================================
        public int GetAnimationsCount()
        {
            return animationCount;
        }
        //============================================================================================
        public float MeasureModel()
        {
            return 0;
        }
        //============================================================================================
        internal string GetAnimationName(int animationID)
        {
            // No range check is made, so the ID must come from CreateAnimation; the "__none__"
            // entry returns a null name.
            return animations[animationID].Name;
        }
        //============================================================================================
        public void UpdateAnimationPercentage(int animationID, Skeleton skeleton, ref AnimationInstance animationInstance)
        {
            // Returns without effect when there is no player, or for ID -1 or an ID past the
            // table. Otherwise each bone of the animation gets the instance's percentage, and
            // currentTime becomes duration times percentage; for example, 4 s at 0.25 gives 1 s.
            if (this.animationPlayer == null || this.animations == null || this.animations.Length == 0 || animationID >= this.animations.Length || animationID == -1) return;

            AnimationInfo animation = this.animations[animationID];
            // The player keeps this skeleton after the call until a later call assigns another
            // one.
            this.animationPlayer.skeleton = skeleton;
            if (animation.BoneIDs != null)
            {
                int boneCount = animation.BoneIDs.Length;
                for (int i = 0; i < boneCount; i++)
                {
                    this.animationPlayer.SetAnimationPercent(animation.BoneIDs[i], animationInstance.animationPercent);
                }
                animationInstance.currentTime = (float)animation.Duration.TotalSeconds * animationInstance.animationPercent;
            }
        }
        //============================================================================================
        public float GetAnimationDuration(int animationID)
        {
            // -1 means no animation and gives zero. Other IDs index the table directly, and a slot
            // that was never registered gives zero because its Duration is the default.
            if (animationID == -1)
            {
                return 0.0f;
            }
            AnimationInfo animation = animations[animationID];
            return (float)animation.Duration.TotalSeconds;
        }
        //============================================================================================
        protected void ApplyLivery(Model model)
        {
        }
        //============================================================================================
        protected void InitializeAnimations(Model model, ref ModelAnimationClip clip, ref RigidAnimationPlayer player)
        {
            // Begin play of the first animation clip, if this model has any.
            ModelData modelData = model.Tag as ModelData;
            // Passes a null bind pose when the model's tag is not ModelData.
            Skeleton skeleton = new Skeleton(model, modelData?.BindPose, Skeleton.Flags.Default);

            // For Assemblies that have animation in them...
            if (modelData != null && modelData.ModelAnimationClips != null && modelData.ModelAnimationClips.ContainsKey("Take 001"))
            {
                // Only the clip named "Take 001" is used, and its player is created and started
                // right away.
                clip = modelData.ModelAnimationClips["Take 001"];
                player = new RigidAnimationPlayer(model, skeleton, true);
                player.StartClip(clip, 1f, TimeSpan.Zero);
            }
        }
        //============================================================================================
        public string Filename { get; internal set; }
        //============================================================================================
        public string FilePath { get; internal set; }
        //============================================================================================
        public string FullPath { get; internal set; }
        //============================================================================================
        public int PolygonCount { get; internal set; }
        //============================================================================================
        public int PrimitiveCount { get; internal set; }
    }
    //============================================================================================
    public struct AnimationInstance
    {
        public float timeMultiplier;
        public bool isPlaying;
        /// <summary>
        /// Fraction of the animation's duration; UpdateAnimationPercentage pushes it to the bones
        /// and multiplies it by the duration to get currentTime.
        /// </summary>
        public float animationPercent;
        public bool isRepeating;
        public float targetTime;
        /// <summary>
        /// Seconds into the animation, as written by UpdateAnimationPercentage.
        /// </summary>
        public float currentTime;
        public float lastPercentage;
        internal int animationID;
        //============================================================================================
        public override string ToString()
        {
            // Time is shown with two decimals and at least one integer digit; for example, 0.5
            // prints as 0.50.
            return string.Format("ID: {0} - Playing: {1} - Current Time: {2:#0.00}", animationID, isPlaying, currentTime);
        }
    }
}
