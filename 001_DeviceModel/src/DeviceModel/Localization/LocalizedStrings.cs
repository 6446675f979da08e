/*
 * Supplies the user-facing titles and messages for adding child DTMs, child scanning and
 * connection handling, each as a LocalizedStringValue built from a resource set name, a resource
 * key, a GUID, an English default text and a short description of the text. Fixed texts are static
 * readonly fields, created once when the class is first used and shared by every caller. Texts
 * that need data are methods that build a new value on each call and pass that data after the
 * description as format arguments. Three of the methods turn a status byte into a message: one for
 * general status codes, one for command status codes and one for dead reason codes.
 */
using CoDIA.BasicDataTypes;
using System;

namespace DeviceModel.Localization
{
    /// <summary>
    /// The class keeps no state beyond its readonly fields. Every member is either a static
    /// readonly field assigned once during type initialization, or a method that builds its value
    /// from literals and its own arguments.
    /// </summary>
    public static class LocalizedStrings
    {
        /// <summary>
        /// Title entry for add-child errors. Because it is static readonly, every read returns the
        /// same object. The fourth argument is the English default text and the fifth describes its
        /// purpose.
        /// </summary>
        public static readonly LocalizedStringValue ChannelSubTopology_AddChild_Title =
            new LocalizedStringValue("DeviceModel.DeviceModelResources","ChannelSubTopology_AddChild_Title",
            "63E1A224-EC19-4c8d-8D08-4F20404E7E5C", "Adding child", "title of the error message for add child");

        /// <summary>
        /// Fixed message for a child address that cannot be set. It takes no format arguments, so
        /// the English text is complete as written.
        /// </summary>
        public static readonly LocalizedStringValue ChannelSubTopology_AddChild_SetAddressFailed =
             new LocalizedStringValue("DeviceModel.DeviceModelResources", "ChannelSubTopology_AddChild_SetAddressFailed",
             "43A1BFC4-9D42-470a-8BFF-37DE5FD3503B", "Address of child DTM cannot be set.",
             "error message set address failed on add child");

        /// <summary>
        /// This is a method rather than a field because its text has two placeholders whose values
        /// change per call. {0} pairs with AllowedChildDTMsPerChannel and {1} pairs with
        /// channelIdentifier, in that argument order. For example, a limit of 4 on channel "Ch2"
        /// gives "Maximum of 4 child DTM(s) is reached for channel Ch2." once formatted.
        /// </summary>
        public static LocalizedStringValue ChannelSubTopology_AddChild_LimitReached(long AllowedChildDTMsPerChannel, string channelIdentifier)
        {
            // The format arguments follow the description. Swapping them would put the channel
            // name where the count belongs. A null channelIdentifier is passed on unchanged, since
            // nothing here checks it.
            return new LocalizedStringValue("DeviceModel.DeviceModelResources", "ChannelSubTopology_AddChild_LimitReached",
            "6E4D86DC-FE98-4fbc-8C90-76703D401BB9", "Maximum of {0} child DTM(s) is reached for channel {1}.", 
            "error message reached limit on add child", AllowedChildDTMsPerChannel, channelIdentifier);
        }

        /// <summary>
        /// Progress title for child scanning. It is a fixed text with no arguments.
        /// </summary>
        public static readonly LocalizedStringValue ChildScan_Progress_Title =
           new LocalizedStringValue("DeviceModel.DeviceModelResources","ChildScan_Progress_Title",
            "05F72CAB-FF2F-4781-9D65-E26FA9B1FF30", "Scanning ...", "title of progress on scanning");

        /// <summary>
        /// Title entry for establishing a connection. Its key ends in _Title, like the other title
        /// entries in this class.
        /// </summary>
        public static readonly LocalizedStringValue ProtocolMapping_EstablishConnection_Title =
            new LocalizedStringValue("DeviceModel.DeviceModelResources", "ProtocolMapping_EstablishConnection_Title",
            "ED19B492-2177-480e-806D-76ACEE703975", "Establish connection","title of error message for establish connection");

