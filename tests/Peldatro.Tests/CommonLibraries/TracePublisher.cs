using System.Collections.Specialized;
using System.Diagnostics;
using System.Xml;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Tests.CommonLibraries
{
    /// <summary>
    /// Second publisher of App.config: passes each report on to Trace, as ExceptionManager does when
    /// no publisher is configured, for the tests that read published exceptions from Trace.
    /// </summary>
    public class TracePublisher : IExceptionXmlPublisher
    {
        public void Publish(XmlDocument exceptionInfo, NameValueCollection configSettings)
        {
            Trace.WriteLine(exceptionInfo.OuterXml);
        }
    }
}
