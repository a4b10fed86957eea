using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The assets the UI loaded, by name: textures are PNG files under the asset folder, loaded
    /// once and kept until they are unloaded.
    /// </summary>
    public class AssetManager
    {
        public static AssetManager Manager = new AssetManager();

        private Dictionary<string, ArrayElement> assets = new Dictionary<string, ArrayElement>();

        /// <summary>
        /// The texture at file/name.png, e.g. "UI/Logo_Full" is Content/UI/Logo_Full.png.
        /// </summary>
        public Texture2D LoadTexture(string file, string name)
        {
            if (!assets.TryGetValue(name, out ArrayElement asset))
            {
                Texture2D texture;
                using (Stream stream = TitleContainer.OpenStream(Path.Combine(file, Path.HasExtension(name) ? name : name + ".png")))
                    texture = Texture2D.FromStream(RenderingContext.Instance.GraphicsDevice, stream);
                asset = new ArrayElement { Name = name, File = file, Type = ApplicationInfo.AssetTypes.Texture, Asset = texture };
                assets.Add(name, asset);
            }
            return (Texture2D)asset.Asset;
        }

        public Stream SourceOpenStream(string name)
        {
            return TitleContainer.OpenStream(Path.Combine(ApplicationInfo.AssetFile, name));
        }

        public Texture2D LoadTexture2D(Stream stream)
        {
            return Texture2D.FromStream(RenderingContext.Instance.GraphicsDevice, stream);
        }

        /// <summary>
        /// A picture file on disk; null when there is none.
        /// </summary>
        public Texture2D LoadTexture2D(string file)
        {
            if (!File.Exists(file))
                return null;
            using (var stream = File.OpenRead(file))
                return LoadTexture2D(stream);
        }

        /// <summary>
        /// A reader over the JSON file of that name in the asset folder.
        /// </summary>
        public JsonTextReader LoadJsonFile(string file, string name)
        {
            return new JsonTextReader(new StreamReader(TitleContainer.OpenStream(Path.Combine(file, name))));
        }

        public List<string> GetContainedAssetsThatContain(ApplicationInfo.AssetTypes type)
        {
            return assets.Values.Where(a => a.Type == type).Select(a => a.Name).ToList();
        }

        public ArrayElement GetAsset(string name)
        {
            return assets[name];
        }

        public void UnloadAsset(ArrayElement asset)
        {
            (asset.Asset as Texture2D)?.Dispose();
            assets.Remove(asset.Name);
        }

        public void UnloadFile(string file)
        {
            foreach (var asset in assets.Values.Where(a => a.File == file).ToList())
                UnloadAsset(asset);
        }
    }
}
