// Stand-in for the FDT frame's user actions on the DTM's parameters (issues 11 and 12): the bus parameters of
// the FDT parameter adapter and their mirrors in the device model and the CIP adapter, the release of the
// adapter's ports, the DTM information strings, and the FDT parameter requests (bus information, process
// channels, channel parameters, documentation), which reach the protocol plugin through BusParameterPort.
using System;
using System.IO;
using System.Linq;
using CoDIA.BasicDataTypes.DataTypes.ProtocolSpecific.CIP;
using CoDIA.Extension.Frameworks.DataObjects.ProtocolSpecific.CIP;
using CoDIA.Extension.Interfaces.Frameworks.DataObjects.Framework;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Frameworks.BasicDataObjects;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Extension.Fdt.Application.DataAccess.FdtChannelParameterService;
using ZenbeFen.Components.CoDIA.DeviceModel;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter;

namespace FdtFrame
{
    public static partial class FrameCommands
    {
        private static readonly string[] BusParameterPaths = { "BusParameters.Tag", "BusParameters.CIPPath", "BusParameters.SerialNumber" };

        /// <summary>
        /// The frame as a client of the adapter's bus parameter data access (PORT_BUSPARAMETER), as the
        /// device model and the CIP adapter use it: prints every answer.
        /// </summary>
        private class BusParameterClient : IDataAccessClient
        {
            private readonly Frame _frame;
            private readonly string[] _paths;

            public BusParameterClient(Frame frame, string[] paths)
            {
                _frame = frame;
                _paths = paths;
            }

            public void ReadResponse(int requestId, CoDIAException result, object[] values)
            {
                _frame.Print("bus parameters: {0}", Code(result));
                for (int i = 0; i < _paths.Length && values != null && i < values.Length; i++)
                {
                    _frame.Print("  {0} = {1}", _paths[i], Text(values[i]));
                }
            }

            public void WriteResponse(int requestId, CoDIAException result)
            {
                _frame.Print("write {0}: {1}", string.Join(", ", _paths), Code(result));
            }
        }

        private static IDataAccessServer BusParameterAccess(Frame frame, BusParameterClient client)
        {
            return (IDataAccessServer)frame.ConnectToPort(Frame.ParameterAdapterModule, "PORT_BUSPARAMETER", typeof(IDataAccessServer), client);
        }

        private static BusParameterPort BusParameters(Frame frame)
        {
            return (BusParameterPort)frame.Builder.FindPort(Frame.ParameterAdapterModule, "PORT_BUSPARAMETER");
        }

        private static string Code(CoDIAException code)
        {
            return code == null || code.IsSuccess() ? "Success" : code.GetType().Name + ": " + code.Message;
        }

