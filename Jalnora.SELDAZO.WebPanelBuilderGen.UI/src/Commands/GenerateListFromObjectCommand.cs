/*
 * Builds a new WebPanel with a grid from a transaction, DataProvider or SDT through a short wizard
 * of modal dialogs. The abstract class holds the whole flow in Execute; each subclass gives only
 * its name, image, data source and default grid field type. Execute asks for a grid render and
 * layout, then, only for transactions, whether the grid uses attributes or structure items.
 * Cancelling either dialog ends the flow with nothing created; otherwise ObjectCreationService
 * builds the WebPanel and the document manager opens it.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using IGenerateFromKBObjectImplementation = Jalnora.SELDAZO.ObjectDesigner.UI.Commands.IGenerateFromKBObjectImplementation;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	internal abstract class AbstractGenerateListFromObjectCommand : IGenerateFromKBObjectImplementation
	{
		public abstract String Image { get; }
		public abstract String Name { get; }

        protected abstract Datasource_Enum SelectedDatasource { get; }
        protected virtual GridFieldsType GridFieldsType => GridFieldsType.Attribute;
        /// <summary>
        /// The object type is looked up from the data source rather than overridden in each
        /// subclass.
        /// </summary>
        public Guid ObjectFromType => AbstractCommandAddGrid.GetSelectedKBObjectDescriptor(SelectedDatasource).Id;

		public void Execute (KBObject obj)
		{
            CommandHelpers.CheckResourcesVersion(obj.Model);

            GridRenderEnum gridRender = GridRenderEnum.Grid;
            DynamicLayoutDefinition selectedLayout = null;

            // Responsive models get the WebPanel generator and others the layout generator; the
            // render dialog receives this through its constructor and its WebFormGenerator
            // property.
            WebFormGenerators_Enum layoutType = WebFormDefaultsProperty.IsResponsive(obj.Model) ? WebFormGenerators_Enum.WebPanelGenerator : WebFormGenerators_Enum.LayoutGenerator;

            // Starts true, so the render dialog is always shown; it turns false when that dialog
            // or the field-type dialog closes with anything other than OK.
            bool continueWizard = true;
			if (continueWizard)
			{
                SelectGridRenderDialog selectGridRenderDialog = new SelectGridRenderDialog(obj.Model, layoutType)
                {
                    WebFormGenerator = layoutType
                };
                selectGridRenderDialog.ShowDialog();
				
				// On any result other than OK, gridRender and selectedLayout keep their defaults
				// but are never used.
				if (selectGridRenderDialog.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					continueWizard = true;
                    gridRender = selectGridRenderDialog.GridRenderEnum;
                    selectedLayout = selectGridRenderDialog.SelectedLayout;
				}
				else 
					continueWizard = false;
			}

            // Starts from the subclass default, which only the transaction dialog below can
            // change.
            GridFieldsType gridFieldsType = GridFieldsType;

            //Only Transactions allows the user to select between generating the WebPanel with a grid with all the atributes or a grid with a Structure
			if (continueWizard && SelectedDatasource == Datasource_Enum.Transaction)
			{
                SelectGridFieldControl selectGridFieldControl = new SelectGridFieldControl();
                selectGridFieldControl.ShowDialog();

				if (selectGridFieldControl.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
                    // For example, clearing UseAttributes on a transaction gives a StructItem
                    // grid, although the transaction default is Attribute.
                    gridFieldsType = selectGridFieldControl.UseAttributes ? GridFieldsType.Attribute : GridFieldsType.StructItem;
                }
				else
					continueWizard = false;
			}

			if (continueWizard)
			{	
				// The source object, field type, render, layout and data source together decide
				// the created WebPanel.
				WebPanel pWebPanel = ObjectCreationService.CreateWebPanelWithGrid(obj, gridFieldsType, gridRender, selectedLayout, SelectedDatasource);
				UIServices.DocumentManager.OpenDocument(pWebPanel, new Artech.Architecture.UI.Framework.Services.OpenDocumentOptions());
			}
		}
	}

	/// <summary>
	/// Command causes a new list WebPanel to be generated from this transaction.
	/// </summary>
	class GenerateListFromTransactionCommand : AbstractGenerateListFromObjectCommand
	{
		public override String Name
		{
			get { return "Create List WebPanel"; }
		}

		public override String Image
		{
			get { return "WebPanel"; }
		}

        protected override Datasource_Enum SelectedDatasource => Datasource_Enum.Transaction;
    }

	/// <summary>
	/// Command causes a new list WebPanel to be generated from this DataProvider.
	/// </summary>
	class GenerateListFromDataProviderCommand : AbstractGenerateListFromObjectCommand
	{
		public override String Name
		{
			get { return "Create List WebPanel"; }
		}

		public override String Image
		{
			get { return "WebPanel"; }
		}

        protected override Datasource_Enum SelectedDatasource => Datasource_Enum.DataProvider;

        protected override GridFieldsType GridFieldsType => GridFieldsType.StructItem;
    }

	/// <summary>
	/// Command causes a new list WebPanel to be generated from this SDT.
	/// </summary>
	class GenerateListFromSDTCommand : AbstractGenerateListFromObjectCommand
	{
		public override String Name
		{
			get { return "Create List WebPanel"; }
		}

		public override String Image
		{
			get { return "WebPanel"; }
		}

        protected override Datasource_Enum SelectedDatasource => Datasource_Enum.SDT;

        protected override GridFieldsType GridFieldsType => GridFieldsType.Attribute;
    }

}
