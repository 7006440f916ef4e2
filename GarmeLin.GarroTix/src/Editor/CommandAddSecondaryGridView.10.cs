/*
 * Adds a secondary grid view to a pattern element. Exec picks the web form generator from the root
 * element's "webFormDefaults" property and shows a layout selection dialog for that generator. If
 * the user confirms, it passes the chosen layout to PatternDynamicLayoutHelper.AddSecondaryView.
 * Query hides the command once the target element already holds a "LayoutContent" child. Both
 * methods resolve the target the same way, using the parent when invoked on an "Attributes"
 * element.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Actions;
using Artech.Architecture.UI.Framework.BaseClasses;
using Artech.Architecture.UI.Framework.UIServices;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.MasterPages;
using Artech.Template.Base.Helpers;
using Artech.Template.Base.Helpers.WorkWithWeb;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Template.Base.Bridges;
using Artech.Architecture.UI.Framework.Selectors;
using Artech.Template.Base.Objects;
using Artech.Packages.Patterns.Editor.UI;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.UI;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddSecondaryGridView : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return LanviRa.Resources.Messages.CmdAddSecondaryGridView;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement secondaryView = null;
            DynamicLayoutDefinition dynamicLayout = null;

            SelectGridRenderDialog form = null;

            // The loop body runs at most once because every path ends in break. It serves only as
            // a structured exit when the dialog is cancelled.
            while (true)
            {
                // Determine the web form generator.
                //
                WebFormGenerators_Enum generatorType;

                // Only the exact string "Responsive Web Design" selects the responsive generator.
                // Any other value, including a missing one, falls back to classic design.
                if (((PropertiesObject)BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") ==
                    "Responsive Web Design")
                {
                    generatorType = WebFormGenerators_Enum.ResponsiveWebDesign;
                }
                else
                {
                    generatorType = WebFormGenerators_Enum.ClassicWebDesign;
                }

                // Show the form to select the layout for the secondary view.
                //
                form = new SelectGridRenderDialog(BaseElement.Instance.Model, generatorType, false, false, true);

                // A result other than OK leaves the instance unchanged.
                if (form.ShowDialog() != DialogResult.OK)
                    break;

                dynamicLayout = form.SelectedLayout;

                // Add the secondary view
                if (BaseElement.Type == "Attributes")
                {
                    secondaryView = this.BaseElement.Parent;
                }
                else
                {
                    secondaryView = this.BaseElement;
                }

                PatternDynamicLayoutHelper.AddSecondaryView(secondaryView, dynamicLayout.DynamicLayoutObject);

                break;
            }
        }

        /// <summary>
        /// Hides the command rather than disabling it once the container already has a
        /// "LayoutContent" child. In every other case it is enabled.
        /// </summary>
        public override void Query(CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            // We only add one secondary grid view.
            //
            PatternInstanceElement container = (this.BaseElement.Type == "Attributes") ? this.BaseElement.Parent : this.BaseElement;

            if (container.Children.Any(c => c.Type == "LayoutContent"))
            {
                status.State = CommandState.Invisible;
            }
            else
            {
                status.State = CommandState.Enabled;
            }
        }
    }
}
