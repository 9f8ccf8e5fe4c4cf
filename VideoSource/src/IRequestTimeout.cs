/*
 * Declares local and global request timeouts, plus a lookup that returns a timeout for an IP
 * address.
 */
using System;

namespace VideoSource {
    public interface IRequestTimeout : ICloneable {
        int LocalRequestTimeout { get; set; }
        int GlobalRequestTimeout { get; set; }

        int GetRequestTimeoutByIP( string ipAddress );
    }
}
