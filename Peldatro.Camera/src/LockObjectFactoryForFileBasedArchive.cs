/*
 * Hands out shared lock objects keyed by path-like strings and counts their users in one list,
 * which also serves as the Monitor guarding itself. Keys related by prefix share one entry.
 * GetLockObject reuses or creates an entry and raises its count, and the returned LockObject calls
 * FreeObject on Dispose. The last release removes the entry and wakes any waiters.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Peldatro.Camera
{
    public class LockObjectFactoryForFileBasedArchive : ILockObjectFactory
    {

        List<ObjectForLock> collectionObjectsForLock;

        public LockObjectFactoryForFileBasedArchive() 
        {
            collectionObjectsForLock = new List<ObjectForLock>();
        }

        public LockObject GetLockObject(string key) 
        {
            lock (collectionObjectsForLock) 
            {
                // Waits while more than one entry's path begins with the key; Monitor.Wait
                // releases the list lock until FreeObject pulses.
                while (collectionObjectsForLock.FindAll(q => q.Path.StartsWith(key)).Count > 1)
                {
                    Monitor.Wait(collectionObjectsForLock);
                }

                var obj = collectionObjectsForLock.Find(q => q.Path.StartsWith(key));
                if (obj != null) 
                {
                    // An entry found under this key is narrowed to the key itself: a stored
                    // "C:\a\b" becomes "C:\a" when "C:\a" is requested.
                    obj.Path = key;
                    ++obj.Count;
                    return new LockObject(obj.Object, this);
                }
                   
                // Otherwise reuses an entry whose path is a prefix of the key, leaving its path
                // unchanged.
                obj = collectionObjectsForLock.Find(k => key.StartsWith(k.Path));
                if (obj != null) 
                {
                    ++obj.Count;
                    return new LockObject(obj.Object, this);
                }


                var objectForLock = new object();
                collectionObjectsForLock.Add(new ObjectForLock(objectForLock, key));

                return new LockObject(objectForLock, this);
            }
        }

        public void FreeObject(object obj) 
        {
            lock (collectionObjectsForLock) 
            {
                ObjectForLock objectForLock = collectionObjectsForLock.Find(q => q.Object == obj);
                --objectForLock.Count;
                

                if (objectForLock.Count == 0) 
                {
                    collectionObjectsForLock.Remove(objectForLock);
                    Monitor.PulseAll(collectionObjectsForLock);
                }
            }
        }

        private class ObjectForLock
        {
            public object Object { get; set; }
            public string Path { get; set; }
            public uint Count { get; set; }

            public ObjectForLock(object obj, string path) 
            {
                Object = obj;
                Path = path;
                Count = 1;
            }
        }
    }
}
