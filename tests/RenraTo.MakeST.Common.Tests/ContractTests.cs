/*
 * Checks that InfoEventArgs keeps its Message through a BinaryFormatter round trip, and pins the
 * ConnectionInfo values: HostName is null and the app and instance names are fixed.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using RenraTo.MakeST.Common;
using Xunit;

namespace RenraTo.MakeST.Common.Tests
{
    public class ContractTests
    {
        [Fact]
        public void InfoEventArgsCrossesABoundaryAndConstantsHold()
        {
            var lFormatter = new BinaryFormatter();
            using (var lStream = new MemoryStream())
            {
                lFormatter.Serialize(lStream, new InfoEventArgs { Message = "hash ready" });
                // Rewinds before deserializing; otherwise reading would start at the end of the
                // stream.
                lStream.Position = 0;
                Assert.Equal("hash ready", ((InfoEventArgs)lFormatter.Deserialize(lStream)).Message);
            }
            Assert.Null(ConnectionInfo.HostName);
            Assert.Equal("MiveTra.SampleApp", ConnectionInfo.AppName);
            Assert.Equal("Test-Instance-1", ConnectionInfo.InstanceName);
        }
    }
}
