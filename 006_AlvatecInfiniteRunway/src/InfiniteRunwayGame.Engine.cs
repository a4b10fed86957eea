using System.IO;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The running game as pages built in code reach it (Engine.Current, InfiniteRunwayGame.Client):
    /// its assets, its settings (read and written back to Settings.json), its page stack and the
    /// interface sounds.
    /// </summary>
    public static class EngineExtensions
    {
        extension(InfiniteRunwayGame)
        {
            public static InfiniteRunwayGame Current => InfiniteRunwayGame.Instance;

            public static InfiniteRunwayGame Client => InfiniteRunwayGame.Instance;
        }

        extension(InfiniteRunwayGame game)
        {
            public AssetManager AssetManager => Alvatec.InfiniteRunway.AssetManager.Manager;

            public InfiniteRunwayGame SettingsManager => game;

            public WindowContainer GameStateManager => WindowContainer.Instance;

            public UISound OneShotSoundEffects => ThemeManager.Shared.Sound;

            public T Read<T>() where T : ApplicationSettings => (T)game.Settings;

            public void Write(ApplicationSettings settings)
            {
                game.Settings = settings;
                ApplicationSettings.Instance = settings;
                game.SaveSettings();
            }
        }

        extension(WindowContainer container)
        {
            public void PopState() => container.GoBack();
        }

        extension(AssetManager assets)
        {
            /// <summary>
            /// An image control showing the picture of that name, e.g. "SettingsPattern.png".
            /// </summary>
            public T GetAsset<T>(string name) where T : Image, new() => new T { Bitmap = assets.LoadTexture(ApplicationInfo.AssetFile, Path.ChangeExtension(name, null)) };
        }
    }
}
