using UnityEngine;

//an attempt at producing an object pool that supports monobehaviours ( because monobehaviours can't use pool.cs )
//pretty much just a first try, doesn't actually do any safety checks or keep track of what is removed, etc, so if you use this directly, you'll probably break something
//and there's no auto-maximize array function either. Will need to expand the first array, etc... nonetheless, this is a fast way to make a pool, so it could be better for some situations
public class GenericList<T> where T : class
{
	/// <summary>
	/// Index 0 is never handed out, so a valid slot number is always 1 or more.
	/// </summary>
	public T[] items;
	int[] freeSlots;
	int lastIndex;
	
	public GenericList()
		:this(255)
	{}
	
	/// <summary>
	/// freeSlots works as a stack whose top is lastIndex. With size 255 it holds slots 1..254, so
	/// 254 adds fit before a remove is needed.
	/// </summary>
	public GenericList(int size)
	{
		items = new T[size];
		freeSlots = new int[size-1];
		items[0] = null;
		for(int i = 1; i < size; i++)
		{
			freeSlots[i-1] = i;
			items[i] = null;
		}
		lastIndex = freeSlots.Length-1;
	}
	
	public int add(T obj)
	{
		int slot = findEmptySlot();
		items[slot] = obj;
		
		return slot;
	}
	
	/// <summary>
	/// The freed index goes on top of the stack, so the next add reuses it first.
	/// </summary>
	public void remove(int i)
	{
		lastIndex++;
		freeSlots[lastIndex] = i;
		this.items[i] = null;
	}
	
	int findEmptySlot()
	{
		int ret = freeSlots[lastIndex];
		lastIndex--;
		return ret;
	}
}