        /// <summary>
        /// Each field's resource key repeats its field name exactly, including the lowercase
        /// "failed" here. Keeping that pairing lets a key be traced to the member that creates it.
        /// </summary>
        public static readonly LocalizedStringValue ProtocolMapping_EstablishConnection_Connectionfailed =
            new LocalizedStringValue("DeviceModel.DeviceModelResources", "ProtocolMapping_EstablishConnection_Connectionfailed",
            "5E69F782-9729-4e66-AE5C-B4BDCF861AA7", "Connection to device cannot be established.", "error message for establish connection conection failed");

        /// <summary>
        /// Title entry for close-connection errors.
        /// </summary>
        public static readonly LocalizedStringValue ProtocolMapping_CloseConnection_Title =
           new LocalizedStringValue("DeviceModel.DeviceModelResources", "ProtocolMapping_CloseConnection_Title",
           "F49C5DFA-A52B-4336-87D6-3228559EC2F9", "Close connection", "title of error message on close connection");

        /// <summary>
        /// Fixed message about aborting open child connections during shutdown. It takes no
        /// arguments.
        /// </summary>
        public static readonly LocalizedStringValue ProtocolMapping_CloseConnection_AbortChildConnections =
            new LocalizedStringValue("DeviceModel.DeviceModelResources", "ProtocolMapping_CloseConnection_AbortChildConnections",
            "9E470D1F-A9DA-4E01-A882-A833C945902A", "Shutting down communication. Aborting open child connections.",
            "error message for aborting child connections on close connection");

        /// <summary>
        /// Title entry for translation errors. Its English text is the generic "Communication
        /// error".
        /// </summary>
        public static readonly LocalizedStringValue ProtocolMapping_Translation_Title =
            new LocalizedStringValue("DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_Title",
            "FD822788-9180-4E1C-AD55-EF5DCB447022", "Communication error", "title of error message on translation");

        /// <summary>
        /// Fixed message for aborting child communication. Unlike the close-connection entry above,
        /// the key and the text are singular.
        /// </summary>
        public static readonly LocalizedStringValue ProtocolMapping_Translation_AbortChildConnection =
            new LocalizedStringValue("DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_AbortChildConnection",
            "FCFD593C-12EA-44E7-8405-A256A483CCAD", "Aborting child communication.", "error message for aborting child communication");

        /// <summary>
        /// Shares its key, GUID and English text with the value that
        /// ProtocolMapping_Translation_CIPCommmandStatus builds for code 0x20, but that method
        /// creates a new instance on each call. The two stay tied to the same resource entry only
        /// while their key and GUID match.
        /// </summary>
        public static readonly LocalizedStringValue ProtocolMapping_Translation_CommunicationBusy =
           new LocalizedStringValue("DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CommunicationBusy",
           "6E192A38-72F2-48FF-85CB-C35C10894B0D", "Unrecoverable busy state in communication.",
           "error message for unrecoverable busy state on transalation");

