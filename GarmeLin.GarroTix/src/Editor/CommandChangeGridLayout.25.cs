/*
 * Two pattern editor commands act on pattern instance elements. The first shows a dialog for
 * choosing how a grid renders. It then swaps the selected element between an attribute list and a
 * layout content element bound to a dynamic layout object. Going back to columns, it rebuilds the
 * attribute list from the root level of the related transaction. The second opens the object held
 * in the element's dynamicLayout property.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Analyzers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects.Properties;
using GarmeLin.K2B.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix.Editor
	{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Resources.Messages.CmdChangeGridLayout;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			bool update = true;
			GridRenderEnum grid = GridRenderEnum.Column;
			DynamicLayoutDefinition dlayout = null;

			// The generator passed to the dialog is responsive only when the root element's
			// webFormDefaults is exactly "Responsive Web Design", otherwise basic; the last flag
			// but one is true when the element is an attribute list or its parent has no attribute
			// list child.
			SelectGridRenderDialog dlg = new SelectGridRenderDialog(this.BaseElement.Instance.Model, this.BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.DotNetBsResponsive : WebFormGenerators_Enum.DotNetBsBasic,
				false, this.BaseElement.Type == "Attributes" || ((PatternInstanceElement)this.BaseElement.Parent).Children.All(c => c.Type != "Attributes"), true);
			dlg.ShowDialog();
			if (dlg.DialogResult == DialogResult.OK)
			{
				update = true;
				dlayout = (DynamicLayoutDefinition)dlg.SelectedLayout;
				grid = dlg.GridRenderEnum;
			}
			else
			{
				update = false;
			}

			// Closing the dialog with anything but OK leaves the instance untouched.
			if (!update)
			{
				return;
			}

			//Lo pasa de render column a grid
			if (grid == GridRenderEnum.DynamicLayout)
			{
				// Query enables the command only on LayoutContent and Attributes elements, so one
				// of the branches below assigns this before its properties are set.
				PatternInstanceElement elemLayoutContent = null;
				if (this.BaseElement.Type == "LayoutContent")
				{
					elemLayoutContent = this.BaseElement;
					elemLayoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dlayout.DynamicLayoutObject);
					elemLayoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(elemLayoutContent);
				}
				else if (this.BaseElement.Type == "Attributes")
				{
					// The attribute list is removed and a new layoutContent child is added to the
					// same parent in its place.
					PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
					parent.Children.Remove(this.BaseElement);
					elemLayoutContent = (PatternInstanceElement)parent.Children.AddNewElement("layoutContent");
				}
				elemLayoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dlayout.DynamicLayoutObject);
				elemLayoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(elemLayoutContent);
			}
			//Lo pasa de grid a column 
			else if (grid == GridRenderEnum.Column && this.BaseElement.Type == "LayoutContent")
			{
				PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
				parent.Children.Remove(this.BaseElement);
				PatternInstanceElement elemAttributes = (PatternInstanceElement)parent.Children.AddNewElement("attributes");
				// The attributes are taken from the root level of the transaction found for the
				// parent, one attribute child per transaction attribute, in order.
				TransactionLevel level = ESResolversHelper.FindRelatedTransaction(parent).Structure.Root;
				bool hasDescription = level.Attributes.Any(att => att.IsDescriptionAttribute);
				bool first = true;
				foreach (TransactionAttribute att in level.Attributes)
				{
					PatternInstanceElement elemAttribute = (PatternInstanceElement)elemAttributes.Children.AddNewElement("attribute");
					// If any attribute is a description attribute, both flags follow
					// IsDescriptionAttribute; otherwise only the first attribute gets true, so for
					// A, B, C with none marked, A is true and B and C false.
					bool isDescription = hasDescription ? att.IsDescriptionAttribute : first;
					bool isDescriptionSelectionRuntime = hasDescription ? att.IsDescriptionAttribute : first;
					elemAttribute.Attributes.SetPropertyValue("attribute", att.Attribute);
					elemAttribute.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", isDescriptionSelectionRuntime);
					elemAttribute.Attributes.SetPropertyValue("showInExtraSmall", isDescription);
					first = false;
				}
			}
		}

		/// <summary>
		/// Enabled on a layout content element, or on an attribute list whose parent holds no layout content element.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The parent is read before the type check; it is only used when the element is an
			// attribute list.
			PatternInstanceElement elemDynamicLayout = (PatternInstanceElement)this.BaseElement.Parent;
			if (this.BaseElement.Type != "Attributes" && this.BaseElement.Type != "LayoutContent")
			{
				status.State = CommandState.Disabled;
				return;
			}
			// An attribute list whose parent already holds a layout content element is disabled.
			if (this.BaseElement.Type == "Attributes" && elemDynamicLayout.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Disabled;
				return;
			}

			status.State = CommandState.Enabled;
		}
	}
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Resources.Messages.CmdOpenDynamicLayout;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			// The object stored in dynamicLayout is opened with default document options.
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
