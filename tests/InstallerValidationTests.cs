using System.Collections;
using System.Configuration.Install;
using installer_validation;
using Xunit;

namespace Tests
{
    public class InstallerValidationTests
    {
        // test.sh points MONO_REGISTRY_PATH at a fresh folder, so no class is registered.
        [Fact]
        public void CommitFailsWithCodeOneWhenTheChartClassIsNotRegistered()
        {
            var ex = Assert.Throws<InstallException>(() => new CheckStockchartxAvailability().Commit(new Hashtable()));
            Assert.EndsWith(": 1", ex.Message);
        }
    }
}
