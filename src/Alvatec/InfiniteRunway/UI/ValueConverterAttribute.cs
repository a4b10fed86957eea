/*
 * Records a converter type for whatever it is applied to. Type stays settable, and several of
 * these attributes may be placed on one target.
 */
using System;

namespace Alvatec.InfiniteRunway.UI
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    internal sealed class ValueConverterAttribute : Attribute
    {
        Type type;

        public ValueConverterAttribute(Type type)
        {
            Type = type;
        }

        public Type Type
        {
            get{ return type; }
            set{ type = value; }
        }
    }
}
