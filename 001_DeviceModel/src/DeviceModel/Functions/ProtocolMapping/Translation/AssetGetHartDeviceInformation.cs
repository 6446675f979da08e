/*
 * Builds the CIP request that reads a HART channel's device information and turns its reply into
 * the five-byte long address that the pass-through frames need. Both the request and the reply are
 * tied to the channel instance taken from ConnectionInformation. A reply for another channel, or
 * one too short to hold the address bytes, yields null, which the Translator treats as a failed
 * read.
 */
namespace DeviceModel.Functions.ProtocolMapping.Translation
{
    using System;
    using System.Collections.Generic;

    using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
    using CoDIA.Infrastructure.Exceptions;
    using CoDIA.Services.Application.Common.CommunicationManagementService;
    using CoDIA.Services.Application.Communication.TransactionManagementService;
    using CoDIA.Services.Implementation.ServiceData.Application.Communication.TransactionManagementService.HART;
    using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;
    using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
    using CoDIA.Infrastructure.Logging;

    internal class AssetGetHartDeviceInformation
    {
        /// <summary>
        /// Builds the Get HART Device Information request (service 0x5E) to the channel's instance
        /// of the asset class. Its only data byte is the channel instance, which the reply echoes.
        /// </summary>
        public static TransactionRequestBase[] GetTransactionRequest(ConnectionInformation connectionInformation)
        {
            byte[] data = new byte[] { connectionInformation.InstanceId };

            return new TransactionRequestBase[] { new DataExchangeRequest(Translator.SERVICE_CODE.ASSET_HART_GET_DEVICE_INFORMATION,
                new CIPObjectAddress(Translator.CLASSID, connectionInformation.InstanceId), data) };
        }

        /// <summary>
        /// Deserializes Response
        /// </summary>
        /// <param name="communicationDataResponse">The response data.</param>
        /// <returns>The long address of the device, or null if the response was not valid</returns>
        public static object DeserializeResponse(ConnectionInformation connectionInformation, CommunicationData communicationDataResponse)
        {
            object retVal = null;

            try
            {
                // Byte 0 must echo the channel instance. Byte 1 holds the command status, which
                // the Translator has already checked before calling this method.
                if (communicationDataResponse.byteArray[0] == connectionInformation.InstanceId)
                {
                    // Keeps the low six bits of byte 3 and sets the top bit: for example 0xE6
                    // becomes 0x26, then 0xA6.
                    byte successCode = Convert.ToByte(((communicationDataResponse.byteArray[3] & 0x3F) | 0x80));

                    // The address is that first byte followed by bytes 4, 12, 13 and 14. If any of
                    // them is missing, IndexOutOfRangeException is thrown and the method returns
                    // null.
                    retVal = new List<byte>() { successCode,
                                                communicationDataResponse.byteArray[4],
                                                communicationDataResponse.byteArray[12],
                                                communicationDataResponse.byteArray[13],
                                                communicationDataResponse.byteArray[14]}.ToArray();
                }
                else
                {
                    Log.Fatal(typeof(AssetGetHartDeviceInformation), string.Format("Response channel number is not correct: expected {0} / received {1}",
                        connectionInformation.InstanceId, communicationDataResponse.byteArray[0]));
                }
            }
            catch (IndexOutOfRangeException)
            {
                // Only index errors are caught here; the Translator checks that the byte array is
                // present and non-empty before calling.
                Log.Error(null, String.Format("Transaction response too short"));
            }

            return retVal;
        }
    }
}
