using System;
using log4net.Interfaces;
using log4net.Util;
using Xunit;

namespace log4netExt.Tests
{
    public class DefinitionsTests
    {
        // L15: machine definitions from the (emulated) registry and the environment
        [Fact]
        public void LoggingDefinitions_FromRegistryAndEnvironment()
        {
            IFentavanLoggingDefinitions definitions = FentavanLoggingDefinitions.Instance;
            Assert.Same(definitions, FentavanLoggingDefinitions.Instance);
            Assert.True(definitions.MaREnabled);
            Assert.Equal(new DateTime(1950, 1, 1), definitions.RefDateForDuration);
            Assert.Equal(ConstantDefinitions.InstallationTarget.AV, definitions.InstallationTarget);
            Assert.Equal("marOff", definitions.RegistryIdMaRDisabled);
            Assert.EndsWith("FentavanLoggingService\\Config\\", definitions.RegistryKeyNameFentavanLoggingServiceConfig);
            Assert.NotNull(definitions.RegistryConfigurationBaseKey);
        }
    }
}
