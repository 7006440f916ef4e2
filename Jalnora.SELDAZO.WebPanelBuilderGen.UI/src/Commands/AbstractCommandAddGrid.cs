/*
 * Runs the add-grid command as a sequence of modal dialogs: choose one object of the subclass's
 * source kind, choose a grid render and optional dynamic layout, and for transaction sources
 * choose attributes or variables. InstanceNodeCreationService.GenerateGridStructure is called with
 * the collected choices only when every dialog is confirmed. Subclasses set the icon, text, source
 * kind, object filter and default field type, which is Variable here. The static descriptor
 * mapping is shared with the attribute commands, so both browse the same object kinds.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Dialogs;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LanviRa.Resources;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.BasedOnTemplateWizard;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	internal abstract class AbstractCommandAddGrid : IBaseDesignerNodeCommand
	{
		public abstract string Image
		{
			get;
		}

		public abstract string Text
		{
			get;
		}

		protected virtual GridFieldsType GridFieldsType
		{
			get
			{
				return GridFieldsType.Variable;
			}
		}

		protected abstract Datasource_Enum SelectedDatasource
		{
			get;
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
				return "GridGeneration";
			}
		}

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
			// Nothing is shown when the resources version check on the model fails.
			if (!CommandHelpers.CheckResourcesVersion(node.FormDesignerPart.Model))
			{
				return;
			}
			else
			{
				// Default render, replaced only when the render dialog returns OK.
				GridRenderEnum renderEnum = GridRenderEnum.Grid;
				SelectObjectOptions selectObjectOptions = new SelectObjectOptions
				{
					MultipleSelection = false
				};
				selectObjectOptions.ObjectTypes.Add(AbstractCommandAddGrid.GetSelectedKBObjectDescriptor(this.SelectedDatasource));
				selectObjectOptions.Filters.Add(ObjectFilter);
				SelectObjectDialog selectObjectDialog = new SelectObjectDialog();
				selectObjectDialog.CreateDialog(selectObjectOptions);
				selectObjectDialog.ShowDialog();
				KBObject selectedSource = null;
				if (selectObjectDialog.DialogResult == DialogResult.OK)
				{
					selectedSource = selectObjectDialog.SelectedObject;
				}
				// Cancelling or closing the object dialog leaves the source null, which clears the
				// flag and skips every later dialog.
				bool flag = selectedSource != null;
				DynamicLayoutDefinition dynamicLayout = null;
				if (flag)
				{
					// Hard cast: a root element that is not a WebFormNode throws
					// InvalidCastException here.
					WebFormGenerators_Enum webFormGenerator = ((WebFormNode)node.FormDesignerPart.RootElement).WebFormGenerator;
					SelectGridRenderDialog selectGridRenderDialog = new SelectGridRenderDialog(node.FormDesignerPart.Model, webFormGenerator);
					selectGridRenderDialog.ShowDialog();
					if (selectGridRenderDialog.DialogResult == DialogResult.OK)
					{
						flag = true;
						renderEnum = selectGridRenderDialog.GridRenderEnum;
						dynamicLayout = selectGridRenderDialog.SelectedLayout;
					}
					else
					{
						flag = false;
					}
				}
				// Derived from the chosen object and the subclass field type; the field-type
				// dialog below appears only when this yields Transaction.
				Datasource_Enum dataSourceEnum = PELRETECPredefinedOptionGenerator.GetDataSourceEnum(selectedSource, this.GridFieldsType);
				GridFieldsType gridFieldsType = this.GridFieldsType;
				if (flag && dataSourceEnum == Datasource_Enum.Transaction)
				{
					SelectGridFieldControl selectGridFieldControl = new SelectGridFieldControl();
					selectGridFieldControl.ShowDialog();
					if (selectGridFieldControl.DialogResult == DialogResult.OK)
					{
						gridFieldsType = ((!selectGridFieldControl.UseAttributes) ? GridFieldsType.Variable : GridFieldsType.Attribute);
					}
					else
					{
						flag = false;
					}
				}
				if (flag)
				{
					InstanceNodeCreationService.GenerateGridStructure(node, dataSourceEnum, selectedSource, gridFieldsType, renderEnum, dynamicLayout);
				}
				return;
			}
		}

		/// <summary>
		/// Maps a source kind to the object type offered in the selection dialog. Transaction and
		/// BusinessComponent both map to the transaction descriptor, and any value not listed
		/// throws WebPanelDesignerException.
		/// </summary>
		internal static KBObjectDescriptor GetSelectedKBObjectDescriptor(Datasource_Enum selectedSource)
		{
			KBObjectDescriptor result;
			switch (selectedSource)
			{
			case Datasource_Enum.Transaction:
			case Datasource_Enum.BusinessComponent:
				result = KBObjectDescriptor.Get(ObjClass.Transaction);
				return result;
			case Datasource_Enum.DataProvider:
				result = KBObjectDescriptor.Get(ObjClass.DataProvider);
				return result;
			case Datasource_Enum.SDT:
				result = KBObjectDescriptor.Get(ObjClass.SDT);
				return result;
			case Datasource_Enum.Procedure:
				result = KBObjectDescriptor.Get(ObjClass.Procedure);
				return result;
			}
			throw new WebPanelDesignerException(Messages.PELRETECUnsupportedDatasource);
		}
	}
}