        /// <summary>
        /// Maps a general status byte to a message in three steps: clamp the byte into a smaller
        /// range, switch on the clamped value, and return the value built by the matching case.
        /// Codes 0x01 to 0x2E each have their own text. All codes from 0x2F through 0xCF share one
        /// text, and 0xD0 through 0xFF share another. Only 0x00 gets no message, so callers receive
        /// null for it.
        /// </summary>
        public static LocalizedStringValue ProtocolMapping_Translation_CIPGeneralStatus(byte code)
        {
            // Stays null unless a case assigns it. Only the default branch leaves it untouched.
            LocalizedStringValue message = null;
            // Collapses two ranges onto the catch-all cases, testing from the top down. 0xE3 is at
            // least 0xD0 and becomes 0xD0. 0x85 is below 0xD0 but at least 0x2F, so it becomes
            // 0x2F. 0x1E passes through unchanged. Testing against 0x2F first would send every
            // code from 0xD0 up to the 0x2F branch. The byte casts are needed because the
            // conditional expression would otherwise be typed as int.
            byte clampedCode = code >= 0xD0 ? (byte)0xD0 : (code >= 0x2F ? (byte)0x2F : code);
            // Every clamped value from 0x01 through 0x2F, plus 0xD0, has a case, so the default is
            // reached only for 0x00.
            switch (clampedCode)
            {
                // Each case builds a new value whose key ends with its code in hex, following the
                // pattern ProtocolMapping_Translation_CIPGeneralStatus_0xNN, and each has its own
                // GUID.
                case 0x01:
                    {
                        message = new LocalizedStringValue(
                                "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x01",
                                "516F58A5-524F-442C-B439-400CAEEDF17C", "Connection failure, check communication infrastructure (CIP 0x01).",
                                "error message for CIP communication 0x01 Connection failure");
                    } break;
                // The English text for 0x02 goes beyond naming the code: it suggests reducing the
                // number of clients.
                case 0x02:
                    {
                        // From here on, most cases pass null as a sixth argument, meaning there
                        // are no format values. Only the 0x2F and 0xD0 branches pass the code
                        // instead.
                        message = new LocalizedStringValue(
                               "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x02",
                               "7B3156A6-F70C-4025-8F18-1950B52A254E", "The device is busy by other clients. Try to reduce number of clients (CIP 0x02).",
                               "error message for CIP communication 0x02 Resource unavailable", null);
                    } break;
                // Both 0x03 and 0x20 describe invalid parameters in their texts. They remain
                // separate cases, with separate keys and GUIDs.
                case 0x03:
                    {
                        message = new LocalizedStringValue(
                                "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x03",
                                "1776973D-0A52-4d3b-AC17-44836406150D", "Communication error: Invalid parameter value (CIP 0x03).",
                                "error message for CIP communication 0x03 Invalid parameter value", null);
                    } break;
                case 0x04:
                    {
                        message = new LocalizedStringValue(
                                "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x04",
                                "8407B525-CF81-4ae7-B0F4-4E9E32CA80E0", "Communication error: Path segment error (CIP 0x04).",
                                "error message for CIP communication 0x04 Path segment error", null);
                    } break;
                case 0x05:
                    {
                        message = new LocalizedStringValue(
                                "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x05",
                                "2DC1DAAB-7EFC-4f85-9B52-0A2A4F69B284", "Communication error: Path destination unknown (CIP 0x05).",
                                "error message for CIP communication 0x05 Path destination unknown", null);
                    } break;
                // 0x06 uses the same English text as 0x01 but keeps its own key and GUID, so each
                // can still be translated separately. Its description names a partial transfer.
                case 0x06:
                    {
                        message = new LocalizedStringValue(
                                "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x06",
                                "88EED2F0-0477-459a-885B-EF7C87537BF0", "Connection failure, check communication infrastructure (CIP 0x06).",
                                "error message for CIP communication 0x06 Partial transfer", null);
                    } break;
                case 0x07:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x07",
                              "50CD65ED-5848-46e6-82EE-F2DBDFFABDF3", "Communication error: Connection lost (CIP 0x07).",
                              "error message for CIP communication 0x07 Connection lost", null);
                    } break;
                // 0x08 is the general "Service not supported" text. 0x2E further down is the
                // variant tied to a specified path.
                case 0x08:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x08",
                              "F4D527A8-880F-452b-92BE-217F6C8C385E", "Communication error: Service not supported (CIP 0x08).",
                              "error message for CIP communication 0x08 Service not supported", null);
                    } break;
                case 0x09:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x09",
                              "1D4628EA-C419-483f-B640-0F939BF08A07", "Communication error: Invalid attribute value (CIP 0x09).",
                              "error message for CIP communication 0x09 Invalid attribute value", null);
                    } break;
                case 0x0A:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x0A",
                              "8C2D8311-E679-4efa-B3FC-974C08FF536B", "Communication error: Attribute list error (CIP 0x0A).",
                              "error message for CIP communication 0x0A Attribute list error", null);
                    } break;
                case 0x0B:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x0B",
                              "482FCE3D-4BED-40b7-9394-B915D3446E45", "Communication error: Already in requested mode/state (CIP 0x0B).",
                              "error message for CIP communication 0x0B Already in requested mode/state", null);
                    } break;
                // 0x0C and 0x10 both report state conflicts: 0x0C for an object and 0x10 for the
                // device.
                case 0x0C:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x0C",
                              "F34F310F-344E-452d-9276-1DE30813835D", "Communication error: Object state conflict (CIP 0x0C).",
                              "error message for CIP communication 0x0C Object state conflict", null);
                    } break;
                case 0x0D:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x0D",
                              "B8ED7783-ACD8-4edc-A4A7-A92F376744B3", "Communication error: Object already exists (CIP 0x0D).",
                              "error message for CIP communication 0x0D Object already exists", null);
                    } break;
                case 0x0E:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x0E",
                              "A98C0553-5940-4817-8AEE-46EF54374E04", "Communication error: Attribute not settable (CIP 0x0E).",
                              "error message for CIP communication 0x0E Attribute not settable", null);
                    } break;
                case 0x0F:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x0F",
                              "2E8358E4-AAA7-4aa4-B064-F1855BBD11CB", "Communication error: Privilege violation (CIP 0x0F).",
                              "error message for CIP communication 0x0F Privilege violation", null);
                    } break;
                case 0x10:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x10",
                              "013A092F-7007-48b4-820E-185F0A5892AB", "Communication error: Device state conflict (CIP 0x10).",
                              "error message for CIP communication 0x10 Device state conflict", null);
                    } break;
                case 0x11:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x11",
                              "D4D98E91-10C0-42c7-A54E-149788C6D834", "Communication error: Reply data too large (CIP 0x11).",
                              "error message for CIP communication 0x11 Reply data too large", null);
                    } break;
                case 0x12:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x12",
                              "93903F80-12A1-46b5-9F67-812AF421F601", "Communication error: Fragmentation of a primitive value (CIP 0x12).",
                              "error message for CIP communication 0x12 Fragmentation of a primitive value", null);
                    } break;
                // 0x13 and 0x15 are the opposite data-length errors, not enough data and too much
                // data.
                case 0x13:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x13",
                              "B4199418-6451-47ce-86FD-DD7A6B79A40F", "Communication error: Not enough data (CIP 0x13).",
                              "error message for CIP communication 0x13 Not enough data", null);
                    } break;
                case 0x14:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x14",
                              "16C064CC-DE9C-4dd7-B35B-0583E3CC229F", "Communication error: Attribute not supported (CIP 0x14).",
                              "error message for CIP communication 0x14 Attribute not supported", null);
                    } break;
                case 0x15:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x15",
                              "6DFBEFF9-1DE0-477b-B059-0F9A02DBADFF", "Communication error: Too much data (CIP 0x15).",
                              "error message for CIP communication 0x15 Too much data", null);
                    } break;
                case 0x16:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x16",
                              "43AC2A9E-3F09-4e46-A56E-4557A4C28B40", "Communication error: Object does not exist (CIP 0x16).",
                              "error message for CIP communication 0x16 Object does not exist", null);
                    } break;
                case 0x17:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x17",
                              "9A28BF40-ECAB-4df2-B9C5-7702F061CC19", "Communication error: Service fragmentation sequence not in progress (CIP 0x17).",
                              "error message for CIP communication 0x17 Service fragmentation sequence not in progress", null);
                    } break;
                case 0x18:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x18",
                              "67871ABF-3193-481d-98D5-588384D34C12", "Communication error: No stored attribute data (CIP 0x18).",
                              "error message for CIP communication 0x18 No stored attribute data", null);
                    } break;
                case 0x19:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x19",
                              "CA89BEB7-0D38-4889-95A5-6B581865396B", "Communication error: Store operation failure (CIP 0x19).",
                              "error message for CIP communication 0x19 Store operation failure", null);
                    } break;
                // 0x1A and 0x1B are both routing failures. They differ only in whether the request
                // packet or the response packet is too large.
                case 0x1A:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x1A",
                              "CBB1061F-E41F-43c4-AB29-5EF4FF76D9A9", "Communication error: Routing failure, request packet too large (CIP 0x1A).",
                              "error message for CIP communication 0x1A Routing failure, request packet too large", null);
                    } break;
                case 0x1B:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x1B",
                              "3420CE31-82D1-4155-B89E-4D75271F328A", "Communication error: Routing failure, response packet too large (CIP 0x1B).",
                              "error message for CIP communication 0x1B Routing failure, response packet too large", null);
                    } break;
                case 0x1C:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x1C",
                              "3E7E6BB3-80B8-4634-A75C-8431288C0ED8", "Communication error: Missing attribute list entry data (CIP 0x1C).",
                              "error message for CIP communication 0x1C Missing attribute list entry data", null);
                    } break;
                case 0x1D:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x1D",
                              "1A02EC55-10B0-4245-B768-353369589BC6", "Communication error: Invalid attribute value list (CIP 0x1D).",
                              "error message for CIP communication 0x1D Invalid attribute value list", null);
                    } break;
                // 0x1E is the one case whose text refers to a HART message and the device wiring.
                // Its code label also omits the "CIP" prefix the other cases use, while its
                // description names an embedded service error.
                case 0x1E:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x1E",
                              "70D180AF-F4C6-4f0c-919A-29F8AD02EA71", "HART message failed, check the device wiring (0x1E).",
                              "error message for CIP communication 0x1E Embedded service error", null);
                    } break;
                case 0x1F:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x1F",
                              "08A3C126-A553-470e-BC9A-FD064FA5FF45", "Communication error: Vendor specific error (CIP 0x1F).",
                              "error message for CIP communication 0x1F Vendor specific error", null);
                    } break;
                case 0x20:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x20",
                              "BE6962AB-103F-43b6-8DAB-2EEFC1E3971E", "Communication error: Invalid parameter (CIP 0x20).",
                              "error message for CIP communication 0x20 Invalid parameter", null);
                    } break;
                case 0x21:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x21",
                              "19B46D03-E4A3-4ee6-9313-A95494F59E3C", "Communication error: Write-once value or medium already written (CIP 0x21).",
                              "error message for CIP communication 0x21 Write-once value or medium already written", null);
                    } break;
                case 0x22:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x22",
                              "96FDACED-5225-4cda-AC7D-D773DDE8B7DA", "Communication error: Invalid Reply Received (CIP 0x22).",
                              "error message for CIP communication 0x22 Invalid Reply Received", null);
                    } break;
                case 0x23:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x23",
                              "25B80891-F33E-4c71-8A30-D45A2C96DDDE", "Communication error: Buffer Overflow (CIP 0x23).",
                              "error message for CIP communication 0x23 Buffer Overflow", null);
                    } break;
                case 0x24:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x24",
                              "B4182E42-AD7B-435e-ABE7-801FD71C1FAD", "Communication error: Message Format Error (CIP 0x24).",
                              "error message for CIP communication 0x24 Message Format Error", null);
                    } break;
                case 0x25:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x25",
                              "6AAA579E-3997-4bde-B289-1D6D98CAADC6", "Communication error: Key Failure in path (CIP 0x25).",
                              "error message for CIP communication 0x25 Key Failure in path", null);
                    } break;
                case 0x26:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x26",
                              "AD4B3B94-4BAC-4f79-8EE6-4FB9F270AB37", "Communication error: Path Size Invalid (CIP 0x26).",
                              "error message for CIP communication 0x26 Path Size Invalid", null);
                    } break;
                case 0x27:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x27",
                              "C97FEF7F-3B7C-48a7-832F-1E0B03DC64ED", "Communication error: Unexpected attribute in list (CIP 0x27).",
                              "error message for CIP communication 0x27 Unexpected attribute in list", null);
                    } break;
                case 0x28:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x28",
                              "4635CDFF-B55B-4d94-9CD2-5650569D9352", "Communication error: Invalid Member ID (CIP 0x28).",
                              "error message for CIP communication 0x28 Invalid Member ID", null);
                    } break;
                case 0x29:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x29",
                              "8650A68B-4BC3-4380-8E35-B8B4A65D3966", "Communication error: Member not settable (CIP 0x29).",
                              "error message for CIP communication 0x29 Member not settable", null);
                    } break;
                case 0x2A:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x2A",
                              "601A7234-97A7-4a7b-8B7F-118A1C811B00", "Communication error: Group 2 only server general failure (CIP 0x2A).",
                              "error message for CIP communication 0x2A Group 2 only server general failure", null);
                    } break;
                // 0x2B is the one text that mentions Modbus. Like its neighbours, it takes a null
                // format argument.
                case 0x2B:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x2B",
                              "44CCC3E0-5134-49bc-AFBA-68C4D0BEFD44", "Communication error: Unknown Modbus Error (CIP 0x2B).",
                              "error message for CIP communication 0x2B Unknown Modbus Error", null);
                    } break;
                case 0x2C:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x2C",
                              "4D1CE5CA-5738-479e-8F0A-B0C5E03D2B6D", "Communication error: Attribute not gettable (CIP 0x2C).",
                              "error message for CIP communication 0x2C Attribute not gettable", null);
                    } break;
                case 0x2D:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x2D",
                              "2C07BD2B-195E-4164-80FD-E4302BF0048B", "Communication error: Instance not deletable (CIP 0x2D).",
                              "error message for CIP communication 0x2D Instance not deletable", null);
                    } break;
                case 0x2E:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x2E",
                              "4F7792DF-4775-4cc1-BE83-68AB1A1AD218", "Communication error: Service Not Supported for Specified Path 1 (CIP 0x2E).",
                              "error message for CIP communication 0x2E Service Not Supported for Specified Path 1", null);
                    } break;
                // After clamping, every code from 0x2F through 0xCF reaches this branch. It passes
                // the original code, not clampedCode, so the {0:X2} placeholder shows the actual
                // byte as two uppercase hex digits. For example, 0x85 yields "CIP 0x85" rather
                // than "CIP 0x2F".
                case 0x2F:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0x2F",
                              "F705A1DB-542C-47e3-B186-C82B5E5704DE", "Communication error from unkown CIP extension (CIP 0x{0:X2}).",
                              "error message for CIP communication 0x2F Reserved by CIP for future extensions", code);
                    } break;
                // Reached for 0xD0 through 0xFF. Again the unclamped code fills {0:X2}, so 0xE3
                // reads "CIP 0xE3" and 0xD0 itself reads "CIP 0xD0".
                case 0xD0:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPGeneralStatus_0xD0",
                              "01B75924-3434-4BE8-8119-9E5B0A04966A", "Object Class specific error (CIP 0x{0:X2}).",
                              "error message for CIP communication 0xD0 Reserved for Object Class specific errors", code);
                    } break;
                // Only 0x00 lands here, and message stays null.
                default:
                    break;
            }
            // Returns null only for code 0x00. Every other byte value yields a message.
            return message;
        }

        /// <summary>
        /// Maps a command status byte to a message without clamping. 0x20 and 0x22 have their own
        /// texts. Every other value, including 0x00, falls to a default that quotes the code, so
        /// unlike the general status method this one never returns null.
        /// </summary>
        public static LocalizedStringValue ProtocolMapping_Translation_CIPCommmandStatus(byte code)
        {
            // This initial null is always overwritten, because the default branch assigns a value
            // too.
            LocalizedStringValue message = null;
            switch (code)
            {
                // Builds a new value with the same key, GUID and English text as the
                // ProtocolMapping_Translation_CommunicationBusy field rather than returning that
                // field, so each call gets a separate instance.
                case 0x20:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CommunicationBusy",
                              "6E192A38-72F2-48FF-85CB-C35C10894B0D", "Unrecoverable busy state in communication.",
                              "error message for unrecoverable busy state on translation");
                    } break;
                // 0x22 uses the key ProtocolMapping_Translation_CommunicationRunning, which has no
                // matching field. This branch is the only place in the class that creates it.
                case 0x22:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CommunicationRunning",
                              "CCD025F2-DCFB-41bd-8637-4B981A7D7DA0", "Unrecoverable running state in communication.",
                              "error message for unrecoverable running state on translation");
                    } break;
                // Every other byte lands here, with the code passed for {0:X2}. For 0x07 the text
                // becomes "Unknown CIP Command Status (0x07)". The key reused here is named for
                // general status, and this branch ties it to the command-status text.
                default:
                    {
                        message = new LocalizedStringValue(
                              "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_UnknownCIPGeneralStatus",
                              "091E4C6D-D0F0-4AC0-A6AC-B72A1B554370", "Unknown CIP Command Status (0x{0:X2})",
                              "error message for unknown communication status", code);
                    } break;
            }
            // Never null, since every branch assigns a value.
            return message;
        }

        /// <summary>
        /// Maps a dead reason byte to a message. 0x00 has a fixed text about no response from the
        /// HART device, and every other value gets a generic text quoting the code. A value is
        /// always assigned, so the method never returns null.
        /// </summary>
        public static LocalizedStringValue ProtocolMapping_Translation_CIPCommandDeadReason(byte code)
        {
            LocalizedStringValue message = null;
            switch (code)
            {
                // The only known reason. Its English text and description use the same words, and
                // it takes no format arguments.
                case 0x00:
                    {
                        message = new LocalizedStringValue(
                            "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPCommandDeadReason_0x00",
                            "21AE19BD-8AB2-4D06-8EB5-F4D69AD343A6", "No response from HART device.",
                            "No response from HART device");
                    } break;
                // Handles any nonzero byte, with the code filling {0:X2}. For 0x03 that gives the
                // digits "03", without the "0x" prefix the other templates place before their
                // placeholder.
                default:
                    {
                        message = new LocalizedStringValue(
                            "DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_CIPCommandDeadReason_unknown",
                            "F0DB6F65-B584-4489-90B0-5B03A9B0227C", "Unknown dead reason {0:X2}).",
                            "Unknown cip error", code);
                    } break;
            }
            return message;
        }

        /// <summary>
        /// Fixed message for a response that carries no data. Unlike the status translators above,
        /// it takes no arguments.
        /// </summary>
        public static readonly LocalizedStringValue ProtocolMapping_Translation_NoResponse =
           new LocalizedStringValue("DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_NoResponse",
           "823921A0-BF6C-4c91-8E0D-988BCB8787C2", "Response doesn't contain any data.",
           "error message for no response on transalation");

        /// <summary>
        /// Fixed message for when the long address of the HART device cannot be read.
        /// </summary>
        public static readonly LocalizedStringValue ProtocolMapping_Translation_NotAbleToReadLongAddress =
          new LocalizedStringValue("DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_NotAbleToReadLongAddress",
          "15BD4340-25B2-4CB3-B5AA-5BD0E025DD3D", "The long address of HART device cannot be read.",
          "error message for failed HART long address reading on translation");

        /// <summary>
        /// Fixed message for an unrecognized state in the HART passthrough sequence. Its text also
        /// states that communication is being shut down.
        /// </summary>
        public static readonly LocalizedStringValue ProtocolMapping_Translation_UnknownTranslationState =
            new LocalizedStringValue("DeviceModel.DeviceModelResources", "ProtocolMapping_Translation_UnknownTranslationState",
            "CBD2D883-0A1E-41F1-ACB6-F2B6171C676B", "Unknwon state in HART Passthrough sequence. Shutting down communication.",
            "error message for unknown translation state on transalation");
    }
}
