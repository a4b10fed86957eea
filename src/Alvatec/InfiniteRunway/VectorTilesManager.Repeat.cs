/*
 * Abstract base for the vector tileset managers. It holds the fetcher that subclasses load tiles
 * through and leaves IsReady to each subclass. HashQueue pairs a dictionary with a linked list of
 * the same items, along with a limit.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using LZ4;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Alvatec.InfiniteRunway;

namespace Alvatec.InfiniteRunway
{
	internal abstract class VectorTilesManager : ITileCallback
	{
		public class HashQueue<T>
		{
			private Dictionary<T, LinkedListNode<T>> dict;

			private LinkedList<T> queue;

			private int limit;

			public HashQueue()
			{
			}

			public HashQueue(int limit)
			{
			}
		}

		protected VectorTileFetcher tileSampler;

		public abstract bool IsReady();

		public VectorTilesManager(VectorTileFetcher tileSampler, int maxInvalidTilesCount)
		{
		}

		public void Invalidate(TileKey key)
		{
		}

		public void AddVisibleTiles(List<TileKey> tiles)
		{
		}
	}
}
