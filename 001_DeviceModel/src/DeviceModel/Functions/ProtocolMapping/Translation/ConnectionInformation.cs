/*
 * Holds the per-channel data shared by successive translations: the CIP instance number parsed
 * from the channel identifier and, once it has been read, the device's long address.
 */
namespace DeviceModel.Functions.ProtocolMapping.Translation
{
    using System;
    using System.Text.RegularExpressions;
    using System.Linq;

    using CoDIA.Infrastructure.Logging;

    public class ConnectionInformation
    {
        private const byte DefaultChannelNumber = 0x00;

        public byte InstanceId { get; private set; }
        public byte[] LongAddress { get; set; }

        public ConnectionInformation(string channelIdentification)
        {
            this.InstanceId = this.GetChannelNumber(channelIdentification);
            this.LongAddress = null;
        }

        private byte GetChannelNumber(string channelIdent)
        {
            byte retVal = 0x00;

            // Takes the digits at the end of the identifier: "Channel3" gives 3 and "CH12" gives
            // 12.
            var match = Regex.Match(channelIdent, @"^.*?(?<number>\d+)$");

            if (match.Success)
            {
                try
                {
                    // A number above 255 overflows Convert.ToByte, is logged, and leaves the
                    // instance at 0; an identifier without trailing digits also gives 0.
                    retVal = Convert.ToByte(match.Groups["number"].Value);
                }
                catch (Exception ex)
                {
                    Log.Critical(this, string.Format("Channel number from the channel identifier: '{0}'", channelIdent), ex);
                }
            }
            else
            {
                Log.Critical(this, string.Format("Cannot extract channel number from the channel identifier: '{0}'", channelIdent));
            }

            return retVal;
        }
    }
}
