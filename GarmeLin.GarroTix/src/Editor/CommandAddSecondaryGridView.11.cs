/*
 * Adds a "layoutContent" child coded "SecondaryGridView" to a pattern instance element, bound to a
 * dynamic layout the user picks in a grid render dialog. Exec and Query resolve the target the
 * same way: when the base element's type is "Attributes", its parent is used instead. Query hides
 * the command when the target already has a child whose type is "LayoutContent" and enables it
 * otherwise.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Services;
using Artech.Architecture.UI.Framework.Packages;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddSecondaryGridView : PatternEditorCommand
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
			PatternInstanceElement element;
			if (this.BaseElement.Type == "Attributes")
				element = BaseElement.Parent as PatternInstanceElement;
			else
				element = BaseElement as PatternInstanceElement;

			DynamicLayoutDefinition dynLayoutDef;

			PropertiesObject properties = BaseElement.Instance.PatternPart.RootElement.Attributes;
			String webFormDefaults = properties.GetPropertyValue<String>("webFormDefaults");
			// Only the exact text "Responsive Web Design" maps to enum value 0; any other value,
			// including null, gives 1, which the dialog receives as its default render option.
			WebFormGenerators_Enum defaultRenderAs = (WebFormGenerators_Enum)(webFormDefaults == "Responsive Web Design" ? 0 : 1);
			SelectGridRenderDialog dlg = new SelectGridRenderDialog((BaseElement.Instance as KBObject).Model, defaultRenderAs, false, false, true);
			// Cancelling or closing the dialog returns before any child is added, leaving the
			// instance unchanged.
			if (dlg.ShowDialog() != DialogResult.OK)
				return;
			dynLayoutDef = (dlg.SelectedLayout as DynamicLayoutDefinition);

			var layoutContent = element.Children.AddNewElement("layoutContent");
			layoutContent.Attributes.SetPropertyValue("code", "SecondaryGridView");
			layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dynLayoutDef.DynamicLayoutObject);
			layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
			// The helper runs only after the code, layout reference and version number are set on
			// the new element.
			PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement element;
			if (this.BaseElement.Type == "Attributes")
				element = this.BaseElement.Parent as PatternInstanceElement;
			else
				element = this.BaseElement as PatternInstanceElement;

			if (element.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Invisible;
				return;
			}
			status.State = CommandState.Enabled;
		}
	}
}
