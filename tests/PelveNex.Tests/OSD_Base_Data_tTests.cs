/*
 * Checks the accessors of MainWindow.OSD_Base_Data_t against one 20-byte record built here with
 * record type 11. The record holds a known longitude, latitude, speed and two status bytes, and
 * each test reads one group back.
 */
using PelveNex;
using Xunit;

namespace PelveNex.Tests
{
    /// <summary>
    /// Tests of the base part of a V2 'O' record, on a type 11 record built here.
    /// </summary>
    public class OSD_Base_Data_tTests
    {
        private static MainWindow.OSD_Base_Data_t Record()
        {
            byte[] data = new byte[20];
            data[0] = 11;
            // Coordinates are stored as whole numbers in units of 1e-7 degree, so -1234567 stands
            // for -0.1234567.
            WriteInt32(data, 1, -1234567);   // longitude -0.1234567
            WriteInt32(data, 5, 481234567);  // latitude 48.1234567
            // 36 km/h divided by 3.6 gives the 10.0 m/s the Speed test expects.
            data[11] = 36;                   // km/h
            data[12] = 0xA5;
            data[13] = 0x3C;
            return new MainWindow.OSD_Base_Data_t(data);
        }

        private static void WriteInt32(byte[] data, int index, int value)
        {
            // The low byte comes first, so the four bytes are little-endian.
            data[index] = (byte)value;
            data[index + 1] = (byte)(value >> 8);
            data[index + 2] = (byte)(value >> 16);
            data[index + 3] = (byte)(value >> 24);
        }

        [Fact]
        public void Pos_ReadsLatitudeAndLongitude()
        {
            var pos = Record().Pos();

            // The third argument compares to 9 decimal places, enough to absorb floating-point
            // rounding in the 1e-7 scaling.
            Assert.Equal(48.1234567, pos.Lat, 9);
            Assert.Equal(-0.1234567, pos.Lng, 9);
        }

        [Fact]
        public void Speed_ConvertsKmhToMetresPerSecond()
        {
            Assert.Equal(10.0, Record().Speed(), 9);
        }

        [Fact]
        public void StatusFlags_ReadBothWords()
        {
            var osd = Record();

            Assert.Equal(0xA5, osd.OSDSTATUSFLAGS1());
            Assert.Equal(0x3C, osd.OSDSTATUSFLAGS2());
        }
    }
}
