/*
 * Starts a frame and checks that its first three modules are the parameter adapter, the device
 * model and the CIP-based adapter, in that order. Each must have a main port, more than one port,
 * and every port initialised and active. The frame is then stopped and the shutdown message is
 * checked.
 */
using System;
using System.IO;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using FdtFrame;
using Xunit;

namespace Dtm.Tests
{
    public class FrameStartTests
    {
        [Fact]
        public void StartBringsEveryModuleToInitialisedAndActivePorts()
        {
            StringWriter output = new StringWriter();
            Frame frame = Frame.Start(Frame.DefaultSettingsFile, Path.Combine(AppContext.BaseDirectory, "devices.txt"), output);
            try
            {
                Assert.Equal(new[] { Frame.ParameterAdapterModule, Frame.DeviceModelModule, Frame.CIPBasedAdapterModule },
                    new[] { frame.Builder.Modules[0].ModuleType, frame.Builder.Modules[1].ModuleType, frame.Builder.Modules[2].ModuleType });
                foreach (DeviceApplicationModule module in frame.Builder.Modules)
                {
                    Assert.NotNull(module.MainPort);
                    Assert.True(module.Ports.Count > 1, module.ModuleType + " has no dynamic ports");
                    foreach (AbstractPort port in module.Ports)
                    {
                        // The whole output so far is added to the failure message to show why a
                        // port did not come up.
                        Assert.True(frame.Builder.IsInitialized(port), ModuleBuilder.Name(port) + " is not initialised\n" + output);
                        Assert.True(frame.Builder.IsActive(port), ModuleBuilder.Name(port) + " is not active\n" + output);
                    }
                }
            }
            finally
            {
                frame.Stop();
            }
            // Checked after the finally block, so the text written by Stop is already there.
            Assert.Contains("modules deactivated and disposed", output.ToString());
        }
    }
}
