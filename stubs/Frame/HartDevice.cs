// Stand-in for the HART field devices behind the gateway's channels: read from the device file given on
// the command line, one device a line; each answers HART commands 0 and 13 from its fields and any other
// command with "command not implemented".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace FdtFrame
{
    /// <summary>
    /// One HART device. Device file line: channel, manufacturer id, device type, device id, tag, and
    /// optionally how it misbehaves: "silent" (never answers) or "busy=N" (the gateway reports the
    /// device busy N times for each command before it answers). Numbers are decimal or 0x-hex.
    /// Example: "2 0x26 0x06 0x123456 PT-101 busy=3".
    /// </summary>
    public class HartDevice
    {
        /// <summary>
        /// HART response code "command not implemented".
        /// </summary>
        public const byte CommandNotImplemented = 64;

        public int Channel { get; private set; }
        public byte ManufacturerId { get; private set; }
        public byte DeviceType { get; private set; }
        public uint DeviceId { get; private set; }
        public string Tag { get; private set; }
        public bool Silent { get; private set; }
        public int BusyCount { get; private set; }

        public HartDevice(int channel, byte manufacturerId, byte deviceType, uint deviceId, string tag, bool silent, int busyCount)
        {
            Channel = channel;
            ManufacturerId = manufacturerId;
            DeviceType = deviceType;
            DeviceId = deviceId & 0xFFFFFF;
            Tag = tag;
            Silent = silent;
            BusyCount = busyCount;
        }

        /// <summary>
        /// The 5-byte HART long address: manufacturer id (6 bits, master bit set), device type, device id.
        /// </summary>
        public byte[] LongAddress
        {
            get
            {
                return new byte[] { (byte)(0x80 | (ManufacturerId & 0x3F)), DeviceType, (byte)(DeviceId >> 16), (byte)(DeviceId >> 8), (byte)DeviceId };
            }
        }

        /// <summary>
        /// The device's answer to a HART command: response code, device status and data.
        /// </summary>
        public void Answer(byte command, byte[] requestData, out byte responseCode, out byte deviceStatus, out byte[] data)
        {
            deviceStatus = 0;
            responseCode = 0;
            switch (command)
            {
                case 0:
                    // HART 6 identity: 254, manufacturer, device type, preambles, universal revision 6,
                    // device revision, software revision, hardware revision, flags, device id (MSB
                    // first), preambles slave to master, device variables, configuration change
                    // counter, extended status
                    data = new byte[] { 254, ManufacturerId, DeviceType, 5, 6, 1, 1, 0x08, 0,
                        (byte)(DeviceId >> 16), (byte)(DeviceId >> 8), (byte)DeviceId, 5, 4, 0, 0, 0 };
                    break;
                case 13:
                    // packed tag (8 characters), packed descriptor (16 characters), date 01.01.2024
                    List<byte> reply = new List<byte>();
                    reply.AddRange(PackAscii(Tag, 8));
                    reply.AddRange(PackAscii(string.Empty, 16));
                    reply.AddRange(new byte[] { 1, 1, 124 });
                    data = reply.ToArray();
                    break;
                default:
                    responseCode = CommandNotImplemented;
                    data = new byte[0];
                    break;
            }
        }

        /// <summary>
        /// HART packed ASCII: 4 characters (6 bits each) in 3 bytes, padded with spaces.
        /// </summary>
        public static byte[] PackAscii(string text, int length)
        {
            string padded = (text ?? string.Empty).ToUpperInvariant().PadRight(length).Substring(0, length);
            byte[] packed = new byte[length * 3 / 4];
            for (int i = 0; i < length; i += 4)
            {
                int bits = 0;
                for (int j = 0; j < 4; j++)
                {
                    bits = (bits << 6) | (padded[i + j] & 0x3F);
                }
                packed[i / 4 * 3] = (byte)(bits >> 16);
                packed[i / 4 * 3 + 1] = (byte)(bits >> 8);
                packed[i / 4 * 3 + 2] = (byte)bits;
            }
            return packed;
        }

        public static List<HartDevice> LoadFile(string path)
        {
            List<HartDevice> devices = new List<HartDevice>();
            int lineNumber = 0;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                lineNumber++;
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (fields.Length < 5 || fields.Length > 6)
                    {
                        throw new FormatException("expected: channel manufacturer-id device-type device-id tag [silent|busy=N]");
                    }
                    bool silent = false;
                    int busy = 0;
                    if (fields.Length == 6)
                    {
                        if (fields[5] == "silent")
                        {
                            silent = true;
                        }
                        else if (fields[5].StartsWith("busy=", StringComparison.Ordinal))
                        {
                            busy = (int)ParseNumber(fields[5].Substring(5));
                        }
                        else
                        {
                            throw new FormatException("unknown misbehaviour '" + fields[5] + "' (silent or busy=N)");
                        }
                    }
                    devices.Add(new HartDevice((int)ParseNumber(fields[0]), (byte)ParseNumber(fields[1]), (byte)ParseNumber(fields[2]),
                        ParseNumber(fields[3]), fields[4], silent, busy));
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    throw new FormatException(string.Format("{0}:{1}: {2}", path, lineNumber, e.Message));
                }
            }
            return devices;
        }

        public static uint ParseNumber(string text)
        {
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return uint.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return uint.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.AppendFormat(CultureInfo.InvariantCulture, "HART_CH{0}: manufacturer 0x{1:X2}, device type 0x{2:X2}, device id 0x{3:X6}, tag {4}",
                Channel, ManufacturerId, DeviceType, DeviceId, Tag);
            if (Silent)
            {
                text.Append(", silent");
            }
            if (BusyCount > 0)
            {
                text.Append(", busy ").Append(BusyCount).Append(" times");
            }
            return text.ToString();
        }
    }
}
