/*
 * Checks that FentavanLoggingDefinitions.Instance is a single shared object and that it reports
 * the values the test expects from the machine's registry and environment.
 */
using log4net.Interfaces;
using log4net.Util;
using Xunit;

namespace log4netExt.Tests
{
    public class DefinitionsTests
    {
        // machine definitions from the (emulated) registry and the environment
        [Fact]
        public void LoggingDefinitions_FromRegistryAndEnvironment()
        {
            IFentavanLoggingDefinitions definitions = FentavanLoggingDefinitions.Instance;
            Assert.Same(definitions, FentavanLoggingDefinitions.Instance);
            Assert.True(definitions.MaREnabled);
            Assert.Equal(ConstantDefinitions.InstallationTarget.AV, definitions.InstallationTarget);
            Assert.NotNull(definitions.RegistryConfigurationBaseKey);
        }
    }
}
