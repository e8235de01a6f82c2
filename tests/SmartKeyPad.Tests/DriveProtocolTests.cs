/*
 * Sends GCI requests through DriveCommunicationService's shared instance to a connected drive and
 * checks the typed results, including those for a parameter the drive lacks. xUnit builds the
 * class anew for each test, so the constructor starts and connects the drive every time. Run
 * blocks the test until each request finishes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using Xunit;

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// GCI requests and replies between the app and a connected drive (stand-in on 127.0.0.50).
    /// </summary>
    [Collection("app")]
    public class DriveProtocolTests
    {
        private const string Address = "127.0.0.50";
        private readonly AppFixture app;

        public DriveProtocolTests(AppFixture app)
        {
            this.app = app;
            app.StartDrive(Address, "i500demo");
            app.ConnectTo(Address);
        }

        private static T Run<T>(System.Func<DriveCommunicationService, Task<T>> request)
        {
            // Task.Run runs the request on a pool thread, so its awaits don't need the blocked
            // test thread to continue; GetResult rethrows the request's own exception.
            return Task.Run(() => request(DriveCommunicationService.SharedInstance)).GetAwaiter().GetResult();
        }

        [Fact]
        public void SingleReadsWritesAndBlockReadsReachTheDrive()
        {
            Assert.Equal("My drive", Run(s => s.ReadWriteSingleParameter<string>(GCIRequestType.ReadParameter, "2001", "0", null, GCIParameterDataType.VISIBLE_STRING)));

            // For writes the bool is true on failure, so false means the drive took the value.
            bool failed = Run(s => s.ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter, "2916", "0", "400", GCIParameterDataType.UNSIGNED_16));
            Assert.False(failed);
            Assert.Equal("400", Run(s => s.ReadWriteSingleParameter<string>(GCIRequestType.ReadParameter, "2916", "0", null, GCIParameterDataType.UNSIGNED_16)));

            var block = new GCIParameterBase[]
            {
                new GCIReadParameter("2916:0", GCIParameterDataType.UNSIGNED_16, 2),
                new GCIReadParameter("2FFF:7", GCIParameterDataType.UNSIGNED_16, 2)
            };
            // The second entry names a parameter the drive lacks; it comes back as null while the
            // first entry still reads.
            List<string> values = Run(s => s.ReadWriteBlockParameter<List<string>>(GCIRequestType.ReadBlockParameter, block, new[] { GCIParameterDataType.UNSIGNED_16, GCIParameterDataType.UNSIGNED_16 }));
            Assert.Equal("400", values[0]);
            Assert.Null(values[1]);
        }

        [Fact]
        public void AParameterTheDriveLacksGivesTheErrorResult()
        {
            // A missing parameter gives an empty string for a read and true, meaning failed, for a
            // write.
            Assert.Equal(string.Empty, Run(s => s.ReadWriteSingleParameter<string>(GCIRequestType.ReadParameter, "2FFF", "7", null, GCIParameterDataType.UNSIGNED_16)));
            Assert.True(Run(s => s.ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter, "2FFF", "7", "1", GCIParameterDataType.UNSIGNED_16)));
        }
    }
}
