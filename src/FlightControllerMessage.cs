namespace PelveNex
{
    /// <summary>
    /// Builds and parses the serial frames exchanged with the copter:
    /// '#', 'a'+address, command, payload chars, two checksum chars, '\r'.
    /// </summary>
    public static class FlightControllerMessage
    {
        /// <summary>
        /// Builds a frame for the given command and address, encoding the payload in groups of
        /// 3 bytes as 4 chars and appending the checksum and '\r'.
        /// </summary>
        public static byte[] CreateMessage(char cmd, byte address, byte[] data)
        {
            int dataLength = data == null ? 0 : data.Length;
            int groups = (dataLength + 2) / 3;
            byte[] message = new byte[3 + groups * 4 + 3];

            message[0] = (byte)'#';
            message[1] = (byte)('a' + address);
            message[2] = (byte)cmd;

            int pos = 3;
            for (int g = 0; g < groups; g++)
            {
                int i = g * 3;
                byte b0 = i < dataLength ? data[i] : (byte)0;
                byte b1 = i + 1 < dataLength ? data[i + 1] : (byte)0;
                byte b2 = i + 2 < dataLength ? data[i + 2] : (byte)0;
                message[pos++] = (byte)('=' + (b0 >> 2));
                message[pos++] = (byte)('=' + (((b0 & 3) << 4) | (b1 >> 4)));
                message[pos++] = (byte)('=' + (((b1 & 15) << 2) | (b2 >> 6)));
                message[pos++] = (byte)('=' + (b2 & 63));
            }

            int sum = Checksum(message, pos);
            message[pos++] = (byte)('=' + sum / 64);
            message[pos++] = (byte)('=' + sum % 64);
            message[pos] = (byte)'\r';
            return message;
        }

        /// <summary>
        /// Parses a frame (with or without the trailing '\r'). A frame that is too short or whose
        /// checksum does not match gives ctrl 255 and a null dataset.
        /// </summary>
        public static void ParseMessage(byte[] message, out char cmd, out byte ctrl, out byte[] dataset)
        {
            cmd = '\0';
            ctrl = 255;
            dataset = null;

            if (message == null)
            {
                return;
            }

            int length = message.Length;
            if (length > 0 && message[length - 1] == (byte)'\r')
            {
                length--;
            }
            if (length < 5)
            {
                return;
            }

            cmd = (char)message[2];

            int crcPos = length - 2;
            int sum = Checksum(message, crcPos);
            if (message[crcPos] != (byte)('=' + sum / 64) || message[crcPos + 1] != (byte)('=' + sum % 64))
            {
                return;
            }

            int groups = (crcPos - 3) / 4;
            byte[] decoded = new byte[groups * 3];
            for (int g = 0; g < groups; g++)
            {
                int i = 3 + g * 4;
                int c0 = message[i] - '=';
                int c1 = message[i + 1] - '=';
                int c2 = message[i + 2] - '=';
                int c3 = message[i + 3] - '=';
                decoded[g * 3] = (byte)((c0 << 2) | (c1 >> 4));
                decoded[g * 3 + 1] = (byte)(((c1 & 15) << 4) | (c2 >> 2));
                decoded[g * 3 + 2] = (byte)(((c2 & 3) << 6) | c3);
            }

            ctrl = (byte)(message[1] - 'a');
            dataset = decoded;
        }

        /// <summary>
        /// Sum of the first count bytes, modulo 4096.
        /// </summary>
        private static int Checksum(byte[] message, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += message[i];
            }
            return sum % 4096;
        }
    }
}
