/*
 * Pools ATCMessagingItemButton instances in a stack. GetItem pops a cached button or creates a new
 * one, and RecycleItem resets a button and pushes it back. RemoveAll and Dispose dispose only the
 * buttons currently sitting in the stack.
 */
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
	public class ATCMessagingItemButtonCache : IDisposable
	{
		Stack<ATCMessagingItemButton> cache;

		public ATCMessagingItemButtonCache() {
			cache = new Stack<ATCMessagingItemButton>();
		}

		public ATCMessagingItemButton GetItem() {
			ATCMessagingItemButton item;

			if (cache.Count > 0) {
				item = cache.Pop();
			}
			else {
				item = this.InstanciateItem();
			}

			// Reset on every handout, so a reused button never carries over auto-send from its
			// previous use.
			item.IsAutoSend = false;
			return item;
		}

		public ATCMessagingItemButton InstanciateItem() {
			return new ATCMessagingItemButton();
		}
		
		public void RecycleItem(ATCMessagingItemButton item) {
			item.Recycle();
			this.cache.Push(item);
		}
		bool disposed;
		public void Dispose() {
			if(disposed) return;
			RemoveAll();
			disposed = true;
		}
		public void RemoveAll() {
			while(cache.Count > 0) {
				cache.Pop().Dispose();
			}
		}
	}
}
