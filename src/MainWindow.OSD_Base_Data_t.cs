using GMap.NET;

namespace PelveNex
{
    public partial class MainWindow
    {
        /// <summary>
        /// Base part (bytes 0..12, and 13 for type 11) that every V2 'O' navigation record carries.
        /// </summary>
        public class OSD_Base_Data_t
        {
            private readonly byte[] _data;

            /// <summary>
            /// Wraps the decoded 'O' record.
            /// </summary>
            public OSD_Base_Data_t(byte[] data)
            {
                _data = data;
            }

            /// <summary>
            /// Position from the s32 longitude at [1..4] and latitude at [5..8], degrees x 10^7.
            /// </summary>
            public PointLatLng Pos()
            {
                double lng = ReadInt32(1) / 10000000.0;
                double lat = ReadInt32(5) / 10000000.0;
                return new PointLatLng(lat, lng);
            }

            /// <summary>
            /// Ground speed in m/s (byte [11] is km/h).
            /// </summary>
            public double Speed()
            {
                return _data[11] / 3.6;
            }

            /// <summary>
            /// Status flags 1 (byte [12]).
            /// </summary>
            public byte OSDSTATUSFLAGS1()
            {
                return _data[12];
            }

            /// <summary>
            /// Status flags 2 (byte [13]); only meaningful for record type 11.
            /// </summary>
            public byte OSDSTATUSFLAGS2()
            {
                return _data[13];
            }

            /// <summary>
            /// Little-endian s32 at the given index.
            /// </summary>
            private int ReadInt32(int index)
            {
                return _data[index] | (_data[index + 1] << 8) | (_data[index + 2] << 16) | (_data[index + 3] << 24);
            }
        }
    }
}
