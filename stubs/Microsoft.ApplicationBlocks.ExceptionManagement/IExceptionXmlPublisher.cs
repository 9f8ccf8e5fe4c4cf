// Stand-in for Microsoft's Exception Management Application Block, which no registry serves:
// a publisher that receives the exception report as XML.
using System.Collections.Specialized;
using System.Xml;

namespace Microsoft.ApplicationBlocks.ExceptionManagement
{
    public interface IExceptionXmlPublisher
    {
        void Publish(XmlDocument exceptionInfo, NameValueCollection configSettings);
    }
}
