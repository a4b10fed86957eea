/*
 * Extension methods that test any reference-typed value for null in method-call form. They work on
 * a null receiver too, because the call is static.
 */
namespace Alvatec.Framework
{
    public static class ObjectExtensions
    {
        public static bool IsNull<T>(this T value) where T : class
        {
            return value == null;
        }

        public static bool IsNotNull<T>(this T value) where T : class
        {
            return value != null;
        }
    }
}
