/*
 * Supplies the data and entry point for the master page step's HTML template. Html clears
 * GenerationEnvironment before each TransformText call, so every read renders fresh markup.
 * MasterPages exposes the theme's actual master pages to the template.
 */
using Artech.Genexus.Common.Objects;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.Wizard;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class MasterPagesPageHtml : IPage
    {
        /// <summary>
        /// SelectMasterPage raises this event with the serialized option list.
        /// </summary>
        internal const string OptionsChangedEventName = "elements";

        private readonly MasterPagesPage MasterPagesPage;

        public Page Page => MasterPagesPage;

        public MasterPagesPageHtml(MasterPagesPage masterPagesPage) => MasterPagesPage = masterPagesPage;

        public string Html
        {
            get
            {
                // Without this reset, each read would append to the previous output.
                GenerationEnvironment = null;
                return TransformText();
            }
        }

        public const string SelectedMasterPageCtlId = "selectedMasterPage";

        public List<ObjectHeader> MasterPages => Page.Result.DscTheme.ActualMasterPages;
    }
}
