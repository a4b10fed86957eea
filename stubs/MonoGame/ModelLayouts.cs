// Stand-in for the customised MonoGame's flat model layout: all mesh parts in one array, meshes as part ranges, bones with their mesh index, parts with their bounds, bone and material slot.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public static class ModelLayouts
    {
        private sealed class Layout
        {
            public ModelMeshPart[] Parts;
            public string[] MeshNames;
            public Dictionary<string, object>[] PartTags;
            public Matrix[] BoneTransforms;
        }

        private sealed class Range
        {
            public int Start;
            public int End;
        }

        private sealed class PartInfo
        {
            public ModelMesh Mesh;
            public int MaterialIndex = -1;
        }

        private static readonly ConditionalWeakTable<Model, Layout> layouts = new ConditionalWeakTable<Model, Layout>();
        private static readonly ConditionalWeakTable<ModelMesh, Range> meshRanges = new ConditionalWeakTable<ModelMesh, Range>();
        private static readonly ConditionalWeakTable<ModelBone, object> boneMeshes = new ConditionalWeakTable<ModelBone, object>();
        private static readonly ConditionalWeakTable<ModelMeshPart, PartInfo> partInfos = new ConditionalWeakTable<ModelMeshPart, PartInfo>();

        /// <summary>
        /// Parts are numbered mesh by mesh in the order of Model.Meshes; a bone's mesh is the first
        /// mesh it is the parent bone of.
        /// </summary>
        private static Layout GetLayout(Model model)
        {
            return layouts.GetValue(model, m =>
            {
                var parts = new List<ModelMeshPart>();
                var names = new string[m.Meshes.Count];
                for (int i = 0; i < m.Meshes.Count; i++)
                {
                    ModelMesh mesh = m.Meshes[i];
                    names[i] = mesh.Name ?? string.Empty;
                    var range = new Range { Start = parts.Count };
                    parts.AddRange(mesh.MeshParts);
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        partInfos.AddOrUpdate(part, new PartInfo { Mesh = mesh });
                    }
                    range.End = parts.Count;
                    meshRanges.AddOrUpdate(mesh, range);
                    if (mesh.ParentBone != null && !boneMeshes.TryGetValue(mesh.ParentBone, out _))
                    {
                        boneMeshes.Add(mesh.ParentBone, i);
                    }
                }
                var tags = new Dictionary<string, object>[parts.Count];
                for (int i = 0; i < tags.Length; i++)
                {
                    tags[i] = parts[i].Tag as Dictionary<string, object>;
                }
                return new Layout { Parts = parts.ToArray(), MeshNames = names, PartTags = tags, BoneTransforms = new Matrix[m.Bones.Count] };
            });
        }

        private static PartInfo Info(ModelMeshPart part)
        {
            return partInfos.TryGetValue(part, out PartInfo info) ? info : null;
        }

        extension(Model model)
        {
            public ModelMeshPart[] Parts => GetLayout(model).Parts;

            public int PartCount => GetLayout(model).Parts.Length;

            public int MeshCount => model.Meshes.Count;

            public int BoneCount => model.Bones.Count;

            public string[] MeshNames => GetLayout(model).MeshNames;

            public object PartTags => GetLayout(model).PartTags;

            public string[] BoneNames => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(model.Bones, b => b.Name));

            /// <summary>
            /// The stock layout's parts already hold their own index buffers: there is nothing to rebuild.
            /// </summary>
            public void RebuildIndexBuffers()
            {
                GetLayout(model);
            }

            /// <summary>
            /// Each bone's transform relative to its parent, read afresh from the bones on every access.
            /// </summary>
            public Matrix[] BoneTransforms
            {
                get
                {
                    Matrix[] transforms = GetLayout(model).BoneTransforms;
                    model.CopyBoneTransformsTo(transforms);
                    return transforms;
                }
            }
        }

        extension(ModelMesh mesh)
        {
            /// <summary>
            /// Known once a member of the model's layout (Parts, PartCount, MeshNames, ...) has been read.
            /// </summary>
            public int PartStart => meshRanges.TryGetValue(mesh, out Range range) ? range.Start : 0;

            public int PartEnd => meshRanges.TryGetValue(mesh, out Range range) ? range.End : 0;
        }

        extension(ModelBone bone)
        {
            /// <summary>
            /// -1 for a bone that owns no mesh.
            /// </summary>
            public int MeshIndex => boneMeshes.TryGetValue(bone, out object index) ? (int)index : -1;
        }

        extension(ModelMeshPart part)
        {
            public GraphicsResourceHandle VertexBufferHandle => part.VertexBuffer?.Handle ?? default(GraphicsResourceHandle);

            public GraphicsResourceHandle IndexBufferHandle => part.IndexBuffer?.Handle ?? default(GraphicsResourceHandle);

            public GraphicsResourceHandle BasicEffectHandle => part.Effect?.Handle ?? default(GraphicsResourceHandle);

            public int VertexCount => part.NumVertices;

            /// <summary>
            /// The part's bounds in its bone's space, taken from its mesh's bounding sphere (extents are half sizes).
            /// </summary>
            public Vector3 Center => Info(part)?.Mesh?.BoundingSphere.Center ?? Vector3.Zero;

            public Vector3 Extents => new Vector3(Info(part)?.Mesh?.BoundingSphere.Radius ?? 0f);

            public int BoneIndex => Info(part)?.Mesh?.ParentBone?.Index ?? 0;

            /// <summary>
            /// -1 until a user gives the part a slot in its material array.
            /// </summary>
            public int MaterialIndex
            {
                get => Info(part)?.MaterialIndex ?? -1;
                set => partInfos.GetValue(part, p => new PartInfo()).MaterialIndex = value;
            }
        }
    }
}
