// Stand-in for the customised MonoGame's resource handles: GraphicsResource.Handle and the lookups from a handle back to its resource.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public static class GraphicsResourceHandles
    {
        private static readonly object sync = new object();
        private static readonly ConditionalWeakTable<GraphicsResource, object> handles = new ConditionalWeakTable<GraphicsResource, object>();
        private static readonly Queue<ushort> freeSlots = new Queue<ushort>();
        private static GraphicsResource[] resources = new GraphicsResource[256];
        private static int[] versions = new int[256];
        private static int slotCount;

        extension(GraphicsResource resource)
        {
            /// <summary>
            /// The first read gives the resource a slot; the slot is freed, and its version moved on,
            /// when the resource is disposed, so older handles to it stop being valid.
            /// </summary>
            public GraphicsResourceHandle Handle
            {
                get
                {
                    lock (sync)
                    {
                        if (handles.TryGetValue(resource, out object boxed))
                        {
                            return (GraphicsResourceHandle)boxed;
                        }
                        ushort index;
                        if (freeSlots.Count > 0)
                        {
                            index = freeSlots.Dequeue();
                        }
                        else
                        {
                            index = (ushort)slotCount++;
                            if (slotCount > resources.Length)
                            {
                                System.Array.Resize(ref resources, resources.Length * 2);
                                System.Array.Resize(ref versions, versions.Length * 2);
                            }
                        }
                        var handle = new GraphicsResourceHandle(index, ++versions[index]);
                        resources[index] = resource;
                        handles.Add(resource, handle);
                        resource.Disposing += (sender, args) => Release(handle);
                        return handle;
                    }
                }
            }

            public static bool IsValidResourceHandle(GraphicsResourceHandle handle)
            {
                lock (sync)
                {
                    return handle.IsValidResourceHandle() && handle.Index < slotCount && versions[handle.Index] == handle.Version && resources[handle.Index] != null;
                }
            }

            /// <summary>
            /// Null for a handle that names no live resource or a resource of another type.
            /// </summary>
            public static T GetResourceFromHandle<T>(GraphicsResourceHandle handle) where T : GraphicsResource
            {
                lock (sync)
                {
                    return GraphicsResource.IsValidResourceHandle(handle) ? resources[handle.Index] as T : null;
                }
            }
        }

        private static void Release(GraphicsResourceHandle handle)
        {
            lock (sync)
            {
                if (versions[handle.Index] == handle.Version && resources[handle.Index] != null)
                {
                    resources[handle.Index] = null;
                    versions[handle.Index]++;
                    freeSlots.Enqueue(handle.Index);
                }
            }
        }
    }
}
