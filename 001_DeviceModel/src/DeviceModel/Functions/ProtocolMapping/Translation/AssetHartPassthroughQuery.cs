/*
 * Polls the device for the result of a pass-through command by sending its command handle, then
 * extracts the embedded HART frame from the reply and parses it with QueryHARTResponse. A null
 * result means one of: a wrong channel, a zero length, missing header bytes, or a HART frame that
 * did not parse.
 */
namespace DeviceModel.Functions.ProtocolMapping.Translation
{
    using System;
    using System.Linq;

    using CoDIA.Infrastructure.Exceptions;
    using CoDIA.Infrastructure.Logging;
    using CoDIA.Services.Application.Common.CommunicationManagementService;
    using CoDIA.Services.Implementation.ServiceData.Application.Communication.TransactionManagementService.HART;
    using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;
    using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
    using CoDIA.Services.Application.Communication.TransactionManagementService;

    internal class AssetHartPassthroughQuery
    {
        public const byte PASS_THROUGHT_QUERY_COMMAND = 0x08;

        /// <summary>
        /// Builds the HART pass-through query request (service 0x60): channel instance, query
        /// command and the command handle returned by the pass-through init.
        /// </summary>
        public static TransactionRequestBase[] GetTransactionRequest(ConnectionInformation connectionInformation, byte commandHandle)
        {
            byte[] data = new byte[] { connectionInformation.InstanceId, PASS_THROUGHT_QUERY_COMMAND, commandHandle };

            return new TransactionRequestBase[] { new DataExchangeRequest(Translator.SERVICE_CODE.ASSET_HART_PASS_THROUGH_QUERY,
                new CIPObjectAddress(Translator.CLASSID, connectionInformation.InstanceId), data) };
        }

        public static object DeserializeResponse(ConnectionInformation connectionInformation, CommunicationData communicationDataResponse)
        {
            object retVal = null;

            try
            {
                if (communicationDataResponse.byteArray[0] == connectionInformation.InstanceId)
                {
                    // The HART frame length is a little-endian 16-bit value in bytes 2 and 3: byte
                    // 2 = 0x0A and byte 3 = 0x00 give 10.
                    int hartResponseLength = communicationDataResponse.byteArray[3] * 256 + communicationDataResponse.byteArray[2];
                    if (hartResponseLength > 0)
                    {
                        // The frame starts at byte 5. Take stops at the end of the array, so a
                        // reply shorter than the stated length passes on a truncated frame, which
                        // QueryHARTResponse flags as invalid once a field is missing.
                        retVal = new QueryHARTResponse((communicationDataResponse.byteArray.Skip(5).Take(hartResponseLength).ToArray()));
                        if (!((QueryHARTResponse)retVal).IsValidResponse)
                        {
                            // An unparsable frame is reported as null, so the Translator aborts
                            // rather than forwarding a partial reply.
                            retVal = null;
                            Log.Error(null, "HART Response Data is not valid.");
                        }
                    }
                    else
                    {
                        Log.Error(null, String.Format("Transaction response too short"));
                    }
                }
                else
                {
                    Log.Fatal(typeof(AssetHartPassthroughInit), string.Format("Response channel number is not correct: expected {0} / received {1}",
                    connectionInformation.InstanceId, communicationDataResponse.byteArray[0]));
                }
            }
            catch (IndexOutOfRangeException)
            {
                Log.Error(null, String.Format("Transaction response too short"));
            }

            return retVal;
        }
    }
}
