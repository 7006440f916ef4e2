// The pattern's entry point; it hands the pattern engine this
// part's own build process, validator, settings version adapter and editor helper.
using System;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Helpers;
using SELDAZO.Patterns.FendaVio.Editor;

namespace SELDAZO.Patterns.FendaVio
{
    /// <summary>
    /// Entry point that hands the pattern engine the factory for each service.
    /// </summary>
    public class FendaVioMakerPattern : PatternImplementation
    {
        public static Guid Id { get { return LanviRaPatternsConstants.PatternsGuids.FendaVioMakerGUID; } }
        public static Artech.Packages.Patterns.PatternDefinition Definition
        {
            get
            {
                return PatternEngine.GetPatternDefinition(Id);
            }
        }

        public override IPatternBuildProcess GetBuildProcess()
        {
            return new FendaVioMakerBuildProcess();
        }

        public override IPatternValidator GetInstanceValidator()
        {
            return new FendaVioMakerValidator();
        }

        public override IPatternVersionAdapter GetSettingsVersionAdapter()
        {
            return new FendaVioSettingsVersionAdapter();
        }

        public override IPatternEditorHelper GetInstanceEditorHelper()
        {
            return new FendaVioEditorHelper();
        }
    }
}
