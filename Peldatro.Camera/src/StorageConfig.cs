
/*
 * A mutable description of a storage location with credentials, an enabled flag and size figures,
 * exposed through virtual properties that subclasses can override. Clone uses MemberwiseClone;
 * because every field is a string or a nullable value type, the copy shares nothing that can be
 * changed in place.
 */
namespace Peldatro.Camera
{
    public class StorageConfig : IStorageConfig, System.ICloneable
    {
        protected string path;
        protected string login;
        protected string password;
        /// <summary>
        /// These nullable fields start at false and 0, not null.
        /// </summary>
        protected bool? enabled = false;
        protected long? totalSize = 0;
        protected long? freeSize = 0;

        public virtual string Path
        {
            get { return path; }
            set { path = value; }
        }
        public virtual string Login
        {
            get { return login; }
            set { login = value; }
        }
        public virtual string Password
        {
            get { return password; }
            set { password = value; }
        }
        public virtual bool? Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public virtual long? TotalSize
        {
            get { return totalSize; }
            set { totalSize = value; }
        }

        public virtual long? FreeSize
        {
            get { return freeSize; }
            set { freeSize = value; }
        }

        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
