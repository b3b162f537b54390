/*
 * Shares one ReflectionCacheEntry per Type across callers, with every access to the dictionary
 * guarded by a lock on it.
 */
using System;
using System.Collections.Generic;



namespace MsgPack
{
	public static class ReflectionCache
	{
		private static Dictionary<Type, ReflectionCacheEntry> _cache;
		
		
		static ReflectionCache()
		{
			_cache = new Dictionary<Type, ReflectionCacheEntry>();
		}
		
		
		public static ReflectionCacheEntry Lookup(Type type)
		{
	        // The entry is built outside the lock, so two threads that miss at once may each build
	        // one; the later write replaces the earlier, and both returned entries describe the
	        // same type.
	        ReflectionCacheEntry value;
	        lock (_cache)
	        {
	            if (_cache.TryGetValue(type, out value))
	            {
	                return value;
	            }
	        }

	        value = new ReflectionCacheEntry(type);
	        lock (_cache)
	        {
	            _cache[type] = value;
	        }

	        return value;
		}
		
		public static void RemoveCache(Type type)
		{
	        lock (_cache)
	        {
	            _cache.Remove(type);
	        }
		}
		
		public static void Clear()
		{
	        lock (_cache)
	        {
	        	_cache.Clear();
	        }
		}
	}
}
