/*
 * Game component that registers itself as the game's IRendererService and as a component when
 * constructed. It hands out RenderingContext objects bound to the game's content manager, graphics
 * device and a given render target. Its Initialize, LoadContent and Draw overrides only call the
 * base class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public class RendererComponent : DrawableGameComponent,
        IRendererService
    {
        #region Properties

        /// <summary>
        /// Static, so every instance shares it and the last one constructed sets it.
        /// </summary>
        public static string FontDirectory { get; private set; }
        #endregion
        
        #region Methods
        public RendererComponent(Game game, string fontDirectory)
            : base(game)
        {
            FontDirectory = fontDirectory;
            
            // register service
            game.Services.AddService(typeof(IRendererService), this);
            
            // register component
            game.Components.Add(this);
        }
        
        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public RenderingContext CreateContext(RenderTarget2D renderTarget)
        {
            return new RenderingContext(Game.Content, Game.GraphicsDevice, renderTarget);
        }
        #endregion
    }
}
