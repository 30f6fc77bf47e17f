/*
 * Checks that frames from FlightControllerMessage.CreateMessage parse back through ParseMessage
 * into the same command, control byte and payload, and that a changed checksum character is
 * rejected. Each test builds a frame, optionally alters its bytes, then parses it.
 */
using System.Text;
using PelveNex;
using Xunit;

namespace PelveNex.Tests
{
    /// <summary>
    /// Tests of building and parsing serial frames.
    /// </summary>
    public class FlightControllerMessageTests
    {
        [Fact]
        public void WorkedExample_IsBuiltAndParsedBack()
        {
            byte[] frame = FlightControllerMessage.CreateMessage('v', 0, new byte[0]);

            // The frame for command 'v', control 0 and no data is compared byte for byte with a
            // fixed ASCII string, ending in a carriage return.
            Assert.Equal(Encoding.ASCII.GetBytes("#av@w\r"), frame);

            FlightControllerMessage.ParseMessage(frame, out char cmd, out byte ctrl, out byte[] dataset);
            Assert.Equal('v', cmd);
            Assert.Equal(0, ctrl);
            Assert.Empty(dataset);
        }

        [Fact]
        public void WaypointPayload_RoundTrips()
        {
            byte[] payload = new byte[30];
            for (int i = 0; i < payload.Length; i++)
            {
                // The cast keeps only the low byte, so values wrap: i = 7 gives 270, stored as 14,
                // before being overwritten below.
                payload[i] = (byte)(i * 37 + 11);
            }
            // The 0 and 255 extremes at the first, a middle and the last position check that
            // boundary byte values survive encoding.
            payload[0] = 0;
            payload[7] = 255;
            payload[29] = 255;

            byte[] frame = FlightControllerMessage.CreateMessage('w', 2, payload);
            FlightControllerMessage.ParseMessage(frame, out char cmd, out byte ctrl, out byte[] dataset);

            Assert.Equal('w', cmd);
            Assert.Equal(2, ctrl);
            Assert.Equal(payload, dataset);

            // The trailing '\r' may be missing: the checksum is still found before the end.
            byte[] withoutCr = new byte[frame.Length - 1];
            System.Array.Copy(frame, withoutCr, withoutCr.Length);
            FlightControllerMessage.ParseMessage(withoutCr, out cmd, out ctrl, out dataset);
            Assert.Equal(2, ctrl);
            Assert.Equal(payload, dataset);
        }

        [Fact]
        public void WrongChecksumChar_GivesCtrl255AndNullDataset()
        {
            byte[] frame = FlightControllerMessage.CreateMessage('x', 2, new byte[] { 1 });
            // The second-to-last byte, just before the trailing '\r', is the checksum character;
            // adding one to it must make parsing fail.
            frame[frame.Length - 2]++;

            FlightControllerMessage.ParseMessage(frame, out char cmd, out byte ctrl, out byte[] dataset);

            // On a failed check, ParseMessage reports control 255 and a null dataset instead of
            // throwing.
            Assert.Equal(255, ctrl);
            Assert.Null(dataset);
        }
    }
}
