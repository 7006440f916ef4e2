/*
 * Lets the user pick a grid render mode in a dialog and rewrites the selected pattern instance
 * element to match. Choosing a dynamic layout leaves a layoutContent element that points at the
 * chosen layout. Choosing the basic responsive table replaces a LayoutContent element with an
 * attributes element filled from the related transaction. Any dialog result other than OK leaves
 * the instance unchanged.
 */
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using GarmeLin.Common;
using GarmeLin.Common.Configuration;
using GarmeLin.SELDAZO.Common.Commands;
using GarmeLin.SELDAZO.Common.ReferenceCommand;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Constants;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdChangeGridLayout;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			// The generator passed to the dialog depends on the root instance element's
			// webFormDefaults property. The exact string "Responsive Web Design" selects
			// AngularJS, and any other value, including a missing one, selects WorkWithPlus.
			SelectGridRenderDialog selGrid = new SelectGridRenderDialog(this.BaseElement.Instance.Model,
				((((PatternBasePart)this.BaseElement.Instance.PatternPart).RootElement as PatternInstanceElement).Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design") ? Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.AngularJS : Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WorkWithPlus,
				false);
			selGrid.ShowDialog();
			if (selGrid.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				DynamicLayoutDefinition selectedLayout = selGrid.SelectedLayout;
				GridRenderEnum grid = selGrid.GridRenderEnum;

				//Changes from Basic Grid (TableResponsive) to Dynamic Layout (DynamicLayout)
				if (grid == GridRenderEnum.DynamicLayout)
				{
					PatternInstanceElement layoutContent = null;
					if (this.BaseElement.Type == "LayoutContent")
					{
						layoutContent = (PatternInstanceElement)this.BaseElement;
						layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);
						layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
						PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
					}
					else if (this.BaseElement.Type == "Attributes")
					{
						PatternInstanceElement parent = this.BaseElement.Parent;
						// An attributes element is swapped for a new layoutContent child under the
						// same parent. The lines after this block then point that child at the
						// selected layout.
						parent.Children.Remove((PatternInstanceElement)this.BaseElement);
						layoutContent = parent.Children.AddNewElement("layoutContent");
					}

					// These steps apply to whichever element the branch above produced, so a newly
					// added layoutContent gets the same reference and version number as one that
					// was retargeted in place.
					layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);
					layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
				}
				//Changes from Dynamic Layout (DynamicLayout) to Basic Grid (TableResponsive)
				else if (grid == GridRenderEnum.TableResponsive)
				{
					if (this.BaseElement.Type == "LayoutContent")
					{
						var parent = this.BaseElement.Parent;
						// The layoutContent element is removed, and an empty attributes element is
						// added under the same parent and filled below.
						parent.Children.Remove((PatternInstanceElement)this.BaseElement);
						var attributes = parent.Children.AddNewElement("attributes");

						// Columns come only from the root level of the transaction related to the
						// parent, so attributes of nested levels are not added.
						TransactionLevel level = ResolversHelper.FindRelatedTransaction(parent).Structure.Root;
						bool hasDescriptionAttributes = level.Attributes.Any(att => att.IsDescriptionAttribute);
						bool isFirstAttribute = true;

						foreach (TransactionAttribute att in level.Attributes)
						{
							var attributeItem = attributes.Children.AddNewElement("attribute");
							// If any description attribute exists, only description attributes are
							// visible; otherwise only the first attribute is. For example,
							// attributes A, B and C with only B a description attribute give
							// false, true, false; with no description attribute they give true,
							// false, false.
							bool visible = hasDescriptionAttributes ? att.IsDescriptionAttribute : isFirstAttribute;
							attributeItem.Attributes.SetPropertyValue("attribute", att.Attribute);
							attributeItem.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", visible);
							attributeItem.Attributes.SetPropertyValue("showInExtraSmall", visible);

							isFirstAttribute = false;
						}
					}
				}
			}
		}
	}
}
