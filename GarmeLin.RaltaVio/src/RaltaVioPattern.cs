/*
 * Connects the pattern to the pattern engine: each factory override returns a new instance of the
 * class that builds, generates, validates, version-adapts or edits instances and settings, or
 * supplies custom types and properties. Id comes from the Prompt entry of K2BPattern. Initialize
 * also binds the responsive sizes type to its UI type editor.
 */
using System;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;


namespace GarmeLin.RaltaVio
{
    public class RaltaVioPattern : PatternImplementation
    {
        #region Overriden Methods

        /// <summary>
        /// Definition is looked up by this Guid, not by the RaltaVio name that RaltaVioObject uses.
        /// </summary>
        public static Guid Id { get { return Jalnora.SELDAZO.Common.K2BPattern.Prompt.Guid; } }
        public static Artech.Packages.Patterns.PatternDefinition Definition
        {
            get
            {
                // Returns whatever the engine yields, with no null check and no caching.
                return PatternEngine.GetPatternDefinition(Id);
            }
        }

        public override Artech.Packages.Patterns.Custom.IPatternBuildProcess GetBuildProcess()
        {
            return new RaltaVioBuildProcess();
        }

        public override Artech.Packages.Patterns.Custom.IDefaultInstanceGenerator GetInstanceGenerator()
        {
            return new RaltaVioInstanceGenerator();
        }

        /// <summary>
        /// Validates pattern instances; GetSettingsValidator below validates the pattern's settings
        /// instead.
        /// </summary>
        public override Artech.Packages.Patterns.Custom.IPatternValidator GetInstanceValidator()
        {
            return new RaltaVioInstancerValidator();
        }

        public override Artech.Packages.Patterns.Custom.IPatternValidator GetSettingsValidator()
        {
            return new RaltaVioSettingsValidator();
        }

        public override Artech.Packages.Patterns.Custom.IPatternCustomTypeSupport GetCustomTypeSupport()
        {
            return new RaltaVioPatternCustomTypeSupport();
        }
        public override void Initialize()
        {
            base.Initialize();
            // Registers RaltaVioResponsiveSizesUITypeEditor as the UI editor for properties of
            // type RaltaVioResponsiveSizes.
            Artech.Common.Properties.DescriptionProvider.AddUITypeEditor<GarmeLin.SELDAZO.Common.CommonElements.RaltaVioResponsiveSizes, GarmeLin.RaltaVio.Editor.RaltaVioResponsiveSizesUITypeEditor>();
        }

        public override Artech.Packages.Patterns.Custom.IPatternVersionAdapter GetInstanceVersionAdapter()
        {
            return new RaltaVioVersionAdapter();
        }

        public override Artech.Packages.Patterns.Custom.IPatternVersionAdapter GetSettingsVersionAdapter()
        {
            return new RaltaVioSettingsVersionAdapter();
        }

        public override Artech.Packages.Patterns.Custom.IPatternCustomProperties GetCustomProperties()
        {
            return new RaltaVioCustomProperties();
        }

        public override Artech.Packages.Patterns.Custom.IPatternEditorHelper GetInstanceEditorHelper()
        {
            return new GarmeLin.RaltaVio.Editor.RaltaVioEditorHelper();
        }

        #endregion
    }
}
