// Stands in for ClipperLib's Clipper class; callers only hold it in a field and import it statically.
namespace ClipperLib
{
    public class Clipper
    {
    }
}
