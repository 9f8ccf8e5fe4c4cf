/*
 * Process-wide, lazily created store of authentication parameter maps keyed by host. One static
 * lock guards both the creation of the single instance and every read and write of the host map,
 * so threads see a consistent map. Stored maps are handed back as the same reference that was
 * stored.
 */
using System.Collections.Generic;


namespace Peldatro.Net
{
    public class AuthenticationCache
    {
        #region Поля/свойства

        private static AuthenticationCache instance;

        private static readonly object _locker = new object();

        /// <summary>
        /// An absent host and a host stored with a null map both make GetAuthParameters return
        /// null.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _cache
            = new Dictionary<string, Dictionary<string, string>>();

        #endregion

        #region Методы

        #region public

        public static AuthenticationCache Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from creating two
                // instances.
                if (instance == null)
                {
                    lock (_locker)
                    {
                        if (instance == null)
                        {
                            instance = new AuthenticationCache();
                        }
                    }
                }

                return instance;
            }
        }

        public System.Collections.Generic.Dictionary<string, string> GetAuthParameters(string host)
        {
            lock (_locker)
            {
                if (_cache.ContainsKey(host))
                {
                   return _cache[host];
                }
               
            }

            return null;
        }

        public void SetAuthParameters(string host, Dictionary<string, string> authParams)
        {
            lock (_locker)
            {
                // Adding and replacing are both allowed, so setting the same host twice keeps only
                // the last map.
                if (_cache.ContainsKey(host))
                {
                    _cache[host] = authParams;
                }
                else
                {
                    _cache.Add(host, authParams);
                }               
            }
        }
        #endregion
        #endregion
    }
}
