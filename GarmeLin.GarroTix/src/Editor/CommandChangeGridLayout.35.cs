/*
 * Lets the user switch a pattern instance element between a dynamic layout and a plain attribute
 * grid. A render dialog, seeded with a generator chosen from the root element's web form defaults,
 * picks the target. On OK, a dynamic layout choice points a layoutContent element at the selected
 * layout object, swapping an attributes element for a new layoutContent if needed. A grid choice
 * replaces a LayoutContent element with an attributes element filled from the root level of the
 * related transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Patterns.Editing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Objects.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Patterns;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => Resources.Messages.CmdChangeGridLayout;

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			PatternInstanceElement instanceElement = BaseElement;

			string webFormDefaults = ((PropertiesObject)instanceElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults");
			// Only that exact string selects AbstractLayout. Any other value, including null,
			// selects HTML.
			WebFormGenerators_Enum generator = webFormDefaults == "Responsive Web Design" ? WebFormGenerators_Enum.AbstractLayout : WebFormGenerators_Enum.HTML;

			SelectGridRenderDialog dialog = new SelectGridRenderDialog(
				(KBModel)instanceElement.Instance.Model,
				generator,
				false,
				true,
				true
				);
			dialog.ShowDialog();
			// Closing or cancelling the dialog returns before any element is touched, so the
			// instance stays unchanged.
			if (dialog.DialogResult != DialogResult.OK)
				return;

			// The cast assumes the dialog's selection is a DynamicLayoutDefinition; it is only
			// dereferenced in the DynamicLayout branch.
			DynamicLayoutDefinition dynamicLayout = (DynamicLayoutDefinition)dialog.SelectedLayout;
			GridRenderEnum gridRender = dialog.GridRenderEnum;

			if (gridRender == GridRenderEnum.DynamicLayout)
			{
				PatternInstanceElement layoutContent = null;
				if (instanceElement.Type == "LayoutContent")
				{
					layoutContent = instanceElement;
					layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
					layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
				}
				else if (instanceElement.Type == "Attributes")
				{
					PatternInstanceElement parent = instanceElement.Parent;
					// The old attributes element is removed before a layoutContent child is added
					// to the same parent, so the two never sit side by side.
					parent.Children.Remove(instanceElement);
					layoutContent = parent.Children.AddNewElement("layoutContent");
				}
				// Both branches meet here, so a LayoutContent element gets the same reference,
				// version reset and update applied again after the ones above.
				layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
				layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
			}
			else if (gridRender == GridRenderEnum.Grid && instanceElement.Type == "LayoutContent")
			{
				PatternInstanceElement parent = instanceElement.Parent;
				parent.Children.Remove(instanceElement);
				// Grid is handled only when starting from a LayoutContent element; for other
				// element types this choice changes nothing.
				PatternInstanceElement attributesElement = parent.Children.AddNewElement("attributes");

				// The transaction is resolved from the parent, because the original element has
				// already been detached.
				Transaction transaction = ESResolversHelper.FindRelatedTransaction(parent);
				TransactionLevel rootLevel = transaction.Structure.Root;
				// Decides the visibility rule for the loop below: show description attributes if
				// any exist, otherwise show only the first attribute.
				bool hasDescription = rootLevel.Attributes.Any(att => att.IsDescriptionAttribute);
				bool isFirst = true;
				foreach (TransactionAttribute trnAttribute in rootLevel.Attributes)
				{
					PatternInstanceElement attributeElement = attributesElement.Children.AddNewElement("attribute");
					// With root attributes A, B and C, where B is the description, only B is
					// visible. With no description attribute, only A is visible. An empty root
					// level leaves the attributes element without children.
					bool visible = hasDescription ? trnAttribute.IsDescriptionAttribute : isFirst;
					attributeElement.Attributes.SetPropertyValue("attribute", trnAttribute.Attribute);
					attributeElement.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", visible);
					attributeElement.Attributes.SetPropertyValue("showInExtraSmall", visible);
					// Cleared after the first pass, so only the first attribute can take the
					// fallback visibility.
					isFirst = false;
				}
			}
		}
	}
}
