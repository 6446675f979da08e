using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.Application.Communication.ScanningService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication;
using CoDIA.Services.Implementation.ServiceData.Application.Communication.ScanningService.HART;
using CoDIA.Services.Implementation.ServiceData.Application.Communication.TransactionManagementService.HART;

namespace DeviceModel.Functions.ChildScan
{
    /// <summary>
    /// Holding Scan communication results (from the scan transaction sequence).
    /// </summary>
    internal class ScanDeviceInformation
    {
        /// <summary>
        /// Transaction sequence of command 0 (and 13)
        /// Uses the raw single hart commands (and not the universal commands)2 not
        /// trigger the cache mechanism offered by the fdt hart universal command dll
        /// which might consult cached data created from a previous open offline device identified.
        /// </summary>
        public static readonly List<HartTransactionRequest> scanTransactionSequence =
            new List<HartTransactionRequest>
                {
                    new HartTransactionRequest(0, new byte[] {}),
                    new HartTransactionRequest(13, new byte[] {})
                };

        /// <summary>
        /// Manufacturer Id Code
        /// </summary>
        public byte ManufacturerIdCode { get; set; }

        /// <summary>
        /// Device Type Id
        /// </summary>
        public byte DeviceTypeId { get; set; }

        /// <summary>
        /// Tag
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Address (Device identifier)
        /// </summary>
        public byte Address1 { get; set; }

        /// <summary>
        /// Address (Device identifier)
        /// </summary>
        public byte Address2 { get; set; }

        /// <summary>
        /// Address (Device identifier)
        /// </summary>
        public byte Address3 { get; set; }

        /// <summary>
        /// Long address bytes
        /// </summary>
        public byte[] LongAddress { get; set; }

        /// <summary>
        /// Software revision
        /// </summary>
        public byte SoftWareRevision { get; set; }

        /// <summary>
        /// Hardware Revision
        /// </summary>
        public byte HardWareRevision { get; set; }

        /// <summary>
        /// Universal Comamnd Revision
        /// </summary>
        public byte UniversalCommandRev { get; set; }

        /// <summary>
        /// Extended manufacturer id
        /// </summary>
        public ushort ExtendedManufacturer { get; set; }

        /// <summary>
        /// DeviceId 
        /// </summary>
        public uint DeviceId { get; set; }


        /// <summary>
        /// Device Revision
        /// </summary>
        public byte DevRev { get; set; }


        /// <summary>
        /// Certain flags in the command 0 response
        /// </summary>
        public byte HartFlags { get; set; }

        /// <summary>
        /// Device informaton constructor
        /// </summary>
        public ScanDeviceInformation()
        {
        }

