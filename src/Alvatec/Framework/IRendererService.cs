namespace Alvatec.Framework
{
    /// <summary>
    /// The service key under which RendererComponent registers itself.
    /// </summary>
    public interface IRendererService
    {
    }
}
