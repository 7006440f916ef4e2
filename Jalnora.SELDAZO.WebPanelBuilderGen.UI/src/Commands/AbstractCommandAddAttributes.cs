/*
 * Runs the add-attributes command as a chain of modal dialogs: pick one object of the source kind,
 * pick a render layout, and for transactions choose attributes or variables. The choices then go
 * to InstanceNodeCreationService.GenerateAttributesStructure. Subclasses supply the source kind,
 * icon, text, object filter and default field type, and the base field type is Attribute. A local
 * flag tracks whether every step was confirmed, and cancelling any dialog clears it so nothing is
 * generated.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.BasedOnTemplateWizard;
using System.Windows.Forms;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	public abstract class AbstractCommandAddAttributes : IBaseDesignerNodeCommand
	{
		public abstract string Image
		{
			get;
		}

		public abstract string Text
		{
			get;
		}

		protected abstract Datasource_Enum SelectedDatasource
		{
			get;
		}

		protected virtual GridFieldsType GridFieldsType
		{
			get
			{
				return GridFieldsType.Attribute;
			}
		}

		protected virtual bool ObjectFilter(IKBObject kbObject)
		{
			return true;
		}

		public virtual bool IsAvailableForNode(BaseDesignerNode node)
		{
			return true;
		}

		public string Category
		{
			get
			{
				return "AttributesGeneration";
			}
		}

		/// <summary>
		/// Stops before any dialog is shown when CommandHelpers.CheckResourcesVersion rejects the
		/// designer's model.
		/// </summary>
		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			if (!CommandHelpers.CheckResourcesVersion(node.FormDesignerPart.Model))
			{
				return;
			}
			DynamicLayoutDefinition dynamicLayout = null;
			SelectObjectDialog selectObjectDialog = new SelectObjectDialog();
			SelectObjectOptions selectObjectOptions = new SelectObjectOptions
			{
				MultipleSelection = false
			};
			// The descriptor comes from the grid command's mapping, so BusinessComponent sources
			// also browse transactions and ObjectFilter narrows them.
			selectObjectOptions.ObjectTypes.Add(AbstractCommandAddGrid.GetSelectedKBObjectDescriptor(this.SelectedDatasource));
			selectObjectOptions.Filters.Add(ObjectFilter);
			selectObjectDialog.CreateDialog(selectObjectOptions);
			selectObjectDialog.ShowDialog();
			KBObject selectedSource = null;
			if (selectObjectDialog.DialogResult == DialogResult.OK)
			{
				selectedSource = selectObjectDialog.SelectedObject;
			}
			bool flag = selectedSource != null;
			bool useStandardAttributes = true;
			if (flag)
			{
				SelectAttributesRenderDialog selectAttributesRenderDialog = new SelectAttributesRenderDialog(node.FormDesignerPart.Model, (node.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator);
				selectAttributesRenderDialog.ShowDialog();
				if (selectAttributesRenderDialog.DialogResult == DialogResult.OK)
				{
					useStandardAttributes = selectAttributesRenderDialog.UseStandardAttributes;
					dynamicLayout = selectAttributesRenderDialog.SelectedLayout;
				}
				else
				{
					flag = false;
				}
			}
			// Computed even when nothing was selected; only the later flag checks keep a null
			// source from reaching generation.
			Datasource_Enum dataSourceEnum = PELRETECPredefinedOptionGenerator.GetDataSourceEnum(selectedSource, this.GridFieldsType);
			GridFieldsType gridFieldsType = this.GridFieldsType;
			if (flag && dataSourceEnum == Datasource_Enum.Transaction)
			{
				SelectGridFieldControl selectGridFieldControl = new SelectGridFieldControl();
				selectGridFieldControl.ShowDialog();
				if (selectGridFieldControl.DialogResult == DialogResult.OK)
				{
					// Example: unchecking UseAttributes on a transaction source makes the field
					// type Variable, whatever the subclass default was.
					gridFieldsType = ((!selectGridFieldControl.UseAttributes) ? GridFieldsType.Variable : GridFieldsType.Attribute);
				}
				else
				{
					flag = false;
				}
			}
			if (flag)
			{
				InstanceNodeCreationService.GenerateAttributesStructure(node, dataSourceEnum, selectedSource, gridFieldsType, useStandardAttributes, dynamicLayout);
			}
		}
	}
}
