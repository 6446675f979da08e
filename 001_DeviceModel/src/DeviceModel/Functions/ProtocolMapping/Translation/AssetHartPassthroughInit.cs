namespace DeviceModel.Functions.ProtocolMapping.Translation
{
    using System;
    using CoDIA.Infrastructure.Logging;
    using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
    using CoDIA.Services.Application.Common.CommunicationManagementService;

    internal class AssetHartPassthroughInit
    {
        public const byte PASS_THROUGHT_INIT_COMMAND = 0x07;

        public static object DeserializeResponse(ConnectionInformation connectionInformation, CommunicationData communicationDataResponse)
        {
            object retVal = null;

            try
            {
                if (communicationDataResponse.byteArray[0] == connectionInformation.InstanceId)
                {
                    // Byte 3 is the command handle that every following query sends.
                    retVal = communicationDataResponse.byteArray[3];
                }
                else
                {
                    Log.Fatal(typeof(AssetHartPassthroughInit), string.Format("Response channel number is not correct: expected {0} / received {1}",
                        connectionInformation.InstanceId, communicationDataResponse.byteArray[0]));
                }
            }
            catch
            {
                Log.Error(null, String.Format("Transaction response too short"));
            }

            return retVal;
        }
        private static byte CalculateChecksum(byte[] buffer)
        {
            byte checksum = 0;

            foreach (byte element in buffer)
                checksum ^= element;

            return checksum;
        }
    }
}
