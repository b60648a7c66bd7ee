/*
 * Recycles fixed-size byte buffers. Allocate pops a free buffer or makes a new one and records it
 * as in use. Deallocate returns a buffer to the free stack and, along the way, reclaims any in-use
 * buffer whose 10-second expiration has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DataPool {
	private class DataPoolItem {
		public byte[] data;
		public float expiration;
		
		//10s lifetime once deallocated, a sufficiently high number
		//since packet loss + lag of 2000ms (1 second) would be 4s
		//the maximum number of packets would be 3 resends from reliable
		//udp for a realtime network connection
		public DataPoolItem(int size) {
			data = new byte[size];
			expiration = Time.time + 10;
		}
	}
	
	/// <summary>
	/// pool size - set always when constructing pool
	/// </summary>
	private int poolSize;
	private Stack<DataPoolItem> items;
	private LinkedList<DataPoolItem> allocatedItems;
	
	public DataPool(int size) {
		poolSize = size;
		items = new Stack<DataPoolItem>();
		allocatedItems = new LinkedList<DataPoolItem>();
	}
	
	public byte[] Allocate() {
		DataPoolItem item;
		if (items.Count == 0) {
			item = new DataPoolItem(poolSize);
		} else {
			item = items.Pop();
			
			//pop an extra item so querys go quicker
			if (items.Count > 100) {
				// When more than 100 buffers are free, a second one is popped and dropped,
				// shrinking the stack by one per allocation.
				items.Pop();
			}
		}
		
		// Expiration restarts on every hand-out, so an in-use buffer is reclaimed 10 s after it
		// was allocated even if never returned.
		item.expiration = Time.time + 10;
		allocatedItems.AddLast(item);
		return item.data;
	}
	
	public void Deallocate(byte[] bytes) {
		if (allocatedItems.Count == 0) {
			return;
		}
		// Buffers of any other length were not made by this pool and are ignored.
		if (bytes.Length != poolSize) {
			return;
		}

		
		// The scan runs from the newest entry backwards and stops at the matching buffer. Expired
		// entries it passes are reclaimed too, and an unknown buffer makes it scan the whole list.
		var node = allocatedItems.Last;
		while (node != null) {
			DataPoolItem item = node.Value;
			if (item != null && (item.data == bytes ||
				Time.time > item.expiration)) {
				
				items.Push(item);
				allocatedItems.Remove(node);
				
				if (item.data == bytes) {
					break;
				}
			}
			
			node = node.Previous;
		}
	}
}
