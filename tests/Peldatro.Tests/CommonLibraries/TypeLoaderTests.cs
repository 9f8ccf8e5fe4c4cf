/*
 * Checks that TypeLoader, limited by a file-name filter to Peldatro.ApplicationLog.dll, finds
 * exactly one IExceptionXmlPublisher implementation there.
 */
using System.Linq;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Xunit;

namespace Peldatro.Tests.CommonLibraries
{
    public class TypeLoaderTests
    {
        [Fact]
        public void FindsInterfaceImplementationInDllBesideIt()
        {
            var types = TypeLoader.GetInterfaceImplementsTypes(typeof(IExceptionXmlPublisher),
                name => name.EndsWith("Peldatro.ApplicationLog.dll"));

            Assert.Equal(new[] { "Peldatro.ApplicationLog.ErrorLog4netPublisher" }, types.Select(t => t.FullName));
        }
    }
}
