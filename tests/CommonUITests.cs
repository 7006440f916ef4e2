// Part 004 (the common UI package): its commands, run by name as the start runs them, through the package the start
// creates.
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Xunit;

namespace Tests
{
    public class CommonUITests
    {
        // "command StartLanviRa" at the start runs in the package's command target and turns the tool on in the open model;
        // StopLanviRa, dispatched afterwards, turns it off.
        [Fact]
        public void StartAndStop_SetTheToolStatusOfTheModel()
        {
            string output = StartDomain.Run(null, "", typeof(StopAfterStart), out _, "command", "StartLanviRa");
            Assert.Contains("Created and initialized package LanviRaCommonUI", output);
            Assert.Contains("Ran StartLanviRa", output);
            Assert.Contains("started Active, stopped Inactive", output);
        }

        // The licence manager is the licence library's own program; the licence stand-in has none, so the command is refused.
        // A reapply whose build program (msbuild) is missing fails as a command, and the start goes on.
        [Fact]
        public void LicenceManagerAndReapply_WithoutTheirProgram_AreNotRun()
        {
            Assert.Contains("LanviRaLicenceManager was not run", StartDomain.Run(null, "", out _, "command", "LanviRaLicenceManager"));
            Assert.Contains("ReapplyLanviRa was not run", StartDomain.Run(null, "", out _, "command", "ReapplyLanviRa"));
        }

        /// <summary>Run in the start's domain after the start: the tool's status, then StopLanviRa through the command targets.</summary>
        public static class StopAfterStart
        {
            public static string Run()
            {
                KBModel model = UIServices.KB.CurrentModel;
                LanviRaStatus started = LanviRaInstallationStatusProperty.Instance.GetValue(model);
                AbstractPackageUI.Exec(new CommandKey(new Guid("EAC2F8AA-8590-11E2-9EA1-176D6188709B"), "StopLanviRa"), new CommandData(), null);
                return $"started {started}, stopped {LanviRaInstallationStatusProperty.Instance.GetValue(model)}";
            }
        }
    }
}
