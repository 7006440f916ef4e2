/*
 * Designer node commands that let the user pick one knowledge base object of a given data source
 * type and build nodes from it under the current node. Exec limits a single-selection object
 * dialog to the descriptor for SelectedDatasource and to ObjectFilter, then passes the chosen
 * object to InstanceNodeCreationService.GenerateFromSDT. CommandAddSDT lists SDTs with no extra
 * filter. CommandAddBC lists transactions and keeps only those marked as business components.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Dialogs;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	public abstract class CommandAddStructure : IBaseDesignerNodeCommand
	{
		public abstract string Image{get;}

		public abstract string Text{get;}

        protected abstract Datasource_Enum SelectedDatasource{get;}

        /// <summary>
        /// The default accepts every candidate; overrides add their own test and combine it with
        /// this one.
        /// </summary>
        protected virtual bool ObjectFilter(IKBObject kbObject) { return true; }

		#region ICommand Implementation
		public string Category
		{
			get {return string.Empty;}
		}

		public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
            SelectObjectDialog dialog = new SelectObjectDialog();

            // With single selection, SelectedObject gives the one chosen object.
            SelectObjectOptions options = new SelectObjectOptions()
            {
                MultipleSelection = false
            };
            options.ObjectTypes.Add(AbstractCommandAddGrid.GetSelectedKBObjectDescriptor(SelectedDatasource));
            // The filter is run for each candidate the dialog would list, so rejected objects
            // never appear.
            options.Filters.Add(ObjectFilter);
            dialog.CreateDialog(options);
            dialog.ShowDialog();

            if (dialog.DialogResult == DialogResult.OK)
            {
                KBObject selectedKBObject = dialog.SelectedObject;
                // OK can still arrive with no object chosen; in that case nothing is generated.
                if (selectedKBObject != null)
                {
                    // SDT and business component sources both go through this same generation
                    // call.
                    InstanceNodeCreationService.GenerateFromSDT(node, selectedKBObject);
                }
            }

            // Runs after both OK and cancel.
            dialog.Dispose();
		}

		public bool IsAvailableForNode(BaseDesignerNode node)
		{
			return true;
		}
		#endregion
	}

    public class CommandAddSDT : CommandAddStructure
    {
        public override string Image
        {
            get { return "SDT"; }
        }

        public override string Text
        {
            get { return "Add SDT"; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get { return Datasource_Enum.SDT; }
        }
    }

    public class CommandAddBC : CommandAddStructure
    {
        public override string Image
        {
            get { return "Transaction"; }
        }

        public override string Text
        {
            get { return "Add Business Component"; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get { return Datasource_Enum.BusinessComponent; }
        }

        /// <summary>
        /// Keeps only transactions whose business component property is set, and still applies the
        /// base filter.
        /// </summary>
        protected override bool ObjectFilter(IKBObject kbObject)
        {
            return Artech.Genexus.Common.Properties.TRN.GetBusinessComponent(kbObject.Object) && base.ObjectFilter(kbObject) ;
        }
    }
}
