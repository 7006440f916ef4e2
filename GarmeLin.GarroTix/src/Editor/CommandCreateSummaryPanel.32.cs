/*
 * Creates a new web panel that summarizes the pattern instance's parent transaction and links it
 * back into the instance. Query hides the command once a summary exists. On a Transaction element
 * that means an "entitySummary" child; elsewhere it means a "summaryPanelReference" attribute.
 * Exec names the panel, copies the folder and security settings, lets the user pick a layout,
 * writes a parm rule over the primary key, generates the attribute structure, stores the panel on
 * an element and opens it in the editor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdCreateSummaryPanel; }
		}

        /// <summary>
        /// Query and Exec both branch on this: on a Transaction element a new child carries the
        /// summary, while any other element carries it itself.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return BaseElement.Type == "Transaction";
        }

        /// <summary>
        /// Hidden when a summary is already recorded for the current element type; enabled in every
        /// other case.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
		{
            if (IsCommandExecutedFromTransaction() )
            {
                if (BaseElement.SelectSingleElement("entitySummary") != null)
                {
                    status.State = CommandState.Hidden;
                    return;
                }

                status.State = CommandState.Enabled;
                return;
            }
            else
            {
                if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
                {
                    status.State = CommandState.Hidden;
                    return;
                }
            }
            status.State = CommandState.Enabled;
        }

        /// <summary>
        /// Does nothing unless the parent's Security property is true. It then marks the root form
        /// node as a "Display" activity of the transaction's security entity and uses the entity
        /// security name as the panel's permission prefix.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode panelNode = node as WebFormNode;
            if (!BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
                return;

            string securityName = BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");

            panelNode.EntityName = securityName;
            panelNode.TransactionName = BaseElement.Instance.Parent.Name;
            panelNode.StandardActivityType = "Display";
            panelNode.ActivityName = BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
            summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", securityName);
        }

        public override void Exec(CommandData cmdData)
		{
            Boolean thereAreNewAttributes = false;
			WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
            var module = BaseElement.Instance.Parent.Module; 
			// For example, a parent named "Customer" yields "CustomerSummary" unless that name is
			// already taken.
			string summaryPanelName = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", module);
			summaryPanel.Name = summaryPanelName;
			summaryPanel.Module = module;

            summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			FormDesignerPart part = summaryPanel.Parts.Get<FormDesignerPart>();
			part.SetGeneratorManager(part.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            // The root form node is shared by the security setup and the attribute generation
            // below.
            BaseDesignerNode rootNode = part.RootElement as BaseDesignerNode;

            SetSecurityPropertiesToPanel(summaryPanel, rootNode);

            CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

            SelectAttributesRenderDialog form = new SelectAttributesRenderDialog(BaseElement.Instance.Model, WebFormGenerators_Enum.Smart, "Popover");
            form.WebFormGenerator = WebFormGenerators_Enum.Smart;
            // The dialog is modal, so the result and selected layout are read only after it
            // closes.
            form.ShowDialog();
            DynamicLayoutDefinition layoutDefinition = form.SelectedLayout;

            // On cancel the command stops after the security properties were set, but before
            // rules, attributes or any link to the instance are added.
            if (form.DialogResult != DialogResult.OK)
                return;

            thereAreNewAttributes = form.UseStandardAttributes;
            layoutDefinition = form.SelectedLayout;

            AddRulesToPanel(summaryPanel);

            // Lays out the parent transaction's attributes on the root node from the primary data
            // source, using the chosen layout and the dialog's standard-attributes choice.
            AttributesAdditionActionHelper.GenerateAttributesStructure(rootNode, Datasource_Enum.Primary, BaseElement.Instance.Parent, true,
                thereAreNewAttributes, layoutDefinition);

			PatternInstanceElement trancreateType;
			if (IsCommandExecutedFromTransaction())
			{
				// The new child is inserted first among the element's children, and its presence
				// hides the command on the Transaction element from then on.
				trancreateType = BaseElement.Children.CreateChildElement("entitySummary");
				BaseElement.Children.Insert(0, trancreateType);
			}
			else
			{
				trancreateType = BaseElement;
			}
			trancreateType.Attributes["summaryPanel"] = summaryPanel;

			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

        /// <summary>
        /// Keeps baseName when no web panel with that qualified name exists in the module;
        /// otherwise the object type provider derives a default name from it.
        /// </summary>
        string GenerateObjectCandidateName(string baseName, Module module)
        {
            if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
            {
                    return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
                }
            return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            var transaction = BaseElement.Instance.Parent as Jalnora.Genexus.Common.Objects.Transaction;
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);			
		}

        /// <summary>
        /// Builds one "In:" parameter per primary key attribute, in key order. For example, keys
        /// CustomerId and BranchId give "parm(In:CustomerId,In:BranchId);", and an empty key gives
        /// "parm();". The casts throw InvalidCastException unless trn is a Transaction whose
        /// structure root is a TransactionLevel.
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            string transactionAttributesParms = "parm(";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(transactionAttributesParms);
            sb.Append(string.Join(",", ((Jalnora.Genexus.Common.Parts.TransactionLevel)((Jalnora.Genexus.Common.Objects.Transaction)trn).Structure.Root).PrimaryKey.ConvertAll<string>(trnAtt => "In:" + trnAtt.Name)));
            transactionAttributesParms = sb.ToString();
            transactionAttributesParms += ");";

            return transactionAttributesParms;
        }
    }
}
