/*
 * Adds an editor command that builds a web component panel summarizing the transaction behind the
 * current pattern instance. Query enables the command only while no summary exists. When run on a
 * Transaction element it checks for an "entitySummary" child, and otherwise for a
 * "summaryPanelReference" property. Exec creates the panel with a free name and copies the folder
 * and security settings from the parent object. It then asks the user for a layout, writes a parm
 * rule from the primary key, fills the form with attributes, stores the panel on the instance and
 * opens it.
 */
using System;
using System.Windows.Forms;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Creates summary panel by command, for those cases when panel is not created by design, for example on BPs
	/// </summary>
	class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text 
		{ 
			get 
			{
				return Patterns.GarroTix.Resources.Messages.CmdCreateSummaryPanel;
			}
		}

        /// <summary>
        /// The element type decides whether the summary is kept in a new child element or on the
        /// element itself, and both Query and Exec branch on it.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return (BaseElement.Type == "Transaction");
        }

        /// <summary>
        /// Disables the command once a summary is recorded, so a second panel is not created for
        /// the same element.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (IsCommandExecutedFromTransaction())
            {
                if (BaseElement.SelectSingleElement("entitySummary") != null)
                    status.State = CommandState.Disabled;
                else
                    status.State = CommandState.Enabled;
                return;
            }

            if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
                status.State = CommandState.Disabled;
            else
                status.State = CommandState.Enabled;
        }

        /// <summary>
        /// Security values come only from the parent object, and when its "Security" property is
        /// false the form node and panel are left untouched.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode webNode = node as WebFormNode;

            if (!((PropertiesObject)((KBObject)BaseElement.Instance).Parent).GetPropertyValue<bool>("Security"))
                return;

            string secName = ((PropertiesObject)((KBObject)BaseElement.Instance).Parent).GetPropertyValue<string>("EntitySecurityName");
            webNode.EntityName = secName;
            webNode.TransactionName = ((Entity)((KBObject)BaseElement.Instance).Parent).Name;
            webNode.StandardActivityType = "Display";
            webNode.ActivityName = ((PropertiesObject)((KBObject)BaseElement.Instance).Parent).GetPropertyValue<string>("UserActivityDisplay");

            // The entity security name is also used as the panel's permission prefix, so the node
            // and the panel carry the same name.
            summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", secName);
        }
        
		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = new WebPanel(((KBObject)BaseElement.Instance).Model);
            Module module = ((KBObject)BaseElement.Instance).Parent.Module;

			// For example, a parent named Customer gives "CustomerSummary" unless a web panel with
			// that name already exists in the module.
			summaryPanel.Name = GenerateObjectCandidateName(((Entity)((KBObject)BaseElement.Instance).Parent).Name + "Summary", module);
			summaryPanel.Module = module;
            summaryPanel.SetPropertyValue("Folder", ((PropertiesObject)((KBObject)BaseElement.Instance).Parent).GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            FormDesignerPart formPart = summaryPanel.Parts.Get<FormDesignerPart>();
            // Selects the web panel builder generator, and the form root is then read as a
            // designer node for the security and attribute steps.
            formPart.SetGeneratorManager(formPart.GeneratorManagers.GetGeneratorManager(Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode panelStructure = (BaseDesignerNode)formPart.RootElement;

            // Security runs before the dialog, so it is applied to the in-memory panel even if the
            // user cancels, in which case the panel is simply not used.
            SetSecurityPropertiesToPanel(summaryPanel, panelStructure);

            CommandHelpers.CheckResourcesVersion(((KBObject)BaseElement.Instance).Model);

            SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(((KBObject)BaseElement.Instance).Model, WebFormGenerators_Enum.Popover, "Popover");
            dialog.WebFormGenerator = WebFormGenerators_Enum.Popover;

            // Show dialog
            dialog.ShowDialog();
            // Cancelling ends the command before any rules, attributes or instance reference are
            // written.
            if (dialog.DialogResult != DialogResult.OK)
                return;

            bool useStandardAttributes = dialog.UseStandardAttributes;
            DynamicLayoutDefinition selectedLayout = (DynamicLayoutDefinition)dialog.SelectedLayout;

            //Insert rules
            AddRulesToPanel(summaryPanel);

            // Attributes are taken from the knowledge base relation of the parent object, using
            // the dialog's standard-attributes choice and the chosen layout.
            AttributesAdditionActionHelper.GenerateAttributesStructure(panelStructure,
                                                                        Datasource_Enum.KbRelation,
                                                                        ((KBObject)BaseElement.Instance).Parent,
                                                                        true,
                                                                        useStandardAttributes,
                                                                        selectedLayout);

            // Insert summary panel reference in the instance
            PatternInstanceElement element;

            // From a Transaction, a new "entitySummary" child is created and inserted as the first
            // child. Otherwise the current element receives the reference.
            if (IsCommandExecutedFromTransaction())
            {
                element = BaseElement.Children.CreateChildElement("entitySummary");
                BaseElement.Children.Insert(0, element);
            }
            else
            {
                element = BaseElement;
            }

            element.Attributes["summaryPanel"] = summaryPanel;

            UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
        }

        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            // The package's default-name provider is asked for a new name based on baseName only
            // when the name clashes.
            if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName,
                    KBObjectDescriptor.Get(Genexus.Common.ObjClass.WebPanel));
            else
                return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction trn = ((KBObject)BaseElement.Instance).Parent as Transaction;
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
        }

        /// <summary>
        /// Builds a rule with one "In:" parameter per primary key attribute of the structure's root
        /// level, in key order. For example, keys CustomerId and OrderId give
        /// "parm(In:CustomerId,In:OrderId);". The argument is typed object and cast to Transaction.
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("parm(");
            sb.Append(string.Join(",", ((TransactionLevel)((StructurePart)((Transaction)trn).Structure).Root).PrimaryKey.ConvertAll(delegate(TransactionAttribute trnAtt) { return "In:" + trnAtt.Name; })));
            sb.Append(");");

            return sb.ToString();
        }

    }

}
