/*
 * Attribute naming the type that the decorated item is a response to.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC {
    public class ResponseToAttribute : Attribute {
        public ResponseToAttribute(Type type) {
            Type = type;
        }

        public Type Type { get; set; }
    }
}
