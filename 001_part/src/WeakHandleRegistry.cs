/*
 * Hands out short handles to weakly held objects, so a handle resolves to its object until it is
 * unregistered or collected.
 */
using System;
using System.Collections.Generic;

internal static class WeakHandleRegistry
{
	private static Dictionary<short, WeakReference> _dic = new Dictionary<short,WeakReference>();
	private static short _cnt = 101;

	public static short Register(Object obj) {
		// The scan starts at the counter and wraps back to 101 at Int16.MaxValue, so handles lie
		// between 101 and 32766.
		for(;;){
			if(_cnt == Int16.MaxValue) _cnt = 101;
			if(!_dic.ContainsKey(_cnt)) break;
			_cnt++;
		}
		short handle = _cnt++;
		_dic.Add(handle, new WeakReference(obj));
		return handle;			
	}

	public static void Unregister(short i) {
		_dic.Remove(i);
	}

	public static Object Resolve(short i) {
		WeakReference reference;
		// Returns null for an unknown handle or for an object that has already been collected.
		return _dic.TryGetValue(i, out reference) ? reference.Target : null;
	}
}
