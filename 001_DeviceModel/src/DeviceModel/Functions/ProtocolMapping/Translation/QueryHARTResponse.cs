/*
 * Parses a raw HART frame into its delimiter, address, command, response code, device status, data
 * and checksum, recording a malformed frame instead of throwing. Callers must check
 * IsValidResponse. When it is false, the response code and device status read as 0, and the other
 * fields hold whatever was parsed before the failure.
 */
namespace DeviceModel.Functions.ProtocolMapping.Translation
{
    internal class QueryHARTResponse
    {
        public QueryHARTResponse(byte[] responsedata)
            : this(responsedata, true)
        { }

        public QueryHARTResponse(byte[] responsedata, bool withChecksum)
        {
            bool isShortFrame = true;
            int offset = 0;
            byte hartResponseCode = 0x00;
            byte hartDeviceStatus = 0x00;

            IsValidResponse = true;

            try
            {
                StartCharacter = responsedata[offset++];

                // Delimiters 0x02 and 0x82 are parsed as master frames without a response code or
                // status. Delimiters 0x06, 0x86, 0x01 and 0x81 carry both. Any other value stops
                // parsing and marks the frame invalid.
                if (StartCharacter == 0x02 || StartCharacter == 0x82)
                {
                    isShortFrame = true;
                }
                else if (StartCharacter == 0x06 || StartCharacter == 0x86 || StartCharacter == 0x01 || StartCharacter == 0x81)
                {
                    isShortFrame = false;
                }
                else
                {
                    IsValidResponse = false;
                    return;
                }

                // Address
                if (GetBit(StartCharacter, 7) == 1)
                {
                    this.Address = new byte[5];

                    for (int i = 0; i < 5; i++)
                    {
                        this.Address[i] = responsedata[offset++];
                        if (i == 0)
                        {
                            // The top two bits of the first address byte are cleared, so 0xA6 is
                            // stored as 0x26.
                            this.Address[i] &= 0x3F;
                        }
                    }
                }
                else
                {
                    this.Address = new byte[1];
                    this.Address[0] = responsedata[offset++];
                }

                // HART Command
                this.HARTCommand = responsedata[offset++];

                // Length
                int length = responsedata[offset++];

                // Master has no response code or device status
                if (!isShortFrame)
                {
                    if (length > 1)
                    {
                        hartResponseCode = responsedata[offset++];
                    }
                    if (length > 1)
                    {
                        hartDeviceStatus = responsedata[offset++];
                    }

                    // The byte count includes the response code and device status, so a count of 5
                    // leaves 3 data bytes. A count below 2 marks the frame invalid.
                    length = length - 2;

                    if (length < 0)
                    {
                        IsValidResponse = false;
                        length = 0;
                    }
                }

                this.HartReplyData = new byte[length];
                for (int i = 0; i < length; i++)
                {
                    this.HartReplyData[i] = responsedata[offset++];
                }

                // hart checksum not used for field transaction
                if (withChecksum)
                {
                    // If the frame ends before this byte, or before any earlier field, the index
                    // error is caught and the frame is marked invalid.
                    this.Checksum = responsedata[offset++];
                }
            }
            catch
            {
                IsValidResponse = false;
            }

            this.HartResponseCode = IsValidResponse ? hartResponseCode : (byte)0;
            this.HartDeviceStatus = IsValidResponse ? hartDeviceStatus : (byte)0;
        }

        private byte GetBit(byte data, byte bitpos)
        {
            return (byte)((data >> bitpos) & 0x01);
        }

        public bool IsValidResponse { get; private set; }
        public byte StartCharacter { get; private set; }
        public byte[] Address { get; private set; }
        public byte HARTCommand { get; private set; }
        public byte HartDeviceStatus { get; private set; }
        public byte HartResponseCode { get; private set; }
        public byte[] HartReplyData { get; private set; }
        public byte Checksum { get; private set; }
    }
}
