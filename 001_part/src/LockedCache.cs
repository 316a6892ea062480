/*
 * Caches values per key behind a ReaderWriterLockSlim, so lookups share a read lock while inserts
 * take the write lock.
 */
using System.Collections.Generic;
using System.Threading;
using System;
internal sealed class LockedCache<T0,T1>
{
    private Dictionary<T0,T1> items = new Dictionary<T0,T1>();
    private ReaderWriterLockSlim itemsLock = new ReaderWriterLockSlim();
    public T1 GetOrCreate(T0 key, Func<T1> factory) {
        itemsLock.EnterReadLock();
        try {
            T1 existing;
            if (items.TryGetValue(key, out existing)) {
                return existing;
            }
        } finally {
            itemsLock.ExitReadLock();
        }
        // The read lock is released before the write lock is taken, so another thread may insert
        // the key in between, and the second lookup keeps that first value. The factory runs while
        // the write lock is held, which blocks all other access, and calling back into this cache
        // from the factory throws LockRecursionException.
        itemsLock.EnterWriteLock();
        try {
            T1 created;
            if (!items.TryGetValue(key, out created)) {
                created = factory();
                items[key] = created;
            }
            return created;
        } finally {
            itemsLock.ExitWriteLock();
        }
    }
    public bool TryGet(T0 key, out T1 value) {
        itemsLock.EnterReadLock();
        try {
            return items.TryGetValue(key, out value);
        } finally {
            itemsLock.ExitReadLock();
        }
    }
    public void Set(T0 key, T1 value) {
        itemsLock.EnterWriteLock();
        try {
            items[key] = value;
        } finally {
            itemsLock.ExitWriteLock();
        }
    }

}
