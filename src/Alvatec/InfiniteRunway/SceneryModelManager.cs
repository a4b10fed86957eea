using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;


namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Every pool, queue and per-frame array below is static, so all callers share one set of
    /// models and instances, and instance ids from Create are the only handles callers hold.
    /// </summary>
    public static class SceneryModelManager
    {
        /// <summary>
        /// Each instance keeps its parts in partTypeCount lists. The indices 0 and 1 are also cast
        /// to Renderer.Type in Update, so they must stay in step with the renderer's opaque and
        /// transparent values.
        /// </summary>
        private const int partTypeCount = 2;
        private const int opaquePartType = 0;
        private const int transparentPartType = 1;

        public static int count = 0;
        /// <summary>
        /// Null until the first Create that has to load a new model file, and null again after
        /// ClearAll disposes it.
        /// </summary>
        public static RenleLixContentManager ContentManager => contentManager;
        private static RenleLixContentManager contentManager;

        /// <summary>
        /// Used as a set keyed by the loaded Model object; the bool value is always true. Entries
        /// are removed in Destroy and ClearAll, so a model loaded again has its index buffers
        /// rebuilt again.
        /// </summary>
        private static Dictionary<Model, bool> rebuilt = new Dictionary<Model, bool>();
        
        /// <summary>
        /// Model slots: an index rented here addresses both models and modelReferenceCounts, so the
        /// three are sized together at 1024.
        /// </summary>
        private static IndexPool modelIndexPool = new IndexPool(1024);
        private static SceneryModel[] models = new SceneryModel[1024];
        private static int[] modelReferenceCounts = new int[1024];
        
        /// <summary>
        /// Instance slots: the id Create returns is rented here and addresses modelInstances;
        /// Destroy returns it to the pool for reuse.
        /// </summary>
        private static IndexPool modelInstanceIndexPool = new IndexPool(65535);
        private static ModelInstanceData[] modelInstances = new ModelInstanceData[65535];

        /// <summary>
        /// Maps the platform-fixed model path, without content root or extension, to the slot of
        /// the model loaded for it. Only models that are loaded and not yet released have an entry.
        /// </summary>
        private static Dictionary<string, int> modelPathToModelIndexMap = new Dictionary<string, int>();


        /// <summary>
        /// Kept by value in modelInstances, so every method takes a ref to the array element;
        /// working on a copy would drop the changes.
        /// </summary>
        private struct ModelInstanceData
        {
            /// <summary>
            /// Slot in models of the shared SceneryModel this instance draws.
            /// </summary>
            public int ModelIndex;
            /// <summary>
            /// Per-instance skeleton; its AbsoluteTransforms feed both the bounding box and the
            /// per-part mesh-to-world matrices in Update.
            /// </summary>
            public Skeleton skeleton;
            /// <summary>
            /// May be longer than materialCount; GetMaterial grows it on demand and hands out
            /// references into it.
            /// </summary>
            public UberEffectMaterial[] materials;
            public int materialCount;
            /// <summary>
            /// Indexed by animation id; CreateAnimation can lengthen it, while instances created
            /// earlier keep their shorter arrays.
            /// </summary>
            public AnimationInstance[] AnimationInstances;
            /// <summary>
            /// parts[partType] holds indices into Model.Parts and partCounts[partType] says how
            /// many are valid. visibleParts and visiblePartCounts hold the subset that is drawn,
            /// rebuilt by HideMeshes and ShowMeshes.
            /// </summary>
            public int[][] parts;
            public int[] partCounts;
            public int[][] visibleParts;
            public int[] visiblePartCounts;
            /// <summary>
            /// Kept so Destroy can hand it back to the shared model's DestroySkin.
            /// </summary>
            public int SkinID;
            /// <summary>
            /// Model-space box under the current pose, written by UpdateBoundingBox and copied into
            /// each submission by Submit.
            /// </summary>
            public BoundingBox BoundingBox;
            /// <summary>
            /// Stored as 0 or 1 and copied into every UberCall for this instance's parts.
            /// </summary>
            public byte NonUniformScale;
        }



        /// <summary>
        /// Returns a new instance id, or -1 when the model's .xnb file does not exist. Models are
        /// shared per platform-fixed path and reference-counted; each instance gets its own
        /// skeleton and animation state.
        /// </summary>
        public static int Create(ModelInfo modelInfo, bool nonUniformScacle = false)
        {
            SceneryModel model;
            //Retrieve Model from active Dictionary if exists
            string filename = FileSystem.FixPathForPlatform(modelInfo.ModelPath);
            int modelIndex;
            // When the path is already mapped, the file check, loading and animation setup are
            // skipped, and the new instance shares the loaded model.
            if (!modelPathToModelIndexMap.TryGetValue(filename, out modelIndex))
            {
                //Create new model if doesn't exist
                string fullPath = FileSystem.FixPathForPlatform(FileSystem.ContentRoot + @"\Content\" + modelInfo.ModelPath + ".xnb"); 
                // Returns before any slot is rented, so a missing file leaves every pool and map
                // untouched.
                if (File.Exists(fullPath) != true)
                {
                    return -1;
                }
                // Created lazily on the first load, and created again after ClearAll has disposed
                // it.
                if (contentManager == null)
                {
                    contentManager = new RenleLixContentManager(InfiniteRunwayGame.Instance.Services);
                    contentManager.UseIsolatedStorage = true;
                }
                // Loaded by the full on-disk path, the same string later passed to Unload in
                // Destroy.
                Model model2 = contentManager.Load<Model>(fullPath);
                // The content manager can hand back a cached Model. The rebuilt set makes sure
                // index buffers are rebuilt only once for each loaded Model object.
                if (!rebuilt.ContainsKey(model2))
                {
                    model2.RebuildIndexBuffers();
                    rebuilt[model2] = true;
                }

                // FullPath is kept for Unload and Filename for removal from the path map when the
                // last instance goes.
                model = new SceneryModel();
                model.FullPath = fullPath;
                model.Filename = filename;
                model.FilePath = System.IO.Path.GetDirectoryName(filename);
                // The shadow size, offset and texture path given here are stored on the shared
                // model, so every instance of the model casts the same shadow.
                model.Load(model2, modelInfo.ShadowFilePath, modelInfo.ShadowXSize, modelInfo.ShadowZSize, modelInfo.ShadowZOffset);

                // Animations listed in ModelInfo are registered once, on first load. A later
                // Create for the same path ignores its own Animations list and reuses what the
                // model already has.
                if(modelInfo.Animations != null)
                {
                    for(int i=0; i < modelInfo.Animations.Length; i++)
                    {
                        model.CreateAnimation(modelInfo.Animations[i].Nodes, modelInfo.Animations[i].Name);
                    }
                }

                // The model slot is rented only after loading completes, so an exception during
                // loading leaves the pool as it was.
                modelIndex = modelIndexPool.Rent();
                models[modelIndex] = model;
                // The count starts at 0 here and is raised below for every instance, including the
                // first one.
                modelReferenceCounts[modelIndex] = 0;
                // From here on a Create with the same path takes the fast path above.
                modelPathToModelIndexMap[filename] = modelIndex;
            }

            // Both the new-model and the cached path continue from here with the shared model in
            // hand.
            model = models[modelIndex];
            ModelData tag = (model.Model.Tag as ModelData);
            // A fresh skeleton for each instance, built from the shared Model. When Tag is not
            // ModelData, the null-conditional passes a null bind pose.
            var skeleton = new Skeleton(model.Model, tag?.BindPose, Skeleton.Flags.Transparent | Skeleton.Flags.Visible);

            // One AnimationInstance per animation the model has right now, with its id equal to
            // its array index and speed 1. For example, a model with 3 animations gives ids 0, 1
            // and 2.
            int numAnims = model.GetAnimationsCount();
            AnimationInstance[] animationInstances = new AnimationInstance[numAnims];
            for(int i=0; i<numAnims; i++)
            {
                animationInstances[i] = new AnimationInstance();
                animationInstances[i].timeMultiplier = 1f;
                animationInstances[i].animationID = i;
            }

            // Instance id rented last, so it is only taken once the model slot and skeleton exist.
            int returnValue = modelInstanceIndexPool.Rent();
            // Parts, materials and skin stay unset until LoadSkin. Until then the render loop
            // skips the instance because visibleParts is null.
            modelInstances[returnValue] = new ModelInstanceData() { ModelIndex = modelIndex, skeleton = skeleton, AnimationInstances = animationInstances, NonUniformScale = (byte)(nonUniformScacle ? 1 : 0) };
            // First box comes from the fresh skeleton; it is only recomputed when UpdateAnimations
            // processes this instance.
            UpdateBoundingBox(ref modelInstances[returnValue]);
            // Atomic increment, so with the count reset to 0 above the first instance leaves it at
            // 1, the second at 2, and so on.
            Interlocked.Increment(ref modelReferenceCounts[modelIndex]);
            return returnValue;
        }
        /// <summary>
        /// Disposes the content manager and forgets the path map and the rebuilt set. The models
        /// array, reference counts and instance slots are left as they are, so a later Create for
        /// the same path loads a new model into a new slot.
        /// </summary>
        public static void ClearAll()
        {
            if (contentManager != null)
            {
                contentManager.Dispose();
                contentManager = null;
            }
            modelPathToModelIndexMap.Clear();
            rebuilt.Clear();
        }

        /// <summary>
        /// Frees an instance slot. When the last instance of a model goes, the model is unloaded
        /// from the content manager and removed from the path map and the rebuilt set, so a later
        /// Create loads it again.
        /// </summary>
        public static void Destroy(int modelInstanceIndex)
        {
            // The model slot is read before anything is cleared, because the slot reset at the end
            // wipes ModelIndex.
            int modelIndex = modelInstances[modelInstanceIndex].ModelIndex;
            
            // Atomic decrement; only the call that takes the count to zero tears the model down.
            if (Interlocked.Decrement(ref modelReferenceCounts[modelIndex]) == 0)
            {
                SceneryModel model = models[modelIndex];
                int mappedIndex;
                // Unload and map removal happen only when the map still points at this slot. After
                // ClearAll, or when another load has taken the path, the entry belongs to a
                // different model and is left alone.
                if (modelPathToModelIndexMap.TryGetValue(model.Filename, out mappedIndex) && mappedIndex == modelIndex)
                {
                    // Releases the loaded asset by the same full path used to load it in Create.
                    contentManager.Unload(model.FullPath);
                    modelPathToModelIndexMap.Remove(model.Filename);
                }
                // Forgetting the Model here makes a later load of the same file rebuild its index
                // buffers again.
                rebuilt.Remove(model.Model);
                model.Destroy();
                models[modelIndex] = null;
                // The model slot goes back to the pool only after the array entry is nulled, so a
                // reused slot never sees the old model.
                modelIndexPool.Return(modelIndex);
            }
            else
            {
                // When other instances still use the model, only this instance's skin is released
                // on the shared model, using the SkinID stored by LoadSkin.
                var model = models[modelIndex];
                var instanceData = modelInstances[modelInstanceIndex];
                model.DestroySkin(instanceData.SkinID);
            }

            modelInstances[modelInstanceIndex].skeleton = null;
            modelInstances[modelInstanceIndex].AnimationInstances = null;
            // The slot is reset to default data before it goes back to the pool, so a reused id
            // never sees old parts or materials.
            modelInstances[modelInstanceIndex] = new ModelInstanceData();
            // The id returns to the pool last; handing it out earlier would let Create fill a slot
            // that is about to be reset.
            modelInstanceIndexPool.Return(modelInstanceIndex);
        }

        /// <summary>
        /// Rebuilds the visible list from the full part list. Parts whose bone is in bonesList are
        /// dropped, and a null list hides every part. Each call starts from all parts, so hidden
        /// sets do not add up across calls.
        /// </summary>
        public static void HideMeshes(int modelInstanceId, List<int> bonesList)
        {
            // Needs LoadSkin to have run, since parts, partCounts and the visible arrays are null
            // until then.
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref SceneryModel sceneryModel = ref models[modelInstanceData.ModelIndex];

            for (int partType = 0; partType < partTypeCount; partType++)
            {
                // The visible count restarts at 0 for each part type, and survivors are written
                // back from index 0.
                modelInstanceData.visiblePartCounts[partType] = 0;

                // Walks the full part list, not the current visible list, which is why earlier
                // hides do not persist.
                int partCount = modelInstanceData.partCounts[partType];
                for (int i = 0; i < partCount; i++)
                {
                    int partIndex = modelInstanceData.parts[partType][i];

                    // A part is matched by the bone it hangs from, so every part under a listed
                    // bone is dropped together.
                    int bone_index = sceneryModel.Model.Parts[partIndex].BoneIndex;
                    bool doHide = false;
                    // A null list means hide every part; an empty list hides none, because the
                    // inner loop never matches.
                    if (bonesList == null)
                    {
                        doHide = true;
                    }
                    else
                    {
                        // Linear scan of bonesList for each part, so the cost is parts times
                        // listed bones.
                        for (int j = 0; j < bonesList.Count; j++)
                        {
                            if (bone_index == bonesList[j])
                            {
                                doHide = true;
                                break;
                            }
                        }
                    }

                    if (!doHide)
                    {
                        // Kept parts are packed in their original order. For example, parts
                        // {4,7,9} with bone 7's part hidden give visible {4,9} and a count of 2.
                        modelInstanceData.visibleParts[partType][modelInstanceData.visiblePartCounts[partType]++] = partIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Makes every part of both types visible again, undoing HideMeshes. Needs LoadSkin to have
        /// run first, since the arrays are null before that.
        /// </summary>
        public static void ShowMeshes(int modelInstanceId)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            for (int partType = 0; partType < partTypeCount; partType++)
            {
                var partCount = modelInstanceData.partCounts[partType];
                modelInstanceData.visiblePartCounts[partType] = partCount;
                // Copies only the first partCount entries; anything beyond them in visibleParts is
                // left over but ignored, because the count limits every reader.
                System.Array.Copy(modelInstanceData.parts[partType], modelInstanceData.visibleParts[partType], partCount);
            }
        }

        /// <summary>
        /// Allocates per-instance part lists sized to the model's part count for each part type.
        /// The model fills the opaque and transparent lists and their counts, then every part is
        /// made visible.
        /// </summary>
        internal static void LoadSkin(int modelInstanceId, string[] searchPaths, string[] visibleMeshGroups, string[] transparentObjects, int skinID = -1, object tag = null)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            {
                // Both lists are sized to the model's total part count, so either one can hold
                // every part, whatever split the model chooses.
                var partCountInModel = sceneryModel.Model.PartCount;
                modelInstanceData.visibleParts = new int[partTypeCount][];
                modelInstanceData.visiblePartCounts = new int[partTypeCount];
                modelInstanceData.parts = new int[partTypeCount][];
                modelInstanceData.partCounts = new int[partTypeCount];
                for (int i = 0; i < partTypeCount; i++)
                {
                    modelInstanceData.visibleParts[i] = new int[partCountInModel];
                    modelInstanceData.visiblePartCounts[i] = 0;
                    modelInstanceData.parts[i] = new int[partCountInModel];
                    modelInstanceData.partCounts[i] = 0;
                }
                // Stored before the model call so Destroy can later release this skin.
                modelInstanceData.SkinID = skinID;

                // The model writes part indices into the opaque and transparent arrays and raises
                // the two counts through the refs, so the counts land directly in this instance's
                // arrays.
                sceneryModel.LoadSkin (modelInstanceId,
                modelInstanceData.parts[opaquePartType], ref modelInstanceData.partCounts[opaquePartType],
                modelInstanceData.parts[transparentPartType], ref modelInstanceData.partCounts[transparentPartType],
                searchPaths, visibleMeshGroups, transparentObjects, skinID
                );

                // Every part starts visible, so any earlier HideMeshes on this instance is undone
                // by loading a skin.
                ShowMeshes(modelInstanceId);
            }
        }

        /// <summary>
        /// Forwards to the model along with the instance id, so the material is set for this
        /// instance only.
        /// </summary>
        internal static void SetInstrumentMaterial(
            int modelInstanceId,
            int boneIndex,
            Texture2D texture,
            InstrumentHandle handle)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            // Only the model index comes from the instance; the instance id is passed on so the
            // model can tell instances apart.
            sceneryModel.SetInstrumentMaterial(modelInstanceId, boneIndex, texture, handle);
        }

        /// <summary>
        /// Looks the bone up by name on the shared model, so every instance of one model gets the
        /// same index for the same name.
        /// </summary>
        public static int GetBoneIndex(int modelInstanceId, string name)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            return ModelHelper.FindBone(sceneryModel.Model, name, true);
        }

        /// <summary>
        /// Forwards to the shared model with the instance id, the same way SetInstrumentMaterial
        /// does.
        /// </summary>
        public static void SetMeshTransparency(int modelInstanceId, int boneIndex, float transparency)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            sceneryModel.SetMeshTransparency(modelInstanceId, boneIndex, transparency);
        }

        /// <summary>
        /// Answered by the shared SceneryModel from a bone index; only the model index is taken
        /// from the instance.
        /// </summary>
        internal static Matrix GetBoneTransformFromParent(
          int modelInstanceId,
          int boneIndex)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            return sceneryModel.GetBoneTransformFromParent(boneIndex);
        }

        /// <summary>
        /// Same as GetBoneTransformFromParent, but the model returns the bone's transform relative
        /// to the root.
        /// </summary>
        internal static Matrix GetBoneTransformFromRoot(int modelInstanceId, int boneIndex)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            return sceneryModel.GetBoneTransformFromRoot(boneIndex);
        }
        /// <summary>
        /// Unlike the two methods above, reads this instance's own skeleton, so it reflects the
        /// instance's pose rather than the shared model.
        /// </summary>
        internal static Matrix GetNodeAbsoluteTransform(int modelInstanceId, int boneIndex)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            return modelInstanceData.skeleton.AbsoluteTransforms[boneIndex];
        }

        /// <summary>
        /// Marks the instance dirty so UpdateAnimations refreshes its skeleton and bounding box.
        /// </summary>
        public static void SetNodeTransform(int modelInstanceId, int boneIndex, ref Matrix transform)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            // The skeleton is changed at once, but its absolute transforms and the bounding box
            // are only refreshed when UpdateAnimations walks the updated list.
            modelInstanceData.skeleton.SetTransform(boneIndex, ref transform);
            // The id is appended only when there is room and it is not already among the first
            // updatedModelInstanceCount entries. With 2048 entries queued, the transform is still
            // set but the instance is not queued.
            if (updatedModelInstanceCount < updatedModelInstances.Length && Array.IndexOf(updatedModelInstances, modelInstanceId, 0, updatedModelInstanceCount) < 0)
                updatedModelInstances[updatedModelInstanceCount++] = modelInstanceId;
        }

        /// <summary>
        /// Names come from the shared model, so every instance of one model gets the same list.
        /// </summary>
        public static string[] GetMeshNames(int modelInstanceId)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            return sceneryModel.Model.MeshNames;
        }
        /// <summary>
        /// The bone name from the shared model's BoneNames, indexed directly by boneID.
        /// </summary>
        public static string GetBoneName(int modelInstanceId, int boneID)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            return sceneryModel.Model.BoneNames[boneID];
        }

        /// <summary>
        /// Number of material slots handed out so far; the materials array can be longer.
        /// </summary>
        public static int GetMaterialCount(int modelInstanceId)
        {
            return modelInstances[modelInstanceId].materialCount;
        }

        /// <summary>
        /// Resolves bone to mesh to the mesh's first part, then returns that part's material
        /// through the overload that assigns and grows slots as needed.
        /// </summary>
        public static ref UberEffectMaterial GetMaterial(int modelInstanceId, int boneId)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];

            var bone = sceneryModel.Model.Bones[boneId];
            var mesh = sceneryModel.Model.Meshes[bone.MeshIndex];
            ref var part = ref sceneryModel.Model.Parts[mesh.PartStart];

            return ref GetMaterial(modelInstanceId, ref part);
        }
        /// <summary>
        /// PartEnd is exclusive, matching the loop in UpdateBoundingBox. For example, PartStart 4
        /// and PartEnd 7 give 3 parts, addressed as 0, 1 and 2 in the GetMaterial overload below.
        /// </summary>
        public static int GetPartsCount(int modelInstanceId, int boneId)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];

            var bone = sceneryModel.Model.Bones[boneId];
            var mesh = sceneryModel.Model.Meshes[bone.MeshIndex];
            
            return (mesh.PartEnd - mesh.PartStart);
        }

        /// <summary>
        /// partIndexInMesh counts from the mesh's PartStart and should be below GetPartsCount for
        /// the same bone.
        /// </summary>
        public static ref UberEffectMaterial GetMaterial(int modelInstanceId, int boneId, int partIndexInMesh)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];

            var bone = sceneryModel.Model.Bones[boneId];
            var mesh = sceneryModel.Model.Meshes[bone.MeshIndex];
            ref var part = ref sceneryModel.Model.Parts[mesh.PartStart + partIndexInMesh];

            return ref GetMaterial(modelInstanceId, ref part);
        }

        /// <summary>
        /// Writes by the part's existing MaterialIndex. Unlike GetMaterial, it neither assigns an
        /// index nor grows the array, so the part needs an index inside the current array.
        /// </summary>
        public static void SetMaterial(int modelInstanceId, ModelMeshPart part, ref UberEffectMaterial material)
        {
            modelInstances[modelInstanceId].materials[part.MaterialIndex] = material;
        }

        /// <summary>
        /// Returns the instance's array itself. It is null until a material is first assigned, and
        /// its length can exceed GetMaterialCount.
        /// </summary>
        public static UberEffectMaterial[] GetMaterials(int modelInstanceId)
        {
            return modelInstances[modelInstanceId].materials;
        }

        /// <summary>
        /// Replaces the whole array; materialCount is left unchanged, so new slots are still handed
        /// out from the old count.
        /// </summary>
        public static void SetMaterials(int modelInstanceId, UberEffectMaterial[] materials)
        {
            modelInstances[modelInstanceId].materials = materials;
        }

        /// <summary>
        /// Returns a reference into the instance's material array. Parts with a negative
        /// MaterialIndex are given the next free slot on first use; the index is stored on the part
        /// itself, so it is shared by every instance of the model. The array doubles when full, for
        /// example from 4 to 8 slots.
        /// </summary>
        public static ref UberEffectMaterial GetMaterial(int modelInstanceId, ref ModelMeshPart part)
        {
            // The instance is taken by ref so the count and array changes below land in the pool,
            // not in a copy.
            ref var modelInstanceData = ref modelInstances[modelInstanceId];

            // A ref to the field itself, so Array.Resize replaces the instance's array rather than
            // a local copy.
            ref var materials = ref modelInstanceData.materials;
            var materialIndex = part.MaterialIndex;
            // A negative index means the part has no slot yet.
            if (materialIndex < 0)
            {
                ref var materialCount = ref modelInstanceData.materialCount;

                // Grows when there is no array yet or every slot is in use.
                if (materials == null || materialCount >= materials.Length)
                {
                    // Doubling from a count of 0 would give 0, so Math.Max makes the first array 1
                    // slot long; later counts of 1, 2 and 4 give 2, 4 and 8.
                    Array.Resize(ref materials, Math.Max(1, materialCount * 2));
                }
                // The new slot is the current count, then the count advances, so slots are handed
                // out 0, 1, 2 and so on.
                materialIndex = materialCount++;
                // Written back through the ref into Model.Parts, so the index is fixed for this
                // part on every instance of the model.
                part.MaterialIndex = materialIndex;
            }
            else if (materials == null || materialIndex >= materials.Length)
            {
                // For a known index beyond the array, the array grows to twice that index (at
                // least 1), and the count is set to index + 1.
                Array.Resize(ref materials, Math.Max(1, materialIndex * 2));
                // The count jumps to just past the index. For example, index 5 on a 4-slot array
                // gives 10 slots and a count of 6.
                modelInstanceData.materialCount = materialIndex + 1;
            }

            // Array.Resize makes a new array, so a ref returned here and kept across a later call
            // that resizes points into the old array.
            return ref materials[materialIndex];
        }

        /// <summary>
        /// One queued request to apply an animation's current percentage to an instance's skeleton;
        /// UpdateAnimations consumes them.
        /// </summary>
        struct AnimationPercentageUpdateItem
        {
            public int modelInstanceID;
            public int animationID;
        }

        /// <summary>
        /// Recomputes the instance's model-space box from every mesh part under its current bone
        /// transforms. If the model or skeleton is missing, the stored box is left as it was.
        /// </summary>
        private static void UpdateBoundingBox(ref ModelInstanceData modelInstanceData)
        {
            // The model slot may already be nulled by Destroy, so the checks below leave the box
            // untouched in that case.
            var _sceneryModel = models[modelInstanceData.ModelIndex];
            if (_sceneryModel != null && modelInstanceData.skeleton != null && _sceneryModel.Model != null)
            {
                var model = _sceneryModel.Model;
                // Absolute bone transforms of this instance, so the box follows its current pose.
                var bonesMatrices = modelInstanceData.skeleton.AbsoluteTransforms;

                // The first part's box seeds the result instead of being merged with the default
                // box; merging with default would always pull the origin into the bounds.
                var firstValidMesh = true;

                BoundingBox bbox = new BoundingBox();
                bbox = default(BoundingBox);

                // Only bones with a mesh contribute; a MeshIndex of -1 marks a bone without
                // geometry.
                for (int i = 0; i < model.BoneCount; i++)
                {
                    var modelBone = model.Bones[i];
                    if (modelBone.MeshIndex != -1)
                    {
                        // The bone's absolute transform places that mesh's parts in model space.
                        ref var transform = ref bonesMatrices[i];

                        // Transforming the extents by the absolute value of the matrix gives the
                        // half-size of the axis-aligned box around the rotated part box. For
                        // example, extents (1,0,0) rotated 45° about Y become about
                        // (0.707,0,0.707).
                        var radiiTransform = new Matrix(
                            transform.M11 >= 0 ? transform.M11 : -transform.M11,
                            transform.M12 >= 0 ? transform.M12 : -transform.M12,
                            transform.M13 >= 0 ? transform.M13 : -transform.M13,
                            transform.M14 >= 0 ? transform.M14 : -transform.M14,
                            transform.M21 >= 0 ? transform.M21 : -transform.M21,
                            transform.M22 >= 0 ? transform.M22 : -transform.M22,
                            transform.M23 >= 0 ? transform.M23 : -transform.M23,
                            transform.M24 >= 0 ? transform.M24 : -transform.M24,
                            transform.M31 >= 0 ? transform.M31 : -transform.M31,
                            transform.M32 >= 0 ? transform.M32 : -transform.M32,
                            transform.M33 >= 0 ? transform.M33 : -transform.M33,
                            transform.M34 >= 0 ? transform.M34 : -transform.M34,
                            transform.M41 >= 0 ? transform.M41 : -transform.M41,
                            transform.M42 >= 0 ? transform.M42 : -transform.M42,
                            transform.M43 >= 0 ? transform.M43 : -transform.M43,
                            transform.M44 >= 0 ? transform.M44 : -transform.M44);


                        var mesh = model.Meshes[modelBone.MeshIndex];
                        // Every part of the mesh, from PartStart up to but not including PartEnd.
                        for (int j = mesh.PartStart; j < mesh.PartEnd; j++)
                        {
                            ref var meshPart = ref model.Parts[j];

                            // The centre is transformed as a point, so translation applies; the
                            // extents below are transformed as a direction, so they are not moved.
                            var center = Vector3.Transform(meshPart.Center, transform);
                            // TransformNormal ignores the translation row, so only the absolute
                            // rotation and scale act on the half-sizes.
                            var extents = Vector3.TransformNormal(meshPart.Extents, radiiTransform);

                            var min = center - extents;
                            var max = center + extents;
                            // An axis-aligned box around the part; it bounds the rotated part box
                            // but can be larger than the part's true extent.
                            var partbbox = new BoundingBox(min, max);

                            if (firstValidMesh)
                            {
                                bbox = partbbox;
                                firstValidMesh = false;
                            }
                            else
                            {
                                // Each further part widens the running box.
                                bbox = BoundingBox.CreateMerged(partbbox, bbox);
                            }
                        }

                    }
                }

                // When no bone has a mesh, the stored box becomes the default box at the origin.
                modelInstanceData.BoundingBox = bbox;
            }
        }
        /// <summary>
        /// Per-slot cull output: Coverage is the NDC area of the projected rectangle, Distance the
        /// smallest clip w of the box corners, and Visible the clip-plane result.
        /// </summary>
        private struct CullResult
        {
            public float Coverage;
            public float Distance;
            public bool Visible;
        }

        /// <summary>
        /// Per-submission data, all indexed by the same slot from 0 to submittedInstanceCount - 1
        /// and grown together by EnsureCapacity.
        /// </summary>
        private static int[] submittedInstances = new int[1024];
        private static double[] submittedGroundElevations = new double[1024];
        private static Matrix[] transformations = new Matrix[1024];
        private static Vector3[] positions = new Vector3[1024];
        private static Vector3D[] positionsD = new Vector3D[1024];

        /// <summary>
        /// Derived each frame in Update from the submitted data, slot for slot.
        /// </summary>
        private static Matrix[] localToScreenMatrices = new Matrix[1024];
        private static Matrix[] worldMatrices = new Matrix[1024];
        private static BoundingBox[] boundingBoxes = new BoundingBox[1024];
        private static CullResult[] cullResults = new CullResult[1024];

        /// <summary>
        /// Shadow data is indexed by shadow slot, which counts only instances that pass the shadow
        /// test, not by submission slot.
        /// </summary>
        private static Vector3[] shadowTopLefts = new Vector3[1024];
        private static Vector3[] shadowTopRights = new Vector3[1024];
        private static Vector3[] shadowBottomLefts = new Vector3[1024];
        private static Vector3[] shadowBottomRights = new Vector3[1024];
        private static Matrix[] shadowWorlds = new Matrix[1024];
        private static Matrix[] shadowWorldViewProj = new Matrix[1014];
        private static Vector3[] shadowPositions = new Vector3[1024];
        private static Vector3[] shadowZeniths = new Vector3[1024];
        private static GraphicsResourceHandle[] shadowTextures = new GraphicsResourceHandle[1024];
        /// <summary>
        /// Number of calls to reserve for each part type, counted in Update before Renderer.Push.
        /// </summary>
        private static int[] callCounts = new int[partTypeCount];
        /// <summary>
        /// Order of shadow slots after sorting by texture; grown in BatchShadows rather than in
        /// EnsureCapacity.
        /// </summary>
        private static int[] shadowIndices = new int[1024];

        /// <summary>
        /// Next free submission slot; Update resets it to 0 at the end of each frame.
        /// </summary>
        private static int submittedInstanceCount = 0;
        private static int shadowCount = 0;
        /// <summary>
        /// Taken only by the first Submit overload.
        /// </summary>
        private static readonly object submitLock = new object();

        /// <summary>
        /// Instances whose skeleton and bounding box must be refreshed in UpdateAnimations; filled
        /// by SetNodeTransform, UpdateModelAnimations and UpdateAnimations itself.
        /// </summary>
        public static int updatedModelInstanceCount = 0;
        public static int[] updatedModelInstances = new int[2048];
        /// <summary>
        /// Number of entries queued in updatedAnimationPercentages; cleared only by
        /// ResetUpdatedAnimationsList.
        /// </summary>
        private static int updatedAnimatedPercentageCount = 0;

        /// <summary>
        /// Allocated with 2048 entries on first use by either SetAnimationPercentage variant.
        /// </summary>
        private static AnimationPercentageUpdateItem[] updatedAnimationPercentages;

        private static int dirtyAnimationCount = 0;
        private static int[] dirtyAnimations = null;

        /// <summary>
        /// Grows every per-submission array together, by at least 1.5 times, so one index stays
        /// valid across all of them.
        /// </summary>
        private static void EnsureCapacity(int capacity)
        {
            // Nothing changes while the arrays already hold capacity entries, so callers pass the
            // total number of slots they need.
            if (capacity > submittedInstances.Length)
            {
                // Grows to whichever is larger, the request or 1.5 times the current length. For
                // example, 1024 slots asked for 1100 become 1536; asked for 2000, they become
                // 2000.
                int size = (int)Math.Max(capacity, submittedInstances.Length * 1.5);
                Array.Resize(ref submittedInstances, size);
                Array.Resize(ref submittedGroundElevations, size);
                Array.Resize(ref positions, size);
                Array.Resize(ref positionsD, size);
                Array.Resize(ref transformations, size);
                Array.Resize(ref localToScreenMatrices, size);
                Array.Resize(ref worldMatrices, size);
                Array.Resize(ref boundingBoxes, size);
                Array.Resize(ref cullResults, size);
                Array.Resize(ref shadowTopLefts, size);
                Array.Resize(ref shadowTopRights, size);
                Array.Resize(ref shadowBottomLefts, size);
                Array.Resize(ref shadowBottomRights, size);
                Array.Resize(ref shadowWorlds, size);
                Array.Resize(ref shadowWorldViewProj, size);
                Array.Resize(ref shadowPositions, size);
                Array.Resize(ref shadowTextures, size);
                Array.Resize(ref shadowZeniths, size);
            }
        }


        /// <summary>
        /// Several callers may call this at once. Each reserves a disjoint slot range through
        /// Interlocked.Add and writes only its own range while holding a lock.
        /// </summary>
        public static void Submit(
            int[] modelInstanceIds,
            Alvatec.Framework.MatrixD[] transforms,
            double[] groundElevations,
            int count)
        {
            // An empty batch returns before taking the lock.
            if (count == 0)
            {
                return;
            }

            lock (submitLock)
            {
            // Interlocked.Add returns the new total, so subtracting count gives the first slot of
            // this caller's range. For example, a total of 10 and a count of 5 give 15, so this
            // caller writes slots 10 to 14.
            int itemOffset = Interlocked.Add(ref submittedInstanceCount, count) - count;
            // Grows to the new total before any slot in the range is written; holding the lock
            // keeps a resize from swapping arrays while another caller copies into them.
            EnsureCapacity(submittedInstanceCount);

            for (int j = 0; j < count; j++)
            {
                int i = itemOffset + j;

                // Source arrays are indexed by j from 0, destination arrays by the reserved slot
                // i.
                ref var matrix = ref transforms[j];
                ref var transformation = ref transformations[i];

                // Each element is narrowed from double to float. The translation row is narrowed
                // too, but Update replaces it with a camera-relative value from positionsD.
                transformation.M11 = (float)matrix.M11;
                transformation.M12 = (float)matrix.M12;
                transformation.M13 = (float)matrix.M13;
                transformation.M14 = (float)matrix.M14;
                transformation.M21 = (float)matrix.M21;
                transformation.M22 = (float)matrix.M22;
                transformation.M23 = (float)matrix.M23;
                transformation.M24 = (float)matrix.M24;
                transformation.M31 = (float)matrix.M31;
                transformation.M32 = (float)matrix.M32;
                transformation.M33 = (float)matrix.M33;
                transformation.M34 = (float)matrix.M34;
                transformation.M41 = (float)matrix.M41;
                transformation.M42 = (float)matrix.M42;
                transformation.M43 = (float)matrix.M43;
                transformation.M44 = (float)matrix.M44;

                // The translation is also kept in full double precision for the camera-relative
                // subtraction in Update and the shadow placement in BatchShadows.
                var pos = matrix.Translation;
                positionsD[i] = pos;
                positions[i].X = (float)pos.X;
                positions[i].Y = (float)pos.Y;
                positions[i].Z = (float)pos.Z;

                var modelInstanceId = modelInstanceIds[j];
                submittedInstances[i] = modelInstanceId;
                submittedGroundElevations[i] = groundElevations[j];
                // The bounding box is copied at submit time, so a pose change after this call
                // affects only the next frame's submission.
                boundingBoxes[i] = modelInstances[modelInstanceId].BoundingBox;
            }
            }
        }

        /// <summary>
        /// Only items flagged visible are copied, and they are packed into consecutive slots. This
        /// overload advances the count without Interlocked.
        /// </summary>
        public static void Submit(
            int[] modelInstanceIds,
            Alvatec.Framework.MatrixD[] transforms,
            double[] groundElevations,
            bool[] visibility,
            int itemCount)
        {
            // Grows for the worst case where every item is visible; slots not used stay free for
            // the next submission.
            EnsureCapacity(submittedInstanceCount + itemCount);
            for (int i = 0; i < itemCount; i++)
            {
                // Hidden items take no slot. For example, visibility {true, false, true} fills two
                // consecutive slots from items 0 and 2.
                if (visibility[i])
                {
                    // The count advances once per visible item and is read back as that item's
                    // slot.
                    int index = submittedInstanceCount++;

                    ref var matrix = ref transforms[i];
                    ref var transformation = ref transformations[index];

                    transformation.M11 = (float)matrix.M11;
                    transformation.M12 = (float)matrix.M12;
                    transformation.M13 = (float)matrix.M13;
                    transformation.M14 = (float)matrix.M14;
                    transformation.M21 = (float)matrix.M21;
                    transformation.M22 = (float)matrix.M22;
                    transformation.M23 = (float)matrix.M23;
                    transformation.M24 = (float)matrix.M24;
                    transformation.M31 = (float)matrix.M31;
                    transformation.M32 = (float)matrix.M32;
                    transformation.M33 = (float)matrix.M33;
                    transformation.M34 = (float)matrix.M34;
                    transformation.M41 = (float)matrix.M41;
                    transformation.M42 = (float)matrix.M42;
                    transformation.M43 = (float)matrix.M43;
                    transformation.M44 = (float)matrix.M44;

                    var pos = matrix.Translation;
                    positionsD[index] = pos;
                    positions[index].X = (float)pos.X;
                    positions[index].Y = (float)pos.Y;
                    positions[index].Z = (float)pos.Z;

                    var modelInstanceId = modelInstanceIds[i];

                    submittedInstances[index] = modelInstanceId;
                    submittedGroundElevations[index] = groundElevations[i];

                    // As in the other overload, the box is the one current at submit time.
                    boundingBoxes[index] = modelInstances[modelInstanceId].BoundingBox;
                }
            }
        }

        /// <summary>
        /// Projects the eight corners of each local bounding box into clip space and fills one
        /// CullResult per slot. The corner products are expanded by hand so partial sums shared
        /// between corners are computed only once.
        /// </summary>
        private static void CullBoundingBoxes(
            BoundingBox[] bboxes,
            Matrix[] transforms,
            CullResult[] results,
            int count)
        {

            // Nothing is written when there are no slots.
            if (count == 0)
            {
                return;
            }

            for (int i = 0; i < count; i++)
            {
                // The box is in model space and the matrix maps model space straight to clip
                // space, so no separate world transform of the box is needed.
                ref var bounds = ref bboxes[i];
                ref var localToScreenMatrix = ref transforms[i];

                Vector3 min = bounds.Min;
                Vector3 max = bounds.Max;

                // Row-vector convention: a corner's clip position is x times row 1, plus y times
                // row 2, plus z times row 3, plus row 4. These are the x terms for the min and max
                // planes.
                float minXM11 = min.X * localToScreenMatrix.M11;
                float minXM12 = min.X * localToScreenMatrix.M12;
                float minXM13 = min.X * localToScreenMatrix.M13;
                float minXM14 = min.X * localToScreenMatrix.M14;

                float maxXM11 = max.X * localToScreenMatrix.M11;
                float maxXM12 = max.X * localToScreenMatrix.M12;
                float maxXM13 = max.X * localToScreenMatrix.M13;
                float maxXM14 = max.X * localToScreenMatrix.M14;

                // The y terms for the min and max planes.
                float minYM21 = min.Y * localToScreenMatrix.M21;
                float minYM22 = min.Y * localToScreenMatrix.M22;
                float minYM23 = min.Y * localToScreenMatrix.M23;
                float minYM24 = min.Y * localToScreenMatrix.M24;

                float maxYM21 = max.Y * localToScreenMatrix.M21;
                float maxYM22 = max.Y * localToScreenMatrix.M22;
                float maxYM23 = max.Y * localToScreenMatrix.M23;
                float maxYM24 = max.Y * localToScreenMatrix.M24;

                // The z terms for the min and max planes.
                float minZM31 = min.Z * localToScreenMatrix.M31;
                float minZM32 = min.Z * localToScreenMatrix.M32;
                float minZM33 = min.Z * localToScreenMatrix.M33;
                float minZM34 = min.Z * localToScreenMatrix.M34;

                float maxZM31 = max.Z * localToScreenMatrix.M31;
                float maxZM32 = max.Z * localToScreenMatrix.M32;
                float maxZM33 = max.Z * localToScreenMatrix.M33;
                float maxZM34 = max.Z * localToScreenMatrix.M34;
                
                // Row 4 is the translation, added once to each z term below.
                float M41 = localToScreenMatrix.M41;
                float M42 = localToScreenMatrix.M42;
                float M43 = localToScreenMatrix.M43;
                float M44 = localToScreenMatrix.M44;

                // Partial sums combine z and translation first, then y, so each of the four y-z
                // pairs is summed once and shared by the two corners that differ only in x.
                float maxZWM41 = maxZM31 + M41;
                float maxZWM42 = maxZM32 + M42;
                float maxZWM43 = maxZM33 + M43;
                float maxZWM44 = maxZM34 + M44;

                float maxYZWM31 = maxYM21 + maxZWM41;
                float maxYZWM32 = maxYM22 + maxZWM42;
                float maxYZWM33 = maxYM23 + maxZWM43;
                float maxYZWM34 = maxYM24 + maxZWM44;

                float minYMaxZWM31 = minYM21 + maxZWM41;
                float minYMaxZWM32 = minYM22 + maxZWM42;
                float minYMaxZWM33 = minYM23 + maxZWM43;
                float minYMaxZWM34 = minYM24 + maxZWM44;

                float minZWM41 = minZM31 + M41;
                float minZWM42 = minZM32 + M42;
                float minZWM43 = minZM33 + M43;
                float minZWM44 = minZM34 + M44;

                float maxYMinZWM31 = maxYM21 + minZWM41;
                float maxYMinZWM32 = maxYM22 + minZWM42;
                float maxYMinZWM33 = maxYM23 + minZWM43;
                float maxYMinZWM34 = maxYM24 + minZWM44;

                float minYZWM31 = minYM21 + minZWM41;
                float minYZWM32 = minYM22 + minZWM42;
                float minYZWM33 = minYM23 + minZWM43;
                float minYZWM34 = minYM24 + minZWM44;

                // Box corners in clip space, named by (x, y, z) with 0 = min and 1 = max
                float c011X = minXM11 + maxYZWM31;
                float c011Y = minXM12 + maxYZWM32;
                float c011Z = minXM13 + maxYZWM33;
                float c011W = minXM14 + maxYZWM34;

                float c111X = maxXM11 + maxYZWM31;
                float c111Y = maxXM12 + maxYZWM32;
                float c111Z = maxXM13 + maxYZWM33;
                float c111W = maxXM14 + maxYZWM34;

                float c101X = maxXM11 + minYMaxZWM31;
                float c101Y = maxXM12 + minYMaxZWM32;
                float c101Z = maxXM13 + minYMaxZWM33;
                float c101W = maxXM14 + minYMaxZWM34;

                float c001X = minXM11 + minYMaxZWM31;
                float c001Y = minXM12 + minYMaxZWM32;
                float c001Z = minXM13 + minYMaxZWM33;
                float c001W = minXM14 + minYMaxZWM34;

                float c010X = minXM11 + maxYMinZWM31;
                float c010Y = minXM12 + maxYMinZWM32;
                float c010Z = minXM13 + maxYMinZWM33;
                float c010W = minXM14 + maxYMinZWM34;

                float c110X = maxXM11 + maxYMinZWM31;
                float c110Y = maxXM12 + maxYMinZWM32;
                float c110Z = maxXM13 + maxYMinZWM33;
                float c110W = maxXM14 + maxYMinZWM34;

                float c100X = maxXM11 + minYZWM31;
                float c100Y = maxXM12 + minYZWM32;
                float c100Z = maxXM13 + minYZWM33;
                float c100W = maxXM14 + minYZWM34;

                float c000X = minXM11 + minYZWM31;
                float c000Y = minXM12 + minYZWM32;
                float c000Z = minXM13 + minYZWM33;
                float c000W = minXM14 + minYZWM34;

                // A box is rejected only when all eight corners lie outside the same clip plane.
                // Boxes that straddle a plane, or sit outside different planes, stay visible, so
                // this test is conservative. Depth is tested against 0 <= z <= w rather than
                // -w..w.
                bool visibility = true;
                visibility &= c011X >= -c011W || c111X >= -c111W || c101X >= -c101W || c001X >= -c001W || c010X >= -c010W || c110X >= -c110W || c100X >= -c100W || c000X >= -c000W;
                visibility &= c011X <= c011W || c111X <= c111W || c101X <= c101W || c001X <= c001W || c010X <= c010W || c110X <= c110W || c100X <= c100W || c000X <= c000W;
                visibility &= c011Y >= -c011W || c111Y >= -c111W || c101Y >= -c101W || c001Y >= -c001W || c010Y >= -c010W || c110Y >= -c110W || c100Y >= -c100W || c000Y >= -c000W;
                visibility &= c011Y <= c011W || c111Y <= c111W || c101Y <= c101W || c001Y <= c001W || c010Y <= c010W || c110Y <= c110W || c100Y <= c100W || c000Y <= c000W;
                visibility &= c011Z >= 0 || c111Z >= 0 || c101Z >= 0 || c001Z >= 0 || c010Z >= 0 || c110Z >= 0 || c100Z >= 0 || c000Z >= 0;
                visibility &= c011Z <= c011W || c111Z <= c111W || c101Z <= c101W || c001Z <= c001W || c010Z <= c010W || c110Z <= c110W || c100Z <= c100W || c000Z <= c000W;

                // Distance is the smallest clip w of the eight corners, which is the view depth of
                // the nearest corner.
                float w = c011W;

                if (c111W < w) w = c111W;
                if (c101W < w) w = c101W;
                if (c001W < w) w = c001W;
                if (c010W < w) w = c010W;
                if (c110W < w) w = c110W;
                if (c100W < w) w = c100W;
                if (c000W < w) w = c000W;

                // Only X and Y are divided by w, because only the screen-space rectangle is used
                // from here on.
                c011X /= c011W;
                c011Y /= c011W;
                c111X /= c111W;
                c111Y /= c111W;
                c101X /= c101W;
                c101Y /= c101W;
                c001X /= c001W;
                c001Y /= c001W;
                c010X /= c010W;
                c010Y /= c010W;
                c110X /= c110W;
                c110Y /= c110W;
                c100X /= c100W;
                c100Y /= c100W;
                c000X /= c000W;
                c000Y /= c000W;

                // bl and br hold the minimum NDC X and Y; ar and at hold the maximum. They are
                // then used as the left, bottom, right and top of the projected rectangle.
                float bl = c011X;
                float br = c011Y;

                if (c111X < bl) bl = c111X;
                if (c111Y < br) br = c111Y;
                if (c101X < bl) bl = c101X;
                if (c101Y < br) br = c101Y;
                if (c001X < bl) bl = c001X;
                if (c001Y < br) br = c001Y;
                if (c010X < bl) bl = c010X;
                if (c010Y < br) br = c010Y;
                if (c110X < bl) bl = c110X;
                if (c110Y < br) br = c110Y;
                if (c100X < bl) bl = c100X;
                if (c100Y < br) br = c100Y;
                if (c000X < bl) bl = c000X;
                if (c000Y < br) br = c000Y;

                float ar = c011X;
                float at = c011Y;

                if (c111X > ar) ar = c111X;
                if (c111Y > at) at = c111Y;
                if (c101X > ar) ar = c101X;
                if (c101Y > at) at = c101Y;
                if (c001X > ar) ar = c001X;
                if (c001Y > at) at = c001Y;
                if (c010X > ar) ar = c010X;
                if (c010Y > at) at = c010Y;
                if (c110X > ar) ar = c110X;
                if (c110Y > at) at = c110Y;
                if (c100X > ar) ar = c100X;
                if (c100Y > at) at = c100Y;
                if (c000X > ar) ar = c000X;
                if (c000Y > at) at = c000Y;
            
                // Results are written per slot, matching the order of the input boxes.
                ref var result = ref results[i];
                result.Visible = visibility;
                result.Distance = w;
                // Coverage is the area of that rectangle in NDC units, where the full screen is 2
                // x 2 = 4.
                result.Coverage = (ar - bl) * (at - br); 
            }
        }

        /// <summary>
        /// Sets results[i] = lefts[i] × right for each of the first count entries, in a plain loop,
        /// using the row-vector product the rest of the code uses.
        /// </summary>
        private static void ParallelMatrixMultiply(
            Matrix[] lefts,
            Matrix right,
            Matrix[] results,
            int count)
        {
            if (count == 0)
            {
                return;
            }

            for (int i = 0; i < count; i++)
            {
                // Every element is computed into locals before any is written, so results may be
                // the same array as lefts without corrupting the product.
                float m11 = lefts[i].M11 * right.M11 + lefts[i].M12 * right.M21 + lefts[i].M13 * right.M31 + lefts[i].M14 * right.M41;
                float m12 = lefts[i].M11 * right.M12 + lefts[i].M12 * right.M22 + lefts[i].M13 * right.M32 + lefts[i].M14 * right.M42;
                float m13 = lefts[i].M11 * right.M13 + lefts[i].M12 * right.M23 + lefts[i].M13 * right.M33 + lefts[i].M14 * right.M43;
                float m14 = lefts[i].M11 * right.M14 + lefts[i].M12 * right.M24 + lefts[i].M13 * right.M34 + lefts[i].M14 * right.M44;

                float m21 = lefts[i].M21 * right.M11 + lefts[i].M22 * right.M21 + lefts[i].M23 * right.M31 + lefts[i].M24 * right.M41;
                float m22 = lefts[i].M21 * right.M12 + lefts[i].M22 * right.M22 + lefts[i].M23 * right.M32 + lefts[i].M24 * right.M42;
                float m23 = lefts[i].M21 * right.M13 + lefts[i].M22 * right.M23 + lefts[i].M23 * right.M33 + lefts[i].M24 * right.M43;
                float m24 = lefts[i].M21 * right.M14 + lefts[i].M22 * right.M24 + lefts[i].M23 * right.M34 + lefts[i].M24 * right.M44;

                float m31 = lefts[i].M31 * right.M11 + lefts[i].M32 * right.M21 + lefts[i].M33 * right.M31 + lefts[i].M34 * right.M41;
                float m32 = lefts[i].M31 * right.M12 + lefts[i].M32 * right.M22 + lefts[i].M33 * right.M32 + lefts[i].M34 * right.M42;
                float m33 = lefts[i].M31 * right.M13 + lefts[i].M32 * right.M23 + lefts[i].M33 * right.M33 + lefts[i].M34 * right.M43;
                float m34 = lefts[i].M31 * right.M14 + lefts[i].M32 * right.M24 + lefts[i].M33 * right.M34 + lefts[i].M34 * right.M44;

                float m41 = lefts[i].M41 * right.M11 + lefts[i].M42 * right.M21 + lefts[i].M43 * right.M31 + lefts[i].M44 * right.M41;
                float m42 = lefts[i].M41 * right.M12 + lefts[i].M42 * right.M22 + lefts[i].M43 * right.M32 + lefts[i].M44 * right.M42;
                float m43 = lefts[i].M41 * right.M13 + lefts[i].M42 * right.M23 + lefts[i].M43 * right.M33 + lefts[i].M44 * right.M43;
                float m44 = lefts[i].M41 * right.M14 + lefts[i].M42 * right.M24 + lefts[i].M43 * right.M34 + lefts[i].M44 * right.M44;

                results[i].M11 = m11;
                results[i].M12 = m12;
                results[i].M13 = m13;
                results[i].M14 = m14;
                results[i].M21 = m21;
                results[i].M22 = m22;
                results[i].M23 = m23;
                results[i].M24 = m24;
                results[i].M31 = m31;
                results[i].M32 = m32;
                results[i].M33 = m33;
                results[i].M34 = m34;
                results[i].M41 = m41;
                results[i].M42 = m42;
                results[i].M43 = m43;
                results[i].M44 = m44;
            }
        }

        /// <summary>
        /// Runs once per frame after all Submit calls. Every stage here indexes the same submitted
        /// slots 0..submittedInstanceCount-1, and the count is cleared only at the very end, so
        /// BatchShadows still sees this frame's submissions.
        /// </summary>
        public static void Update(ShadingProjection visibilityProj)
        {
            // Camera position and view-projection come from the shared shading data, so this runs
            // after the camera for the frame is set.
            ShadingData shading = InfiniteRunwayCore.Instance.ShadingData;

            Vector3D cameraPositionD = shading.cameraPositionD;

            // The translation is rebuilt from the double-precision positions minus the camera
            // position before the cast to float. Coordinates appear to be measured from the planet
            // centre (BatchShadows adds 6371000 m to ground elevation). At about 6.4e6 m a float
            // step is 0.5 m, so casting first would make nearby objects jitter. Subtracting first
            // keeps the small camera-relative offset exact.
            for (int i = 0; i < submittedInstanceCount; i++)
            {
                // The rotation and scale come from the float copy taken in Submit; only the
                // translation row is replaced below.
                worldMatrices[i] = transformations[i];
                worldMatrices[i].M41 = (float)(positionsD[i].X - cameraPositionD.X);
                worldMatrices[i].M42 = (float)(positionsD[i].Y - cameraPositionD.Y);
                worldMatrices[i].M43 = (float)(positionsD[i].Z - cameraPositionD.Z);
            }

            // World times camera-space view-projection gives one local-to-clip matrix per
            // instance. The culler needs these because it tests the local bounding box directly in
            // clip space.
            ParallelMatrixMultiply(worldMatrices, shading.RenderProj.cameraSpaceViewProjectionF, localToScreenMatrices, submittedInstanceCount);
            // Fills one CullResult per submitted slot, which both the counting pass and the emit
            // pass read.
            CullBoundingBoxes(boundingBoxes, localToScreenMatrices, cullResults, submittedInstanceCount);

            for (int partType = 0; partType < partTypeCount; partType++)
            {
                // Counts are rebuilt from zero every frame because Renderer.Push reserves exactly
                // this many calls.
                callCounts[partType] = 0;
            }

            var uberEffectHandle = Renderer.UberEffectHandle;
            // Read once here and used for the pixel-size cut in both loops below.
            var viewportSize = InfiniteRunwayGame.Instance.GraphicsDevice.Viewport;
            // A quarter of the pixel count turns NDC coverage into pixels, because the whole
            // screen has an NDC area of 4. For example, on 1920x1080 this gives 518400, so a
            // coverage of 0.0002 is about 104 pixels and passes the 64-pixel cut.
            var screenArea = (viewportSize.Width * viewportSize.Height) * 0.25;

            for (int i = 0; i < submittedInstanceCount; i++)
            {
                ref var cullResult = ref cullResults[i];
                // This visibility and size test must match the one in the emit loop below.
                // Renderer.Push reserves exactly callCounts slots, and both loops must walk the
                // same instances.
                if (cullResult.Visible && (cullResult.Coverage * screenArea) > 64)
                {
                    // Submission slot i holds an instance id, which picks the instance data.
                    ref var data = ref modelInstances[submittedInstances[i]];

                    // Instances that have not had LoadSkin are skipped. The emit loop checks
                    // visibleParts instead, and LoadSkin sets both arrays together, so the two
                    // checks agree.
                    if (data.visiblePartCounts != null)
                    {
                        // The visible counts, not the full part counts, so hidden parts reserve no
                        // call.
                        callCounts[opaquePartType] += data.visiblePartCounts[opaquePartType];
                        callCounts[transparentPartType] += data.visiblePartCounts[transparentPartType];
                    }
                }
            }

            // The instances are walked once per part type, so opaque and transparent parts go into
            // separate renderer lists. partType is cast directly to Renderer.Type, so 0 and 1 must
            // keep matching the renderer's opaque and transparent values.
            for (int partType = 0; partType < partTypeCount; partType++)
            {
                // Push reserves callCounts[partType] calls for this type, and the loop below fills
                // exactly that many.
                var callList = Renderer.Push((Renderer.Type)partType, callCounts[partType]);

                // callIndex counts calls written for this part type and is added to the list's
                // start index.
                var callIndex = 0;
                var calls = callList.calls;
                // The reserved block starts at callList.Index, so the calls of this pass fill a
                // contiguous range in the list.
                var startCallIndex = callList.Index;
                for (int i = 0; i < submittedInstanceCount; i++)
                {
                    ref var cullResult = ref cullResults[i];
                    if (cullResult.Visible && (cullResult.Coverage * screenArea) > 64)
                    {
                        var idx = submittedInstances[i];

                        ref var data = ref modelInstances[idx];

                        UberEffectMaterial[] materials = data.materials;
                        Skeleton skeleton = data.skeleton;
                        // The shared model supplies the part geometry; the instance supplies
                        // materials, skeleton and the visible subset.
                        SceneryModel sceneryModel = models[data.ModelIndex];
                        bool nonUniformScale = data.NonUniformScale != 0;

                        // The float position taken in Submit, stored with each call of this
                        // instance.
                        ref var position = ref positions[i];

                        if (data.visibleParts != null)
                        {
                            var visibleParts = data.visibleParts[partType];
                            var visiblePartCount = data.visiblePartCounts[partType];

                            for (int j = 0; j < visiblePartCount; j++)
                            {
                                int partIndex = visibleParts[j];

                                // Geometry and buffers come from the shared model's part,
                                // addressed by the index kept in the instance's visible list.
                                ref var part = ref sceneryModel.Model.Parts[partIndex];

                                var callListIndex = startCallIndex + callIndex;
                                callIndex++;

                                // The part's local centre and extents go into parallel arrays at
                                // the same call index.
                                callList.centers[callListIndex] = part.Center;
                                callList.extends[callListIndex] = part.Extents;
                                // MaterialIndex reads materials[part.MaterialIndex], so every
                                // drawn part needs an assigned material slot. PrimitiveIndex puts
                                // the model slot above 16 bits and the part index below; for
                                // example, model 3 and part 5 give 3 × 65536 + 5 = 196613.
                                calls[callListIndex] = new UberCall
                                {
                                    IndexBufferHandle = part.IndexBufferHandle,
                                    VertexBufferHandle = part.VertexBufferHandle,
                                    StartIndex = part.StartIndex,
                                    PrimitiveCount = part.PrimitiveCount,
                                    VertexOffset = part.VertexOffset,
                                    VertexCount = part.VertexCount,
                                    MaterialIndex = Renderer.RegisterMaterial(ref materials[part.MaterialIndex]),
                                    UberEffectHandle = uberEffectHandle,
                                    PrimitiveIndex = (data.ModelIndex << 16) | partIndex,
                                    NonUniformScale = (byte)(nonUniformScale ? 1 : 0)
                                };
                                
                                // Bone-to-model transform comes first, then the camera-relative
                                // world matrix, giving mesh to camera-relative world space.
                                var absTransform = skeleton.AbsoluteTransforms[part.BoneIndex];
                                // One matrix per call; the bone transform is indexed by the part's
                                // own BoneIndex, so parts on different bones move separately.
                                Matrix.Multiply(ref absTransform, ref worldMatrices[i], out callList.meshToWorldMatrices[callListIndex]);
                                // The call also carries the instance's float position from Submit.
                                callList.positions[callListIndex] = position;
                            }
                        }
                    }
                }
            }

            // Shadows reuse this frame's cull results and world matrices, so this call has to come
            // before the count is reset.
            BatchShadows();

            // Cleared last, so the next frame's Submit calls start again at slot 0.
            submittedInstanceCount = 0;
        }

        /// <summary>
        /// Builds one ground-shadow quad for each visible model that has a shadow. Quads that share
        /// a texture go into one decal draw call.
        /// </summary>
        private static void BatchShadows()
        {
            // Shadow quads are placed camera-relative from this double-precision camera position.
            Vector3D cameraPosD = InfiniteRunwayCore.Instance.ShadingData.cameraPositionD;

            var viewportSize = InfiniteRunwayGame.Instance.GraphicsDevice.Viewport;
            // Same pixel scale as in Update, so the 256-pixel shadow cut is in the same units as
            // the 64-pixel mesh cut.
            var screenArea = (viewportSize.Width * viewportSize.Height) * 0.25;

            // Shadow slots are rebuilt from zero every frame.
            shadowCount = 0;
            // At most one shadow per submitted instance, so the index array is grown to 1.5 times
            // the submission count whenever it could fall short. For example, 1100 submissions
            // give 1650 entries.
            if (submittedInstanceCount >= shadowIndices.Length)
            {
                shadowIndices = new int[(int)(submittedInstanceCount * 1.5)];
            }

            Vector3 delta;
            Vector3 zenith;
            // Walks submission slots in order; only instances that pass the test take a shadow
            // slot.
            for (int instance = 0; instance < submittedInstanceCount; instance++)
            {
                ref var cullResult = ref cullResults[instance];
                // Shadows need 256 pixels of coverage against 64 for meshes, so small objects are
                // drawn without a shadow.
                if (cullResult.Visible && (cullResult.Coverage * screenArea) > 256)
                {

                    // The instance behind this submission slot, and its shared model, which holds
                    // the shadow settings.
                    ref var data = ref modelInstances[submittedInstances[instance]];
                    var sceneryModel = models[data.ModelIndex];

                    // Models without a shadow take no shadow slot.
                    if (sceneryModel.HasShadow)
                    {
                        // X is symmetric around the model; ShadowXSize is a half-width, so the
                        // quad is twice that wide.
                        var shadowSizexNeg = -sceneryModel.ShadowXSize;
                        var shadowSizex = sceneryModel.ShadowXSize;
                        // The quad is centred on the model in X. In Z it is shifted by
                        // ShadowZOffset; for example, size 3 and offset 1 give Z from -2 to 4.
                        var shadowSizezNeg = sceneryModel.ShadowZOffset - sceneryModel.ShadowZSize;
                        var shadowSizez = sceneryModel.ShadowZOffset + sceneryModel.ShadowZSize;

                        // The quad's four corners lie in the model's local XZ plane at Y = 0
                        // before the world transform below.
                        shadowBottomLefts[shadowCount].X = shadowSizexNeg;
                        shadowBottomLefts[shadowCount].Y = 0;
                        shadowBottomLefts[shadowCount].Z = shadowSizezNeg;

                        shadowBottomRights[shadowCount].X = shadowSizex;
                        shadowBottomRights[shadowCount].Y = 0;
                        shadowBottomRights[shadowCount].Z = shadowSizezNeg;

                        shadowTopLefts[shadowCount].X = shadowSizexNeg;
                        shadowTopLefts[shadowCount].Y = 0;
                        shadowTopLefts[shadowCount].Z = shadowSizez;

                        shadowTopRights[shadowCount].X = shadowSizex;
                        shadowTopRights[shadowCount].Y = 0;
                        shadowTopRights[shadowCount].Z = shadowSizez;

                        // The texture handle is the sort key that groups quads into draw calls.
                        shadowTextures[shadowCount] = sceneryModel.shadowTexture.Handle;
                        // Starts as an identity mapping; the sort below reorders it together with
                        // the textures.
                        shadowIndices[shadowCount] = shadowCount;

                        // Copied only so its Forward can serve as a heading hint; the matrix is
                        // replaced below by a tangent frame.
                        shadowWorlds[shadowCount] = worldMatrices[instance];

                        // Double precision is kept for the normalisation and the move onto the
                        // sphere below.
                        double posx = positionsD[instance].X;
                        double posy = positionsD[instance].Y;
                        double posz = positionsD[instance].Z;

                        // Dividing the double-precision position by its length gives the local up
                        // direction, measured from the planet centre.
                        double magmult = Math.Sqrt(posx * posx + posy * posy + posz * posz);
                        // 6371000 m is the mean Earth radius. Adding ground elevation puts the
                        // shadow on the terrain under the object rather than at the object's own
                        // height.
                        double radius = submittedGroundElevations[instance] + 6371000.0;

                        // Unit up vector at the object. For example, a position straight along +Y
                        // gives zenith (0, 1, 0).
                        double zenithX = posx / magmult;
                        double zenithY = posy / magmult;
                        double zenithZ = posz / magmult;

                        // Stored per shadow slot as the vertex normal for all four corners.
                        shadowZeniths[shadowCount].X = (float)zenithX;
                        shadowZeniths[shadowCount].Y = (float)zenithY;
                        shadowZeniths[shadowCount].Z = (float)zenithZ;

                        // The object position is projected along its own up vector onto the sphere
                        // of the computed radius, so the quad sits on the ground under the object.
                        posx = zenithX * radius;
                        posy = zenithY * radius;
                        posz = zenithZ * radius;

                        // Absolute float position, used later as the decal call's position.
                        shadowPositions[shadowCount].X = (float)posx;
                        shadowPositions[shadowCount].Y = (float)posy;
                        shadowPositions[shadowCount].Z = (float)posz;

                        zenith.X = (float)zenithX;
                        zenith.Y = (float)zenithY;
                        zenith.Z = (float)zenithZ;

                        // Editing through the ref writes straight into shadowWorlds, which the
                        // corner transforms use next.
                        ref var worldMatrix = ref shadowWorlds[shadowCount];

                        // The tangent frame is built around zenith, taking the model's forward
                        // direction as a heading hint. When forward is within 1e-7 of parallel to
                        // zenith it gives no usable heading, so the overload without a direction
                        // is used instead.
                        delta = worldMatrix.Forward;

                        // A dot product near ±1 means forward is nearly parallel to up.
                        float dot;
                        Vector3.Dot(ref delta, ref zenith, out dot);
                        // For example, a dot of 0.99999999 gives a gap of 1e-8, below the
                        // threshold, so the overload without a direction is used.
                        if (Math.Abs(1.0 - Math.Abs(dot)) > 1e-07)
                        {
                            // Normalised before it is used as the heading for the tangent frame.
                            delta.Normalize();

                            Geodesy.NormalToTangentFrame(ref zenith, ref delta, out worldMatrix);
                        }
                        else
                        {
                            Geodesy.NormalToTangentFrame(ref zenith, out worldMatrix);
                        }


                        // The shadow translation is made camera-relative in double precision, for
                        // the same float-precision reason as in Update.
                        delta.X = (float)(posx - cameraPosD.X);
                        delta.Y = (float)(posy - cameraPosD.Y);
                        delta.Z = (float)(posz - cameraPosD.Z);

                        // The translation is written after the tangent frame is built, because
                        // building the frame writes the whole matrix.
                        worldMatrix.Translation = delta;

                        // The slot counts only after all shadow arrays for it are written.
                        shadowCount++;
                    }
                }
            }

            // Sorts the textures and carries shadowIndices along with them. After this, slot j
            // holds the j-th texture in sorted order, and shadowIndices[j] points at the unsorted
            // corner, normal and position data.
            Array.Sort(shadowTextures, shadowIndices, 0, shadowCount); 

            // Scratch vertex and index buffers shared by all shadow decal calls this frame.
            GraphicsResourceHandle float3Buffer = Renderer.NewScratchUserVertices();
            GraphicsResourceHandle float3BufferInt = Renderer.NewScratchUserIndices();

            // Reserves 4 vertices and 6 indices per quad in the scratch user buffers. sv and si
            // are the start offsets of the current texture run.
            var sv = Renderer.PushUserVertex(float3Buffer, 4 * shadowCount);
            // Six indices per quad, for its two triangles.
            var si = Renderer.PushUserIndex(float3BufferInt, 6 * shadowCount);

            // v and i are the write cursors; sv and si stay at the start of the current texture
            // run.
            var v = sv;
            var i = si;
            
            VertexPositionNormalColorTexture[] verts = Renderer.GetUserVertices(float3Buffer);
            // Every quad writes 4 vertices and 6 indices through these arrays, starting at the
            // reserved offsets.
            int[] indices = Renderer.GetUserIndices(float3BufferInt);

            // do the transform in batch
            Vector3.Transform(shadowBottomLefts, shadowWorlds, shadowBottomLefts, shadowCount);
            // Each call writes back into its source array, so the local corners are replaced by
            // transformed positions. Since the shadow translations are camera-relative, so are the
            // results.
            Vector3.Transform(shadowBottomRights, shadowWorlds, shadowBottomRights, shadowCount);
            Vector3.Transform(shadowTopLefts, shadowWorlds, shadowTopLefts, shadowCount);
            Vector3.Transform(shadowTopRights, shadowWorlds, shadowTopRights, shadowCount);

            // Bounds of the current texture run, widened by every vertex and reset after each
            // flush.
            var minx = float.MaxValue;
            var miny = float.MaxValue;
            var minz = float.MaxValue;
            var maxx = float.MinValue;
            var maxy = float.MinValue;
            var maxz = float.MinValue;

            // Walks shadows in sorted texture order, so equal textures are adjacent and form one
            // run.
            for (int j = 0; j < shadowCount; j++)
            {
                // Corner, normal and position data stay in unsorted order, so the sorted slot is
                // mapped back through shadowIndices.
                int vertIndex = shadowIndices[j];

                // Already in sorted order, so it is read with j directly.
                var texture = shadowTextures[j];


                // Two triangles per quad: (0,1,2) and (2,1,3) over bottom-left, bottom-right,
                // top-left and top-right.
                indices[i++] = v;
                // Indices are absolute vertex positions in the scratch buffer, since v starts at
                // the reserved offset.
                indices[i++] = v + 1;
                indices[i++] = v + 2;
                indices[i++] = v + 2;
                indices[i++] = v + 1;
                indices[i++] = v + 3;

                {
                    ref var vertex = ref verts[v++];
                    vertex.Position = shadowBottomLefts[vertIndex];
                    vertex.Normal = shadowZeniths[vertIndex];
                    // Every shadow vertex is black; the texture supplies the shape.
                    vertex.Color = Color.Black;
                    // Corners map to UV (0,0), (1,0), (0,1) and (1,1), so the texture covers the
                    // whole quad once.
                    vertex.TextureCoordinate.X = 0;
                    vertex.TextureCoordinate.Y = 0;

                    minx = minx < vertex.Position.X ? minx : vertex.Position.X;
                    miny = miny < vertex.Position.Y ? miny : vertex.Position.Y;
                    minz = minz < vertex.Position.Z ? minz : vertex.Position.Z;
                    maxx = maxx > vertex.Position.X ? maxx : vertex.Position.X;
                    maxy = maxy > vertex.Position.Y ? maxy : vertex.Position.Y;
                    maxz = maxz > vertex.Position.Z ? maxz : vertex.Position.Z;
                }

                {
                    ref var vertex = ref verts[v++];
                    vertex.Position = shadowBottomRights[vertIndex];
                    vertex.Normal = shadowZeniths[vertIndex];
                    vertex.Color = Color.Black;
                    vertex.TextureCoordinate.X = 1;
                    vertex.TextureCoordinate.Y = 0;

                    minx = minx < vertex.Position.X ? minx : vertex.Position.X;
                    miny = miny < vertex.Position.Y ? miny : vertex.Position.Y;
                    minz = minz < vertex.Position.Z ? minz : vertex.Position.Z;
                    maxx = maxx > vertex.Position.X ? maxx : vertex.Position.X;
                    maxy = maxy > vertex.Position.Y ? maxy : vertex.Position.Y;
                    maxz = maxz > vertex.Position.Z ? maxz : vertex.Position.Z;
                }

                {
                    ref var vertex = ref verts[v++];
                    vertex.Position = shadowTopLefts[vertIndex];
                    vertex.Normal = shadowZeniths[vertIndex];
                    vertex.Color = Color.Black;
                    vertex.TextureCoordinate.X = 0;
                    vertex.TextureCoordinate.Y = 1;

                    minx = minx < vertex.Position.X ? minx : vertex.Position.X;
                    miny = miny < vertex.Position.Y ? miny : vertex.Position.Y;
                    minz = minz < vertex.Position.Z ? minz : vertex.Position.Z;
                    maxx = maxx > vertex.Position.X ? maxx : vertex.Position.X;
                    maxy = maxy > vertex.Position.Y ? maxy : vertex.Position.Y;
                    maxz = maxz > vertex.Position.Z ? maxz : vertex.Position.Z;
                }

                {
                    ref var vertex = ref verts[v++];
                    vertex.Position = shadowTopRights[vertIndex];
                    vertex.Normal = shadowZeniths[vertIndex];
                    vertex.Color = Color.Black;
                    vertex.TextureCoordinate.X = 1;
                    vertex.TextureCoordinate.Y = 1;

                    minx = minx < vertex.Position.X ? minx : vertex.Position.X;
                    miny = miny < vertex.Position.Y ? miny : vertex.Position.Y;
                    minz = minz < vertex.Position.Z ? minz : vertex.Position.Z;
                    maxx = maxx > vertex.Position.X ? maxx : vertex.Position.X;
                    maxy = maxy > vertex.Position.Y ? maxy : vertex.Position.Y;
                    maxz = maxz > vertex.Position.Z ? maxz : vertex.Position.Z;
                }

                // A run of quads ends when the next sorted texture differs or there are no more
                // quads. The default handle marks the end of the list.
                GraphicsResourceHandle nextTextureHandle = default(GraphicsResourceHandle);
                // The last quad has no next texture, so the default handle forces a flush.
                if (j + 1 < shadowCount)
                {
                    nextTextureHandle = shadowTextures[j + 1];
                }
                
                // Emits one decal call for the run just finished. Its bounds come from the min/max
                // corners gathered since the last flush, and the call covers the vertices and
                // indices from sv/si up to v/i.
                if (!texture.Equals(nextTextureHandle))
                {
                    Vector3 extend;
                    // Half of the run's span on each axis. For example, x from -2 to 6 gives an
                    // extent of 4 and a centre of 2.
                    extend.X = (maxx - minx) * 0.5f;
                    extend.Y = (maxy - miny) * 0.5f;
                    extend.Z = (maxz - minz) * 0.5f;

                    Vector3 center;
                    center.X = minx + extend.X;
                    center.Y = miny + extend.Y;
                    center.Z = minz + extend.Z;

                    // One decal call per texture run.
                    var callList = Renderer.Push(Renderer.Type.Decal, 1);

                    var calls = callList.calls;
                    var callListIndex = callList.Index;
                    callList.centers[callListIndex] = center;
                    callList.extends[callListIndex] = extend;
                    UberEffectMaterial material;
                    material = default(UberEffectMaterial);
                    // The only material fields set are the shadow texture, a white albedo colour
                    // and the renderer's reflectance factor; the rest stay at default.
                    material.Albedo = texture;
                    material.AlbedoColor = Vector4.One;
                    material.ReflectanceFactor = Renderer.reflectanceFactor;
                    
                    // Covers the run's range of the scratch buffers. For example, two quads in one
                    // run give 12 indices, so PrimitiveCount is 4 and VertexCount is 8.
                    calls[callListIndex] = new UberCall
                    {
                        IndexBufferHandle = float3BufferInt,
                        VertexBufferHandle = float3Buffer,
                        StartIndex = si,
                        PrimitiveCount = (i - si) / 3,
                        VertexOffset = sv,
                        VertexCount = v - sv,
                        MaterialIndex = Renderer.RegisterMaterial(ref material),
                        UberEffectHandle = Renderer.UberEffectHandle ,
                        BufferType = BufferType.UserBuffer,
                        PrimitiveIndex = -1
                    };
                    // Identity, because the vertices were already moved into camera-relative world
                    // space above.
                    callList.meshToWorldMatrices[callListIndex] = Matrix.Identity;
                    // The call position is taken from the last shadow in the run.
                    callList.positions[callListIndex] = shadowPositions[vertIndex];

                    // The bounds and run offsets are reset so the next texture run starts fresh.
                    minx = float.MaxValue;
                    miny = float.MaxValue;
                    minz = float.MaxValue;
                    maxx = float.MinValue;
                    maxy = float.MinValue;
                    maxz = float.MinValue;
                    
                    sv = v;
                    si = i;
                }
            }
        }

