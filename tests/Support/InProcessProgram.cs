using System;
using System.IO;
using Xunit;

namespace PortalPlugins.Tests.Support
{
    /// <summary>
    /// The tests that run the program's own code in this process share its settings file (this
    /// process's config), its plugin folders beside its assembly and PORTAL_DEVICES (unset again
    /// by each test that sets it), and make its windows on the one UiThread. They start from
    /// settings that hold nothing, as on a fresh install.
    /// </summary>
    [CollectionDefinition("In-process program")]
    public class InProcessProgram : ICollectionFixture<InProcessProgram.FreshSettings>
    {
        public sealed class FreshSettings
        {
            public FreshSettings()
            {
                File.WriteAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n</configuration>\n");
            }
        }
    }
}
