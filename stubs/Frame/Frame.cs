// Stand-in for the FDT frame application that loads the gateway DTM: it reads the DTM's module settings and
// the device file, starts the simulated gateway, builds the DTM's modules (ModuleBuilder), binds their
// required services from the ports' attributes (to the DTM port that provides each; the device model's
// "Communication" straight to the CIP adapter's CIP2FDTPort; the rest to the parent EtherNet/IP channel, the
// simulated gateway's CIP server and the frame services), runs their life cycle, and then runs the frame
// commands (FrameCommands) through its message loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.Communication.ScanningService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService;
using ZenbeFen.Components.CIPBasedAdapter.Ports;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter;
using ZenbeFen.Components.CoDIA.DeviceModel;

namespace FdtFrame
{
    public class Frame
    {
        public const string ParameterAdapterModule = "t_FdtParameterAdapter";
        public const string DeviceModelModule = "t_DeviceModel";
        public const string CIPBasedAdapterModule = "CIPBasedAdapter";

        /// <summary>
        /// The DTM's modules: module type (settings section) and main port class, in start order.
        /// </summary>
        public static readonly KeyValuePair<string, Type>[] ModuleDefinitions =
        {
            new KeyValuePair<string, Type>(ParameterAdapterModule, typeof(FDTParameterAdapter)),
            new KeyValuePair<string, Type>(DeviceModelModule, typeof(StaticMainPort)),
            new KeyValuePair<string, Type>(CIPBasedAdapterModule, typeof(CIPBasedAdapterMainPort)),
        };

        /// <summary>
        /// Longest time the frame waits for the DTM to go idle after a command (a test may shorten it).
        /// </summary>
        public TimeSpan MaxWait { get; set; } = TimeSpan.FromSeconds(120);

        private readonly TextWriter _out;
        private Action<string> _logListener;

        private Frame(TextWriter output)
        {
            _out = TextWriter.Synchronized(output);
            Dispatcher = new FrameDispatcher(e => PrintError("message loop", e));
        }

        public FrameDispatcher Dispatcher { get; private set; }
        public DtmSettings Settings { get; private set; }
        public SimulatedGateway Gateway { get; private set; }
        public FrameServices Services { get; private set; }
        public FrameTopology Topology { get; private set; }
        public ParentChannel ParentChannel { get; private set; }
        public ModuleBuilder Builder { get; private set; }
        public bool Stopped { get; private set; }

        /// <summary>
        /// The settings file that ships with the DTM, copied beside the frame.
        /// </summary>
        public static string DefaultSettingsFile
        {
            get { return Path.Combine(AppContext.BaseDirectory, "DtmSettings.ini"); }
        }

        #region output

        public void Print(string format, params object[] args)
        {
            _out.WriteLine(args.Length == 0 ? format : string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args));
        }

        public void PrintError(string what, Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            string where = (e.StackTrace ?? string.Empty).Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
            Print("error: {0}: {1}: {2}{3}", what, e.GetType().Name, e.Message, where == null ? string.Empty : " (" + where + ")");
        }

        #endregion

        #region start and stop

        /// <summary>
        /// Starts the frame: settings, devices, gateway, the DTM's modules and their life cycle up to
        /// active ports.
        /// </summary>
        public static Frame Start(string settingsFile, string deviceFile, TextWriter output)
        {
            Frame frame = new Frame(output);
            frame.StartUp(settingsFile, deviceFile);
            return frame;
        }

        private void StartUp(string settingsFile, string deviceFile)
        {
            _logListener = line =>
            {
                if (!line.StartsWith("TRACE", StringComparison.Ordinal) && !line.StartsWith("DEBUG", StringComparison.Ordinal) && !line.StartsWith("INFO", StringComparison.Ordinal))
                {
                    Print("log: " + line);
                }
            };
            Log.LineWritten += _logListener;

            Print("frame: settings {0}, devices {1}", settingsFile, deviceFile);
            Settings = DtmSettings.Load(settingsFile);
            Gateway = new SimulatedGateway(Settings.Get(ParameterAdapterModule, "DefaultCIPAddress"),
                GatewayIdentity.FromSettings(Settings, ParameterAdapterModule), HartDevice.LoadFile(deviceFile));
            Print("gateway {0}: {1}", Gateway.Address, Gateway.Identity.ProductName);
            foreach (HartDevice device in Gateway.Devices)
            {
                Print("  {0}", device);
            }
            Services = new FrameServices(this);
            Topology = new FrameTopology(SimulatedGateway.ChannelCount);
            ParentChannel = new ParentChannel(Gateway, Dispatcher);

            Builder = new ModuleBuilder(this, Redirect, BindOutside);
            foreach (KeyValuePair<string, Type> definition in ModuleDefinitions)
            {
                Builder.Create(definition.Key, definition.Value, Settings.Section(definition.Key), Services.ApplicationServer);
            }
            Builder.Initialize();
            // the frame's FDT communication layer uses the DTM's translation port for the parent channel
            try
            {
                ParentChannel.Translator = (IFdtCommunicationTranslationServer)ConnectToPort(CIPBasedAdapterModule, "PORT_TRANSLATION",
                    typeof(IFdtCommunicationTranslationServer), ParentChannel);
            }
            catch (Exception e)
            {
                PrintError("connecting the parent channel to the translation port", e);
            }
            Builder.BindServices();
            Builder.InitializeServices();
            RunUntilIdle();
            Builder.Activate();
            RunUntilIdle();
            foreach (DeviceApplicationModule module in Builder.Modules)
            {
                if (module.Ports.All(Builder.IsInitialized) && module.Ports.All(Builder.IsActive))
                {
                    Print("module {0} initialised, ports active: {1}", module.ModuleType, NamesWhere(module, p => true));
                }
                else
                {
                    Print("module {0} NOT initialised: {1}; NOT active: {2}", module.ModuleType,
                        NamesWhere(module, p => !Builder.IsInitialized(p)), NamesWhere(module, p => !Builder.IsActive(p)));
                }
            }
            Print("frame ready; {0}", FrameCommands.Usage);
        }

