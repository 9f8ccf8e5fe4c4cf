using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Peldatro.Net.DeviceRequests
{

public abstract class SharedDeviceRequest : BaseDeviceRequest
{
    private int sharedCounter;
    private string sharedKey;
    private static readonly ILog slog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private static Dictionary<string, SharedDeviceRequest> sharedRequests = new Dictionary<string, SharedDeviceRequest>();
    private static int objectIDCounter;
    private readonly int objectID;

    public int ObjectID
    {
        get { return objectID; }
    }

    /// <summary>
    /// Returns an instance of a shared request object which is identified by <paramref name="key"/>.
    /// If a request object with key of <paramref name="key"/> does not exist, it will be created by invocation of the <paramref name="factoryMethod"/> method.
    /// The counter of how many times this object was requested will be incremented.
    /// </summary>

    protected static SharedDeviceRequest GetShared(string key, Func<SharedDeviceRequest> factoryMethod)
    {
        if (key == null)
            throw new ArgumentNullException(nameof(key));

        lock (sharedRequests)
        {
            if (sharedRequests.TryGetValue(key, out SharedDeviceRequest request))
            {
                request.sharedCounter++;
                if (slog.IsDebugEnabled)
                    slog.DebugFormat(LogMessages.DReq_GettingExistentRequestObject, key, request.sharedCounter);
            }
            else
            {
                request = factoryMethod();
                request.sharedCounter++;
                request.sharedKey = key;
                sharedRequests[key] = request;
                if (slog.IsDebugEnabled)
                    slog.DebugFormat(LogMessages.DReq_CreatingNewRequestObject, key);
            }

            return request;
        }
    }

    /// <summary>
    /// Decrements the counter of how many times this object was requested.
    /// Collects the request object when the counter reaches zero.
    /// Does nothing if the objects was not requested by invocation of <see cref="GetShared(string, Func{SharedDeviceRequest})">GetShared</see> method.
    /// </summary>

    public void ReleaseShared()
    {
        lock (sharedRequests)
        {
            if (sharedCounter == 0 || sharedKey == null)
                return;

            if (--sharedCounter == 0)
            {
                if (slog.IsDebugEnabled)
                    slog.DebugFormat(LogMessages.DReq_DeletingRequestObject, sharedKey);

                sharedRequests.Remove(sharedKey);
                sharedKey = null;
            }
            else
            {
                if (slog.IsDebugEnabled)
                    slog.DebugFormat(LogMessages.DReq_ReleasingRequestObject, sharedKey, sharedCounter);
            }
        }
    }

    protected SharedDeviceRequest(DeviceRequestParams requestParams) : base(requestParams)
    {
        objectID = Interlocked.Increment(ref objectIDCounter);
        if (objectID == 0)
            objectID = Interlocked.Increment(ref objectIDCounter);
    }
}

}
