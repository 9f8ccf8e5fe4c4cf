/*
 * Switches the static Items.OemVersion through every VersionItems value and checks that each of
 * the five branding resources is non-null for it, restoring the saved version afterwards.
 */
using System;
using OEMResources;
using Xunit;

namespace Peldatro.Tests.OEMResourcesTests
{
    public class ItemsTests
    {
        [Fact]
        public void EveryVersionFindsItsBrandingResources()
        {
            VersionItems saved = Items.OemVersion;
            try
            {
                foreach (VersionItems version in Enum.GetValues(typeof(VersionItems)))
                {
                    Items.OemVersion = version;
                    Assert.NotNull(Items.FormIcon);
                    Assert.NotNull(Items.NotifyIcon);
                    Assert.NotNull(Items.NotifyIconSecondMon);
                    Assert.NotNull(Items.LogoImage);
                    Assert.NotNull(Items.IntercomNotificationsIcon);
                }
            }
            finally
            {
                // Items.OemVersion is static, so leaving another value here would change the
                // branding seen by tests that run later.
                Items.OemVersion = saved;
            }
        }
    }
}
