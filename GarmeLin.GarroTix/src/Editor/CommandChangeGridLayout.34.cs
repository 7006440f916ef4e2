/*
 * Switches a pattern grid element between a basic render bound to a dynamic layout and a
 * runtime-control render that lists attributes, depending on the choice made in
 * SelectGridRenderDialog. Exec works out the web form generator from the root element's
 * webFormDefaults property and passes it to the dialog, and it changes nothing unless the dialog
 * returns OK. The basic render works on the element in place or on a new layoutContent sibling.
 * The runtime-control render rebuilds the element as an attributes list taken from the related
 * transaction.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Events.Core;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System.Linq;
namespace GarmeLin.GarroTix.Editor
{
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        /// <summary>
        /// Comand text into object explorer
        /// </summary>
        public override string Text => Messages.CmdChangeGridLayout;

        public override void Exec(CommandData cmdData)
        {
			string defaultWebFormGenerator = this.BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults");
			// Only the exact value "Responsive Web Design" selects ResponsiveWebDesign; any other
			// value, including null, falls back to Legacy.
			WebFormGenerators_Enum e = (defaultWebFormGenerator == "Responsive Web Design") ? WebFormGenerators_Enum.ResponsiveWebDesign : WebFormGenerators_Enum.Legacy;

			SelectGridRenderDialog dialog = new SelectGridRenderDialog(this.BaseElement.Instance.Model, e,false,true,true);

			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				GridRenderEnum gridRender = dialog.GridRenderEnum;
				DynamicLayoutDefinition dynamicLayout = dialog.SelectedLayout;
				PatternInstanceElement grid = null;

                // A render of Basic when the element is of neither type leaves grid null before it
                // is bound.
                if (gridRender == GridRenderEnum.Basic)
                {
                    if (this.BaseElement.Type == "Attributes")
                    {
                        // Replace the attributes element with a layout content element
                        var parent = this.BaseElement.Parent;
                        parent.Children.Remove(this.BaseElement);

                        // The old element is removed before its replacement is added, so the
                        // parent keeps a single grid child for this part.
                        grid = parent.Children.AddNewElement("layoutContent");
                
                    }
                    else if (this.BaseElement.Type == "LayoutContent")
                    {
                        grid = this.BaseElement;
                        grid.Attributes["dynamicLayoutReference"] = dynamicLayout.DynamicLayoutObject;
                        grid.Attributes["lastDynamicLayoutStructureVersionNumber"] = -1;
                        PatternDynamicLayoutHelper.UpdateLayoutContent(grid);
                    }
                    // Reached from both branches, so a reused layoutContent element goes through
                    // this binding again with the same values, and a new element is bound here for
                    // the first time.
                    grid.Attributes["dynamicLayoutReference"] = dynamicLayout.DynamicLayoutObject;
                    grid.Attributes["lastDynamicLayoutStructureVersionNumber"] = -1;
                     PatternDynamicLayoutHelper.UpdateLayoutContent(grid);


                }
                else if (gridRender == GridRenderEnum.RuntimeControl)
                {
                    // Only a layoutContent element is converted; an element that is already
                    // attributes is left unchanged.
                    if (this.BaseElement.Type == "LayoutContent")
                    {
                        // Replace the layout content element with an attributes element
                        var parent = this.BaseElement.Parent;
                        parent.Children.Remove(this.BaseElement);

                        var attributes = parent.Children.AddNewElement("attributes");

                        var tx = ESResolversHelper.FindRelatedTransaction(parent);

                        var attributesStructure = tx.Structure.Root;

                        // If any description attribute exists, only description attributes get the
                        // two flags set to true.
                        bool hasDescriptionAtts = attributesStructure.Attributes.Any(att => att.IsDescriptionAttribute);

                        // Without description attributes, this flag makes only the first attribute
                        // true, since it is cleared at the end of the first pass.
                        bool visibleInExtraSmall = true;

                        foreach (var att in attributesStructure.Attributes)
                        {

                            var newAtt = attributes.Children.AddNewElement("attribute");
                            newAtt.Attributes["attribute"] = att.Attribute;
                            // Example: for Id, Name (description) and Date, only Name gets true;
                            // if none of them is a description attribute, only Id gets true.
                            newAtt.Attributes["AllowRuntimeColumnSelection"] = (hasDescriptionAtts ? att.IsDescriptionAttribute : visibleInExtraSmall);
                            newAtt.Attributes["showInExtraSmall"] = (hasDescriptionAtts ? att.IsDescriptionAttribute : visibleInExtraSmall);


                            visibleInExtraSmall = false;

                        }
                    }

                }

			} 
		}
  }
}
