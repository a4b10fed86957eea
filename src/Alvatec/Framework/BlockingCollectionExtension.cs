/*
 * Empties a BlockingCollection by taking items one at a time and discarding them until Count is
 * zero. A null collection throws ArgumentNullException.
 */
using System;
using System.Collections.Concurrent;

namespace Alvatec.Framework
{
    public static class BlockingCollectionExtension
    {
        public static void Clear<T>(this BlockingCollection<T> blockingCollection )
        {
            if (blockingCollection == null)
                throw new ArgumentNullException( "blockingCollection" );

            while( blockingCollection.Count > 0 )
            {
                T item;
                blockingCollection.TryTake( out item );
            }
        }
    }
}