        private static string Text(object value)
        {
            CIPPathValue path = value as CIPPathValue;
            string[] list = value as string[];
            GetResponseParameter response = value as GetResponseParameter;
            if (path != null)
            {
                return path.Value == null ? "(none)" : path.Value.ToString();
            }
            if (list != null)
            {
                return list.Length == 0 ? "(none)" : string.Join(", ", list);
            }
            if (response != null)
            {
                return response.XmlDocument;
            }
            return value is string ? "\"" + value + "\"" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Prints the result of a DTM sequence once it has finished: its code and values.
        /// </summary>
        private static SequenceContext Reported(Frame frame, string what)
        {
            SequenceContext context = new SequenceContext();
            context.SequenceFinished += delegate
            {
                AsyncResult result = context.SequenceResult ?? context.ExecutionResult.Result;
                frame.Print("{0}: {1}", what, result == null ? "no result" : Code(result.ResponseCode));
                foreach (object value in (result == null ? null : result.ResponseParameters) ?? new object[0])
                {
                    frame.Print("{0}", value as string ?? Text(value));
                }
            };
            return context;
        }

        #region bus parameters and device data

        [FrameCommand("busparameters", "")]
        private static void ShowBusParameters(Frame frame, string[] args)
        {
            BusParameterClient client = new BusParameterClient(frame, BusParameterPaths);
            BusParameterAccess(frame, client).ReadRequest(0, BusParameterPaths);
        }

        [FrameCommand("setbusparameter", "Tag|CIPPath|SerialNumber <value>")]
        private static void SetBusParameter(Frame frame, string[] args)
        {
            if (args.Length != 2 || !BusParameterPaths.Contains("BusParameters." + args[0]))
            {
                frame.Print("usage: setbusparameter Tag|CIPPath|SerialNumber <value>");
                return;
            }
            string path = "BusParameters." + args[0];
            if (args[0] == "Tag")
            {
                // The tag is no data access parameter (no [DAWritable]): the frame sets the DTM's tag
                // in the module's persistent data, as the FDT frame's parameter set does.
                StringDataObject tag = (StringDataObject)((IDataObjectNavigation)frame.Builder[Frame.ParameterAdapterModule].ModuleDataset).FindDataObject(path);
                tag.Value = args[1];
                frame.Print("{0} = {1}", path, Text(tag.Value));
                return;
            }
            object value = args[0] == "CIPPath" ? (object)new CIPPathValue(new CIPPath(new CIPNodeID(new ExtendedIdentifier(args[1])))) : args[1];
            BusParameterClient client = new BusParameterClient(frame, new[] { path });
            BusParameterAccess(frame, client).WriteRequest(0, new[] { path }, new[] { value });
        }

        [FrameCommand("devicetag", "")]
        private static void ShowDeviceTag(Frame frame, string[] args)
        {
            StaticMainPort deviceModel = (StaticMainPort)frame.Builder[Frame.DeviceModelModule].MainPort;
            frame.Print("Parameters.DeviceTag = {0}", Text(deviceModel.Tag.Value));
        }

        [FrameCommand("cipaddress", "")]
        private static void ShowCipAddress(Frame frame, string[] args)
        {
            IDataObjectNavigation dataset = (IDataObjectNavigation)frame.Builder[Frame.CIPBasedAdapterModule].ModuleDataset;
            CIPPathValueDataObject path = (CIPPathValueDataObject)dataset.FindDataObject("CIPAddress.CIPPath");
            frame.Print("CIPAddress.CIPPath = {0}", path.Value == null ? "(none)" : path.Value.ToString());
            frame.Print("CIPAddress.SerialNumber = {0}", Text(((ValueObject)dataset.FindDataObject("CIPAddress.SerialNumber")).VariantValue));
        }

        [FrameCommand("releaseports", "")]
        private static void ReleasePorts(Frame frame, string[] args)
        {
            DeviceApplicationModule module = frame.Builder[Frame.ParameterAdapterModule];
            SequenceContext context = Reported(frame, "release ports");
            context.ContextInformation.SequenceFunction = delegate (SequenceContext c)
            {
                if (c.ExecutionPosition == 0)
                {
                    module.StatemachineContribution.RequestModuleReleasePorts(c.RequestIdentifier);
                    if (c.WaitForResponse(1))
                    {
                        return;
                    }
                }
                c.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
            };
            CoRoutine.ExecuteSequence(context);
            frame.RunUntilIdle();
            frame.Print("data services of the device model: {0}", ((FDTParameterAdapter)module.MainPort).HasConnection ? "open" : "released");
        }

        [FrameCommand("dtminfo", "")]
        private static void ShowDtmInformation(Frame frame, string[] args)
        {
            frame.Print("date: {0}", new DateAsString());
            frame.Print("supported languages: {0}", new SupportedLanguagesAsString());
            frame.Print("version: {0}", new VersionSubstring());
            frame.Print("protocol: {0}", new ParameterAdapter_ProtocolAsString());
        }

        #endregion

        #region FDT parameter documents

        [FrameCommand("getbusinfo", "")]
        private static void GetBusInformation(Frame frame, string[] args)
        {
            BusParameters(frame).Sequence_GetBusInformationXMLDocument(Reported(frame, "bus information"));
        }

        [FrameCommand("setbusinfo", "<file>")]
        private static void SetBusInformation(Frame frame, string[] args)
        {
            BusParameters(frame).Sequence_SetBusInformationXMLDocument(Reported(frame, "set bus information"), File.ReadAllText(args[0]));
        }

        [FrameCommand("processchannels", "")]
        private static void GetProcessChannels(Frame frame, string[] args)
        {
            BusParameters(frame).Sequence_GetProcessChannelIdentifiers(Reported(frame, "process channels"));
        }

        [FrameCommand("getchannel", "<channel>")]
        private static void GetChannelParameters(Frame frame, string[] args)
        {
            BusParameters(frame).Sequence_GetChannelParameterRequest(Reported(frame, "channel parameters"),
                frame.Topology.FindChannel(args.FirstOrDefault() ?? string.Empty), new GetRequestParameter());
        }

        [FrameCommand("setchannel", "<channel> <file>")]
        private static void SetChannelParameters(Frame frame, string[] args)
        {
            BusParameters(frame).Sequence_SetChannelParameterRequest(Reported(frame, "set channel parameters"),
                frame.Topology.FindChannel(args[0]), new SetRequestParameter(File.ReadAllText(args[1])));
        }

        [FrameCommand("documentation", "[path ...]")]
        private static void GetDocumentation(Frame frame, string[] args)
        {
            BusParameters(frame).Sequence_GetDocumentation(Reported(frame, "documentation"), args.Length == 0 ? new[] { "Parameters.DeviceTag" } : args);
        }

        #endregion
    }
}
