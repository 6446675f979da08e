/*
 * Wraps the caller's HART command in a long-address HART frame and sends it with the CIP
 * pass-through init service, then reads the command handle from the reply. The device-information
 * step must already have set the long address on ConnectionInformation. The handle returned here
 * is what AssetHartPassthroughQuery later asks for. A reply for the wrong channel, or any
 * exception while reading it, gives null.
 */
namespace DeviceModel.Functions.ProtocolMapping.Translation
{
    using System;
    using System.Collections.Generic;
    using CoDIA.Infrastructure.Logging;
    using CoDIA.Services.Application.Communication.TransactionManagementService;
    using CoDIA.Services.Implementation.ServiceData.Application.Communication.TransactionManagementService.HART;
    using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;
    using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
    using CoDIA.Services.Application.Common.CommunicationManagementService;

    internal class AssetHartPassthroughInit
    {
        public const byte PASS_THROUGHT_INIT_COMMAND = 0x07;

        /// <summary>
        /// Builds the HART pass-through init request (service 0x5F): channel instance, init command,
        /// then the HART long frame to send: delimiter 0x82, the 5-byte long address, command
        /// number, byte count, data and the XOR checksum over the frame.
        /// </summary>
        public static TransactionRequestBase[] GetTransactionRequest(ConnectionInformation connectionInformation, HartTransactionRequest hartTransactionRequest)
        {
            List<byte> frame = new List<byte>() { 0x82 };
            // AddRange throws if LongAddress is still null, so this step may only run once the
            // long address is known.
            frame.AddRange(connectionInformation.LongAddress);
            frame.Add(hartTransactionRequest.CommandNumber);
            // The byte count is the data length cast to a byte, so a length over 255 keeps only
            // its low eight bits.
            frame.Add((byte)hartTransactionRequest.CommunicationData.Length);
            frame.AddRange(hartTransactionRequest.CommunicationData);
            // The checksum covers every frame byte added so far, delimiter included, but not the
            // instance and command bytes prepended below.
            frame.Add(CalculateChecksum(frame.ToArray()));

            // For command 1 with no data, the request is 11 bytes: instance, 0x07, 0x82, five
            // address bytes, 0x01, 0x00 and the checksum.
            List<byte> data = new List<byte>() { connectionInformation.InstanceId, PASS_THROUGHT_INIT_COMMAND };
            data.AddRange(frame);

            return new TransactionRequestBase[] { new DataExchangeRequest(Translator.SERVICE_CODE.ASSET_HART_PASS_THROUGH_INIT,
                new CIPObjectAddress(Translator.CLASSID, connectionInformation.InstanceId), data.ToArray()) };
        }

        public static object DeserializeResponse(ConnectionInformation connectionInformation, CommunicationData communicationDataResponse)
        {
            object retVal = null;

            try
            {
                if (communicationDataResponse.byteArray[0] == connectionInformation.InstanceId)
                {
                    // Byte 3 of the reply is taken as the command handle for the later query.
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
            // XOR of all bytes, starting from 0: for 0x82, 0x11 and 0x22 the result is 0xB1.
            byte checksum = 0;

            foreach (byte element in buffer)
                checksum ^= element;

            return checksum;
        }
    }
}
