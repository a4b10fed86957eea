using System.Reflection;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Decides whether a control can bind to a property of an object: the property must be
    /// readable on that object.
    /// </summary>
    public static class UIControlBindingResolver
    {
        public static bool Resolve(object instance, PropertyInfo property, StateHandle handle)
        {
            return property.CanRead && property.DeclaringType.IsInstanceOfType(instance);
        }
    }
}
