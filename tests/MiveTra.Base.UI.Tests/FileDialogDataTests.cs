using System;

using MiveTra.Base.UI.Windows;

using Xunit;

namespace MiveTra.Base.UI.Tests
{
    /// <summary>
    /// U2: the feature flags of FileDialogData combine bitwise.
    /// </summary>
    public class FileDialogDataTests
    {
        [Fact]
        public void FeaturesModes_EachFlagIsABitOfItsOwn()
        {
            var flags = (FileDialogData.FeaturesModes[])Enum.GetValues(typeof(FileDialogData.FeaturesModes));
            int combined = 0;
            foreach (var flag in flags)
            {
                int value = (int)flag;
                Assert.True(value == 0 || (value & (value - 1)) == 0, flag + " is no single bit");
                Assert.Equal(0, combined & value);
                combined |= value;
            }

            var data = new FileDialogData { Features = FileDialogData.FeaturesModes.PreserveCurrentDirectory | FileDialogData.FeaturesModes.CanCreateFolders };
            Assert.Equal(0x41, (int)data.Features);
        }
    }
}