        private static string NamesWhere(DeviceApplicationModule module, Func<AbstractPort, bool> condition)
        {
            return string.Join(", ", module.Ports.Where(condition).Select(p => p.GetType().Name));
        }

        /// <summary>
        /// Deactivates and disposes the DTM's modules.
        /// </summary>
        public void Stop()
        {
            if (Stopped)
            {
                return;
            }
            Stopped = true;
            Builder.Deactivate();
            RunUntilIdle();
            Builder.Dispose();
            RunUntilIdle();
            Print("modules deactivated and disposed");
            Log.LineWritten -= _logListener;
        }

        /// <summary>
        /// Runs the message loop until the DTM is idle.
        /// </summary>
        public void RunUntilIdle()
        {
            if (!Dispatcher.RunUntilIdle(MaxWait))
            {
                Print("frame: still busy after {0} s", MaxWait.TotalSeconds);
            }
        }

        #endregion

        #region bindings

        /// <summary>
        /// The frame binds the device model's "Communication" straight to the CIP adapter's
        /// CIP2FDTPort, in place of the framework's queue manager t_CommunicationManager.
        /// </summary>
        private static KeyValuePair<string, string> Redirect(string moduleType, string portName)
        {
            if (moduleType == "t_CommunicationManager" && portName == "PORT_COMMUNICATIONQUEUEMANAGER")
            {
                return new KeyValuePair<string, string>(CIPBasedAdapterModule, "PORT_TOFDT");
            }
            return new KeyValuePair<string, string>(moduleType, portName);
        }

        /// <summary>
        /// What no DTM module provides: the parent EtherNet/IP channel, the simulated gateway's CIP
        /// server (alias "FDT2CIPPort"), and the frame services.
        /// </summary>
        private object BindOutside(ServiceRequirement requirement, IAbstractClient client, out string provider)
        {
            if (requirement.ModuleType == "t_DtmBusinessObject" && requirement.PortName == "PORT_PARENTCOMMUNICATION")
            {
                provider = "frame: parent EtherNet/IP channel";
                ParentChannel.Client = (ITransactionManagementClient)client;
                return ParentChannel;
            }
            if (requirement.Alias == "FDT2CIPPort")
            {
                provider = "frame: simulated gateway's CIP server";
                return new GatewayCipServer(Gateway, Dispatcher)
                {
                    Client = client as ITransactionManagementClient,
                    ScanningClient = client as IScanningClient
                };
            }
            provider = "frame services";
            return Services.GetService(requirement.Service, client);
        }

        /// <summary>
        /// The frame as a user of a port the DTM provides (e.g. a child DTM using the device model's
        /// ChildCommunicationPort): the port's server for serviceType, bound to client.
        /// </summary>
        public object ConnectToPort(string moduleType, string portName, Type serviceType, object client)
        {
            AbstractPort port = Builder.FindPort(moduleType, portName);
            if (port == null)
            {
                throw new InvalidOperationException("module " + moduleType + " has no port " + portName);
            }
            return ModuleBuilder.Connect(port, serviceType, client);
        }

        #endregion

        #region commands

        /// <summary>
        /// Runs one command line on the frame's thread, then the message loop until the DTM is idle;
        /// an unknown command is answered with the usage line.
        /// </summary>
        public void Execute(string line)
        {
            string[] words = (line ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || Stopped)
            {
                return;
            }
            FrameCommands.Command command = FrameCommands.Find(words[0]);
            if (command == null)
            {
                Print(FrameCommands.Usage);
                return;
            }
            try
            {
                command.Run(this, words.Skip(1).ToArray());
            }
            catch (Exception e)
            {
                PrintError(words[0], e);
            }
            RunUntilIdle();
        }

        #endregion
    }
}