        /// <summary>
        /// Deserialize the commands from the scan.
        /// </summary>
        /// <param name="transactionResponses">array of transaction resposes (@see scanTransactionSequence)</param>
        public bool Deserialize(TransactionResponseBase[] transactionResponses)
        {
            // Stays true when the array is null, so a null response set is reported as success and
            // no property is changed.
            bool ok = true;

            //the response could not contain protocol specific data
            //when there is a communication error or some other weird stuff
            //like a hart protocol error
            if (transactionResponses != null)
            {
                //responses should be hart transaction response data
                if (transactionResponses[0] is FdtTransactionResponse)
                {
                    // An FDT-level response carries no HART payload, so nothing can be decoded
                    // from it.
                    Log.Error(this, "Response contain fdtCommunicationError");
                    ok = false;
                }
                else if (transactionResponses[0] is HartTransactionResponse)
                {
                    //if the fdtCommunicationError flag is set to 0 then the transaction response should be of known type HartTransactionResponse
                    HartTransactionResponse transactionResponse = transactionResponses[0] as HartTransactionResponse;
                    // Only the first response in the array is examined. A scan response set is
                    // therefore decoded one transaction at a time.
                    DbC.RequireMemberNotNull(transactionResponse);

                    if (transactionResponse != null)
                    {
                        //get the command data from the transaction response
                        byte[] commData = transactionResponse.CommunicationData;

                        //status should be no HART errors...
                        if (transactionResponse.Status != 0)
                        {
                            //could be some known hart errors, e.g. 80, 16, etc.
                            Log.Error(this, string.Format("Command response status is {0}", transactionResponse.Status));
                            // Any non-zero HART status rejects the whole response, even one that
                            // still carries data.
                            ok = false;
                        }
                        //no status, no data??
                        else if (commData == null || commData.Length == 0)
                        {
                            //no data!!
                            Log.Error(this, "Command response contains no data");
                            // An empty payload is refused here so that the command decoders never
                            // see a zero-length array.
                            ok = false;
                        }
                        else
                        {
                            //deserialization depending on the command
                            switch (transactionResponse.CommandNumber)
                            {
                                case 0:
                                    // Command 0 fills the identity fields and the long address,
                                    // but not Tag.
                                    ok = DeserializeCommand0(commData);
                                    break;
                                case 13:
                                    // Command 13 fills only Tag.
                                    ok = DeserializeCommand13(commData);
                                    break;
                                default:
                                    // Any command other than 0 and 13 is a contract failure rather
                                    // than a false result, so ok keeps its earlier value.
                                    DbC.Fail(this, string.Format("Unknown command '{0}' response in ScanResponse",
                                                                 transactionResponse.CommandNumber));
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    DbC.Fail(this, "Unexpected response type");
                }
            }
            return ok;
        }

        /// <summary>
        /// Decodes the tag from the first 6 bytes of the command 13 payload, which gives 8
        /// characters. A decoding exception is logged and returned as false.
        /// </summary>
        private bool DeserializeCommand13(byte[] commData)
        {
            bool ok = true;
            try
            {
                //command 13 data are the packed ascii long tag
                byte[] bytes = commData.Take(6).ToArray();
                // With a full 6 bytes this yields 8 characters, and Tag is only set if decoding
                // succeeds.
                Tag = ConvertPackedAscii(bytes);
            }
            catch (Exception)
            {
                Log.Error(this, "Cannot deserialize response from command 13");
                ok = false;
            }

            return ok;
        }

        /// <summary>
        /// Maps the command 0 payload onto CMD0DeviceInformation and derives the 5-byte long
        /// address. Any exception, including a payload shorter than the struct, is logged and
        /// returned as false.
        /// </summary>
        private bool DeserializeCommand0(byte[] bytes)
        {
            bool ok = true;

            // get the size
            int size = Marshal.SizeOf(typeof (CMD0DeviceInformation));

            try
            {
                // and then the data
                CMD0DeviceInformation cmd0Data = BytesToStruct<CMD0DeviceInformation>(bytes.Take(size).ToArray());

                //deserialize the cmd0 data 
                ManufacturerIdCode = cmd0Data.HARTManufID;
                DeviceTypeId = cmd0Data.HARTDeviceType;
                UniversalCommandRev = cmd0Data.HARTUnivCmdCode;
                DevRev = cmd0Data.HARTTransSpecRev;
                SoftWareRevision = cmd0Data.HARTSoftwareRevision;
                HardWareRevision = cmd0Data.HARTHardwareRevision;
                DeviceId = cmd0Data.HARTDeviceIDNumber;
                //make sure we hav access to all the flags of the command
                HartFlags = cmd0Data.HARTFlags;

                DeviceId = (uint)((bytes[9] << 16) | (bytes[10] << 8) | bytes[11]); // HART sends the id MSB first
                // Only the low 24 bits of DeviceId are used for the address. For example,
                // 0x00123456 gives Address1 0x12, Address2 0x34 and Address3 0x56.
                Address1 = (byte) (DeviceId >> 16);
                Address2 = (byte) ((DeviceId >> 8) & 0xff);
                Address3 = (byte) (DeviceId & 0xff);

                byte hartAddress1 = 0;
                // Keeps the low 6 bits of the manufacturer id and sets the top bit. For example,
                // 0x26 becomes 0xA6.
                hartAddress1 = (byte) (ManufacturerIdCode & 0x3f);
                hartAddress1 = (byte) (hartAddress1 | 0x80);

                //and build the long address (also to be returned)
                LongAddress = new byte[5];
                // The byte order is manufacturer/flag byte, device type, then the three id bytes.
                // Address1 to Address3 must already be set here.
                LongAddress[0] = hartAddress1;
                LongAddress[1] = DeviceTypeId;
                LongAddress[2] = Address1;
                LongAddress[3] = Address2;
                LongAddress[4] = Address3;
            }
            catch (Exception)
            {
                Log.Error(this, "Cannot deserialize response from command 0");
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// GetFoundDevicesInformation flatten the device information into the detected device stucture
        /// </summary>
        public FoundDevicesInformation GetFoundDevicesInformation()
        {
            //Create the general found device information
            HartFoundDevicesInformation foundDevicesInformation = new HartFoundDevicesInformation();

            //and detected device with the device info
            HartFoundDeviceInformation foundDeviceInformation =
                new HartFoundDeviceInformation(Tag, ManufacturerIdCode, DeviceTypeId, 0,
                                               Address1,
                                               Address2,
                                               Address3,
                                               null,
                                               UniversalCommandRev,
                                               SoftWareRevision,
                                               HardWareRevision,
                                               DeviceId, HartFlags, DevRev, ExtendedManufacturer,
                                               eBusProtocol.HART_P1,
                                               eAddressingMode.Long);

            //only make one detected device...IT SHOULD!=DOES DO!!!
            foundDevicesInformation.Add(foundDeviceInformation);
            // Always returns a collection holding exactly one device, with long addressing and the
            // HART_P1 protocol.
            return foundDevicesInformation;
        }

        /// <summary>
        /// Covert the 6 byte packed ascii into the decoded string.
        /// </summary>
        private string ConvertPackedAscii(byte[] packedAsscii)
        {
            // Each character is 6 bits, so every 3 input bytes give 4 characters. For 6 bytes the
            // count is 6*4/3 + 0 = 8.
            string decoded = "";

            //the following magic conversion table is specified in hart 7.5 command 13 descriptio
            string asciiTable = "@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_ !\"#$%&'()*+,-./0123456789:;<=>?";
            //the encoded four packed ascii characters
            int encodedPackedAscii = 0;

            //chars are encoded in 4bits (so fit in 6bits too for sending down the wire)
            //8bits hold 2 encoded characters though
            //that makes 3byte to hold 8 packeda ascii characters

            //so calculate the # of characters we will decode
            int numberOfCharsInPackedAscii = packedAsscii.Length*4/3 +
                                             packedAsscii.Length%3*2;
            //in addition to the magic conversion we also have to deal with
            //the conversion of 3 bytes to 12bits
            //core is we have to use differnt masks for decoding.
            for (var i = 0; i < numberOfCharsInPackedAscii; i++)
            {
                // j is the first byte of the current 3-byte group. For i = 5, j = 3 and the 6-bit
                // value spans bytes 3 and 4.
                int j = i/4*3;
                switch (i%4)
                {
                    case 0:
                        encodedPackedAscii = (packedAsscii[j] & 0xfc) >> 2;
                        break;
                    case 1:
                        encodedPackedAscii = ((packedAsscii[j] & 0x03) << 4) + ((packedAsscii[j + 1] & 0xf0) >> 4);
                        break;
                    case 2:
                        encodedPackedAscii = ((packedAsscii[j + 1] & 0x0f) << 2) + ((packedAsscii[j + 2] & 0xc0) >> 6);
                        break;
                    case 3:
                        encodedPackedAscii = packedAsscii[j + 2] & 0x3f;
                        break;
                }
                // Any 6-bit value from 0 to 63 is a valid index into the 64-character table.
                decoded += asciiTable[encodedPackedAscii];
            }
            return decoded;
        }

        /// <summary>
        /// Some piece of generic code to deserialize a byte array into a struct of the given type.
        /// </summary>
        /// <typeparam name="T">The struct type we want to get out of the wire...</typeparam>
        /// <param name="data">The raw byte data</param>
        private T BytesToStruct<T>(byte[] data)
        {
            // An empty array returns default(T) without reading anything.
            DbC.RequireMemberNotNull(data);

            // the struct to fill
            T str = default(T);

            // is there data?
            if (data != null && data.Length > 0)
            {
                // the data must cover the whole structure
                if (data.Length < Marshal.SizeOf(typeof (T)))
                {
                    // This is thrown so that PtrToStructure never reads past the end of the array.
                    throw new ArgumentException("Data is shorter than the structure size", "data");
                }

                // allocate a protected and aligned upon 4 representation
                GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
                // The array is pinned so the garbage collector cannot move it while its address is
                // in use. It is always freed in the finally block.
                try
                {
                    // and fill the structure with the data
                    str = (T) Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof (T));
                }
                finally
                {
                    // free protection
                    h.Free();
                }
            }
            return str;
        }
    }
}
