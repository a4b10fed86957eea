using System;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Content manager for packaged scenery, aircraft and facade assets, loaded by their file paths
    /// when UseIsolatedStorage is set, and unloaded one by one by name or by resource handle.
    /// </summary>
    public class RenleLixContentManager : ContentManager
    {
        public RenleLixContentManager(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Asset names are file paths (with or without ".xnb") rather than names under RootDirectory.
        /// </summary>
        public bool UseIsolatedStorage { get; set; }

        /// <summary>
        /// Stock MonoGame's Load takes no rooted name: file paths load here, each once, as its
        /// other assets do.
        /// </summary>
        public override T Load<T>(string assetName)
        {
            if (!UseIsolatedStorage)
                return base.Load<T>(assetName);
            string key = assetName.Replace('\\', '/');
            if (LoadedAssets.TryGetValue(key, out object asset) && asset is T loaded)
                return loaded;
            T result = ReadAsset<T>(assetName, null);
            LoadedAssets[key] = result;
            return result;
        }

        protected override Stream OpenStream(string assetName)
        {
            if (!UseIsolatedStorage)
                return base.OpenStream(assetName);
            return File.OpenRead(assetName.EndsWith(".xnb", StringComparison.OrdinalIgnoreCase) ? assetName : assetName + ".xnb");
        }

        public void Unload(string assetName)
        {
            UnloadAsset(LoadedAssets.ContainsKey(assetName) ? assetName : assetName.Replace('\\', '/'));
        }

        public void Unload(GraphicsResourceHandle handle)
        {
            var resource = GraphicsResource.GetResourceFromHandle<GraphicsResource>(handle);
            foreach (var asset in LoadedAssets)
            {
                if (resource != null && asset.Value == resource)
                {
                    UnloadAsset(asset.Key);
                    return;
                }
            }
        }

        /// <summary>
        /// Disposes a resource made for a loaded asset (a model part's buffers or effect) rather than
        /// loaded itself.
        /// </summary>
        public void DisposeSharedResource(GraphicsResourceHandle handle)
        {
            GraphicsResource.GetResourceFromHandle<GraphicsResource>(handle)?.Dispose();
        }
    }
}