#region Animations

        /// <summary>
        /// Registers the animation on the shared model, then makes sure this instance's array is
        /// long enough to hold its id.
        /// </summary>
        internal static int CreateAnimation(int modelInstanceId, string[] nodes, float timeMultiplier, string animationName)
        {
            // The instance supplies only the model slot; the animation itself is added to the
            // shared model.
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];

            // The returned id indexes the model's animation list, and from here on the instance's
            // array as well.
            var animationId = sceneryModel.CreateAnimation(nodes, animationName);
            // Other instances of the same model keep their shorter arrays; GetAnimationPercentage
            // and UpdateAnimations check the length before indexing.
            if ((animationId) >= modelInstanceData.AnimationInstances.Length)
            {
                // Lengthened just enough to hold the id. For example, a length of 2 and an id of 4
                // give length 5, leaving slots 2 and 3 at default.
                Array.Resize(ref modelInstanceData.AnimationInstances, animationId + 1);
            }
            // The slot is overwritten, so calling this again for an existing id restarts that
            // animation's state on this instance.
            modelInstanceData.AnimationInstances[animationId] = new AnimationInstance() { timeMultiplier = timeMultiplier, animationID = animationId };

            return animationId;
        }
        

        /// <summary>
        /// Empties both the pose queue and the updated-instance list. Until it is called, both keep
        /// their entries, and once 2048 are queued further requests are not queued.
        /// </summary>
        public static void ResetUpdatedAnimationsList()
        {
            updatedModelInstanceCount = 0;
            updatedAnimatedPercentageCount = 0;
        }

        /// <summary>
        /// Jumps the animation straight to a given fraction and stops playback. The change is
        /// queued for UpdateAnimations, but only when it moves more than epsilon or force is set.
        /// Zero-length animations are ignored, and so are requests made once 2048 are already
        /// queued.
        /// </summary>
        internal static void SetAnimationPercentage(int modelInstanceId, int animationID, float percentage, bool force = false, float epsilon = 0.001f)
        {
            // -1 stands for no animation.
            if (animationID == -1)
            {
                return;
            }

            if (updatedAnimationPercentages == null)
            {
                updatedAnimationPercentages = new AnimationPercentageUpdateItem[2048];
            }

            // With the queue full, the request is dropped entirely, including the percentage
            // change.
            if (updatedAnimatedPercentageCount < updatedAnimationPercentages.Length)
            {
                // Read before the duration check, from the instance's own array.
                var currentPercentage = GetAnimationPercentage(modelInstanceId, animationID);
                ref var modelInstanceData = ref modelInstances[modelInstanceId];
                // An animation of zero length is ignored.
                if(models[modelInstanceData.ModelIndex].GetAnimationDuration(animationID) == 0)
                {
                    return;
                }
                
                // Uses the non-short-circuit | so either a large enough change or force queues it.
                // For example, current 0.5 and requested 0.5005 differ by 0.0005, below the 0.001
                // default, so nothing happens without force.
                if (Math.Abs(currentPercentage - percentage) > epsilon | force)
                {
                    ref var animationInstance = ref modelInstanceData.AnimationInstances[animationID];
                    // Only animationPercent is set; currentTime is left as it was.
                    animationInstance.animationPercent = percentage;

                    ref var updateNode = ref updatedAnimationPercentages[updatedAnimatedPercentageCount];
                    // Playback stops so UpdateModelAnimations does not overwrite the jump on its
                    // next tick.
                    animationInstance.isPlaying = false;
                    updateNode.animationID = animationID;
                    updateNode.modelInstanceID = modelInstanceId;
                    updatedAnimatedPercentageCount++;
                }
            }
        }

        /// <summary>
        /// Queues a pose update for an animation that UpdateModelAnimations has already advanced.
        /// </summary>
        private static void SetAnimationPercentage_Internal(int modelInstanceID, ref ModelInstanceData modelInstance, ref AnimationInstance animationInstance, bool force = false, float epsilon = 0.001f)
        {
            // Same lazy allocation as in SetAnimationPercentage; whichever runs first creates the
            // queue.
            if (updatedAnimationPercentages == null)
            {
                updatedAnimationPercentages = new AnimationPercentageUpdateItem[2048];
            }

            // With the queue full, the update is dropped, though the animation time has already
            // advanced.
            if (updatedAnimatedPercentageCount < updatedAnimationPercentages.Length)
            {
                // Zero-length animations are not queued.
                if(models[modelInstance.ModelIndex].GetAnimationDuration(animationInstance.animationID) == 0)
                {
                    return;
                }

                // Only the ids are queued; UpdateAnimations reads the percentage from the instance
                // when it applies the pose.
                ref var updateNode = ref updatedAnimationPercentages[updatedAnimatedPercentageCount];
                updateNode.animationID = animationInstance.animationID;
                updateNode.modelInstanceID = modelInstanceID;
                updatedAnimatedPercentageCount++;
            }

        }

        /// <summary>
        /// Names of all animations on the shared model, in id order from 0.
        /// </summary>
        internal static string[] GetModelAnimations(int modelInstanceId)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            var numAnims = sceneryModel.GetAnimationsCount();
            List<string> AnimNames = new List<string>();
            for(int i=0; i < numAnims; i++)
            {
                AnimNames.Add(sceneryModel.GetAnimationName(i));
            }
            return AnimNames.ToArray();
        }

        /// <summary>
        /// Returns 0 for -1 and for ids beyond this instance's array, for example an animation
        /// added to the model through another instance.
        /// </summary>
        internal static float GetAnimationPercentage(int modelInstanceId, int animationID)
        {
            if (animationID == -1)
            {
                return 0;
            }
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            if (animationID < modelInstanceData.AnimationInstances.Length)
            {
                return modelInstanceData.AnimationInstances[animationID].animationPercent;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Plays on a loop from the current time up to the full duration; UpdateModelAnimations
        /// wraps it back to 0 at the end.
        /// </summary>
        internal static void Play(int modelInstanceId, int animationID)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            ref var animationInstance = ref modelInstanceData.AnimationInstances[animationID];
            var duration = sceneryModel.GetAnimationDuration(animationID);
            // Setting isPlaying is what makes UpdateModelAnimations advance this animation.
            animationInstance.isPlaying = true;
            animationInstance.isRepeating = true;
            animationInstance.targetTime = duration;
        }

        /// <summary>
        /// Plays once, forwards or backwards from the current time, and stops at the given
        /// fraction. For example, a 4 s animation with 0.25 targets 1 s.
        /// </summary>
        internal static void PlayTo(int modelInstanceId, int animationID, float percentage)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            ref var animationInstance = ref modelInstanceData.AnimationInstances[animationID];

            // Exact float comparison; when the fraction already matches, nothing is started.
            if(animationInstance.animationPercent == percentage)
            {
                return;
            }
            
            var duration = sceneryModel.GetAnimationDuration(animationID);
            animationInstance.isPlaying = true;
            animationInstance.isRepeating = false;
            // The target is an absolute time, so moving towards a lower fraction runs the
            // animation backwards.
            animationInstance.targetTime = duration * percentage;
        }

        /// <summary>
        /// Moves each playing animation's current time towards its target at dt * timeMultiplier,
        /// clamped to 0..duration. A non-repeating animation stops at its target or at either end.
        /// A repeating one wraps to 0 at the end.
        /// </summary>
        internal static void UpdateModelAnimations(int modelInstanceId, float dt)
        {
            ref var modelInstanceData = ref modelInstances[modelInstanceId];
            ref var sceneryModel = ref models[modelInstanceData.ModelIndex];
            // Returns when the model slot has been released by Destroy.
            if(sceneryModel == null)
            {
                return;
            }
            var length = modelInstanceData.AnimationInstances.Length;
            // Every animation slot of this instance is visited; only playing ones change.
            for (int i = 0; i < length; i++)
            {
                ref var animationInstance = ref modelInstanceData.AnimationInstances[i];
                // Duration is looked up by the stored animation id on the shared model.
                var animDuration = sceneryModel.GetAnimationDuration(animationInstance.animationID);
                if (animationInstance.isPlaying)
                {
                    // Kept to tell whether this tick moved the time.
                    var oldCurrentTime = animationInstance.currentTime;
                    
                    // Move current time towards target time
                    if (animationInstance.currentTime > animationInstance.targetTime)
                    {
                        // Steps down towards a lower target without passing it. For example,
                        // current 2, target 1, dt 0.5 and speed 1 give 1.5.
                        animationInstance.currentTime -= dt * animationInstance.timeMultiplier;
                        animationInstance.currentTime = Math.Max(animationInstance.targetTime, animationInstance.currentTime);
                    }
                    else if (animationInstance.currentTime < animationInstance.targetTime)
                    {
                        // Steps up towards a higher target, capped at the target.
                        animationInstance.currentTime += dt * animationInstance.timeMultiplier;
                        animationInstance.currentTime = Math.Min(animationInstance.targetTime, animationInstance.currentTime);
                    }

                    // Clamped into 0 to duration, whatever the target or step size.
                    animationInstance.currentTime = (float)Math.Min(animDuration, Math.Max(0.0, animationInstance.currentTime));

                    if (!animationInstance.isRepeating)
                    {
                        // A one-shot animation stops at either end or on reaching its target.
                        if (animationInstance.currentTime >= animDuration ||
                            animationInstance.currentTime < 0 ||
                            animationInstance.currentTime == animationInstance.targetTime)
                        {
                            animationInstance.isPlaying = false;
                        }
                    }
                    else
                    {
                        // A repeating animation that reaches the end restarts at 0 with its target
                        // still at the full duration, so it keeps running forwards.
                        if (animationInstance.currentTime >= animDuration)
                        {
                            animationInstance.targetTime = animDuration;
                            animationInstance.currentTime = 0;
                        }
                    }

                    // The fraction is time over duration; for example, 1.5 s of a 3 s animation
                    // gives 0.5.
                    animationInstance.animationPercent = (float)(animationInstance.currentTime / animDuration);
                    // A copy of the fraction just computed.
                    animationInstance.lastPercentage = animationInstance.animationPercent;

                    // Changes are queued when the time moved, and also whenever it sits within
                    // 0.01 of either end, so the final pose is always applied.
                    if(oldCurrentTime != animationInstance.currentTime || 
                       Math.Abs(animationInstance.currentTime - animDuration) < 0.01f || 
                       animationInstance.currentTime < 0.01f)
                    {
                        // Queues a pose update for UpdateAnimations to apply.
                        SetAnimationPercentage_Internal(modelInstanceId, ref modelInstanceData, ref animationInstance);

                        // Unlike SetNodeTransform, this append does not check for duplicates, so
                        // an instance with several moving animations can be listed more than once.
                        if (updatedModelInstanceCount < updatedModelInstances.Length)
                            updatedModelInstances[updatedModelInstanceCount++] = modelInstanceId;
                    }
                }
            }
        }


        /// <summary>
        /// First applies every queued animation pose to its skeleton, adding each instance to the
        /// updated list at most once. Then every listed skeleton is recomputed once and its
        /// bounding box rebuilt, so bounds follow the animated pose.
        /// </summary>
        public static void UpdateAnimations()
        {
            // First pass applies every queued pose in queue order.
            for (int i = 0; i < updatedAnimatedPercentageCount; i++)
            {
                ref var updateDate = ref updatedAnimationPercentages[i];
                ref var modelInstance = ref modelInstances[updateDate.modelInstanceID];

                // Skips entries for destroyed instances, whose animation array is null, and ids
                // beyond this instance's array.
                if (modelInstance.AnimationInstances != null && updateDate.animationID < modelInstance.AnimationInstances.Length)
                {
                    ref var animationInstance = ref modelInstance.AnimationInstances[updateDate.animationID];
                    ref var model = ref models[modelInstance.ModelIndex];
                    // The shared model writes the pose for this animation's percentage into the
                    // instance's skeleton.
                    model.UpdateAnimationPercentage(updateDate.animationID, modelInstance.skeleton, ref animationInstance);

                    // A linear search keeps each instance at most once for entries added here;
                    // entries already in the list from other sources are left as they are.
                    if (updatedModelInstanceCount < updatedModelInstances.Length)
                    {
                        bool found = false;
                        for (int j = 0; j < updatedModelInstanceCount; j++)
                        {
                            if (updatedModelInstances[j] == updateDate.modelInstanceID)
                                found = true;
                        }
                        if (!found)
                            updatedModelInstances[updatedModelInstanceCount++] = updateDate.modelInstanceID;
                    }
                }
            }

            // Second pass: every listed instance has its skeleton recomputed and then its box
            // rebuilt from the new pose.
            for (int i = 0; i < updatedModelInstanceCount; i++)
            {
                var modelInstanceID = updatedModelInstances[i];
                ref var modelInstance = ref modelInstances[modelInstanceID];
                // Destroyed instances have a null skeleton and are skipped.
                if (modelInstance.skeleton != null)
                {
                    // The skeleton is updated before UpdateBoundingBox, which reads its absolute
                    // transforms.
                    modelInstance.skeleton.Update();
                    UpdateBoundingBox(ref modelInstance);
                }
            }
        }

        #endregion

        #region ackwards compatability

        /// <summary>
        /// The radius is cached on the shared model from the first instance that asks for it. It is
        /// the length of the box's Max corner, not of the full box.
        /// </summary>
        internal static float GetBoundingRadius(int modelInstanceIndex)
        {
            // The radius is cached on the shared model, so all its instances return the same
            // value.
            int modelIndex = modelInstances[modelInstanceIndex].ModelIndex;

            // 0 means not yet computed; a model whose radius really is 0 recomputes on every call.
            if (models[modelIndex].Radius == 0)
            {
                var bbox = GetBoundingBox(modelInstanceIndex);
                // For example, a Max corner of (3, 4, 0) gives a radius of 5, whatever the Min
                // corner is.
                var radius = bbox.Max.Length();
                models[modelIndex].Radius = radius;
                return radius;
            }
            else
            {
                return models[modelIndex].Radius;
            }
        }

        /// <summary>
        /// The model-space box from the last UpdateBoundingBox of this instance, not a world-space
        /// box.
        /// </summary>
        public static BoundingBox GetBoundingBox(int modelInstanceIndex)
        {
            return modelInstances[modelInstanceIndex].BoundingBox;
        }

        /// <summary>
        /// Returns the shared model, which is null once the model's last instance has been
        /// destroyed.
        /// </summary>
        internal static SceneryModel GetSceneryModel(int modelInstanceIndex)
        {
            int modelIndex = modelInstances[modelInstanceIndex].ModelIndex;
            return models[modelIndex];
        }

        internal static int GetPolygonCount(int modelInstanceIndex)
        {
            // Ids outside the instance array give 0.
            if (modelInstanceIndex > (modelInstances.Length - 1) || modelInstanceIndex < 0)
            {
                return 0;
            }
            int modelIndex = modelInstances[modelInstanceIndex].ModelIndex;
            // A released model slot also gives 0.
            if (models[modelIndex] == null)
            {
                return 0;
            }
            return models[modelIndex].PolygonCount;
        }

        internal static int GetPrimitiveCount(int modelInstanceIndex)
        {
            // Same id range guard as GetPolygonCount.
            if (modelInstanceIndex > (modelInstances.Length - 1) || modelInstanceIndex < 0)
            {
                return 0;
            }
            int modelIndex = modelInstances[modelInstanceIndex].ModelIndex;
            return models[modelIndex].PrimitiveCount;
        }

        /// <summary>
        /// Matches by comparing the stored file name with ModelInfo.ModelPath, and updates every
        /// loaded model with that name.
        /// </summary>
        internal static void UpdateShadowValues(ModelInfo modelInfo)
        {
            // Scans every model slot; empty slots are skipped.
            for (int objectCounter = 0; objectCounter < models.Length; objectCounter++)
            {
                SceneryModel model = models[objectCounter];
                if (model != null)
                {
                    if (model.Filename == modelInfo.ModelPath)
                    {
                        // Shadow settings live on the shared model, so every instance of it
                        // changes, and BatchShadows reads them again next frame.
                        model.ShadowXSize = modelInfo.ShadowXSize;
                        model.ShadowZSize = modelInfo.ShadowZSize;
                        model.ShadowZOffset = modelInfo.ShadowZOffset;
                    }
                }
            }
        }

        /// <summary>
        /// Changes the shadow settings of the model behind this instance, which every other
        /// instance of the same model shares.
        /// </summary>
        internal static void UpdateShadowValues(int sceneryManagerObjectID, float shadowSizeX, float shadowSizeZ, float shadowZOffset)
        {
            int modelIndex = modelInstances[sceneryManagerObjectID].ModelIndex;
            SceneryModel model = models[modelIndex];
            if (model != null)
            {
                model.ShadowXSize = shadowSizeX;
                model.ShadowZSize = shadowSizeZ;
                model.ShadowZOffset = shadowZOffset;
            }
        }



        #endregion
    }
}
