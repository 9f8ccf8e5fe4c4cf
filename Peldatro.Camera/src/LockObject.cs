/*
 * Wraps a lock target issued by an ILockObjectFactory and, on Dispose, returns it through
 * FreeObject so the factory can lower its usage count.
 */
using System;

namespace Peldatro.Camera
{
    public class LockObject : IDisposable 
    {
        public readonly object Object;

        private ILockObjectFactory factory;

        public LockObject(object obj, ILockObjectFactory factory) 
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            if (factory == null)
                throw new ArgumentNullException("factory");

            Object = obj;
            this.factory = factory;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing) 
            {
                // Only an explicit Dispose returns the object, because the finalizer passes false
                // and skips FreeObject.
                factory.FreeObject(Object);
            }
        }

        ~LockObject() 
        {
            Dispose(false);
        }
    }
}
