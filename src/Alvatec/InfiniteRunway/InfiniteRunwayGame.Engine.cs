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
            public PageBase MainState => container.CurrentPage;

            public void PushState(PageBase page) => container.Navigate(page);

            public void PopState() => container.GoBack();

            public void Navigate<T>(LaunchData data) where T : PageBase, new() => container.Navigate(new T());

            public void Back(LaunchData data) => container.GoBack();
        }

        extension(AssetManager assets)
        {
            /// <summary>
            /// An image control showing the picture of that name, e.g. "SettingsPattern.png", or a
            /// font, e.g. "SSEuler.xnb".
            /// </summary>
            public T GetAsset<T>(string name) where T : class => typeof(T) == typeof(DynamicSpriteFont)
                ? (T)(object)new DynamicSpriteFont(Path.GetFileNameWithoutExtension(name))
                : (T)(object)new Image { Bitmap = assets.LoadTexture(ApplicationInfo.AssetFile, Path.ChangeExtension(name, null)) };
        }

        extension(Alvatec.Framework.RenderingContext context)
        {
            /// <summary>
            /// Whether the mouse button is held down.
            /// </summary>
            public bool IsMouseDown => Microsoft.Xna.Framework.Input.Mouse.GetState().LeftButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed;
        }
    }
}

namespace Alvatec.InfiniteRunway
{
    public enum LaunchType { Push, Pop }

    /// <summary>
    /// How a page is opened or left, and what it is given.
    /// </summary>
    public class LaunchData
    {
        public LaunchData(LaunchType type, string data)
        {
            Type = type;
            Data = data;
        }

        public LaunchType Type { get; }

        public string Data { get; }
    }

    /// <summary>
    /// The app's links: their pages are not opened from here (nothing leaves this computer); the
    /// address is shown.
    /// </summary>
    public class ApgCodeService
    {
        public enum Link { Facebook, Twitter, Instagram, YouTube }

        public void OpenSocials(Link link)
        {
            ModalAlert.Show(link.ToString(), link.ToString());
        }

        public void OpenWebUrl(string title, string caption, string url)
        {
            ModalAlert.Show(caption, url);
        }
    }
}
