/*
 * Creates a summary web panel for the transaction that owns a pattern instance, then links the
 * panel back to the instance. Query allows the command only while no summary exists. From a
 * Transaction element, that means there is no "entitySummary" child; from any other element, no
 * "summaryPanelReference" is set. Exec names and places the panel, picks its designer generator,
 * copies security settings and asks the user for attributes and layout. Only after the dialog is
 * confirmed does it write the parm rule, generate the attribute structure, attach the panel to an
 * element and open it.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System;
using System.Linq;
using System.Text;

namespace GarmeLin.GarroTix.Editor
{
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
		/// Query and Exec both branch on this to tell the instance's Transaction element apart from
		/// the other elements.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return (this.BaseElement.Type == "Transaction");
		}
	
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				// An existing "entitySummary" child means a summary was already added under this
				// element, so the command is disabled.
				if (((PatternInstanceElement)this.BaseElement).SelectSingleElement("entitySummary") != null)
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Enabled;
				return;
			}

			// For elements other than the Transaction one, an already set summary panel reference
			// is what disables the command.
			if (((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference") != null)
			{
				status.State = CommandState.Disabled;
				return;
			}

			status.State = CommandState.Enabled;
		}

        /// <summary>
        /// Acts only when the parent object's "Security" property is true. It then gives the root
        /// form node the entity name, the parent's name, the "Display" activity type and the
        /// display activity name, and uses the entity name as the panel's permission prefix.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode webNode = node as WebFormNode;
            if (((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<bool>("Security"))
            {
                string entityName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
                webNode.EntityName = entityName;
                webNode.TransactionName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.Name;
                webNode.StandardActivityType = "Display";
                webNode.ActivityName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entityName);
            }
        }

        public override void Exec(CommandData cmdData) 
		{
            WebPanel summaryPanel = new WebPanel(((PatternInstanceElement)this.BaseElement).Instance.Model);
            Module module = (Module)((PatternInstanceElement)this.BaseElement).Instance.Parent.Module;
            // For a parent named Customer the candidate is "CustomerSummary", unless that name is
            // already taken in the module.
            summaryPanel.Name = GenerateObjectCandidateName(((PatternInstanceElement)this.BaseElement).Instance.Parent.Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart = summaryPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
            // The web panel generator is set here, before the root node is read and filled by the
            // later steps.
            formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            BaseDesignerNode node = formDesignerPart.RootElement;

            SetSecurityPropertiesToPanel(summaryPanel, node);

            CommandHelpers.CheckResourcesVersion(((PatternInstanceElement)this.BaseElement).Instance.Model);

            SelectAttributesRenderDialog selectAttributesDialog = new SelectAttributesRenderDialog(((PatternInstanceElement)this.BaseElement).Instance.Model, default(Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum), "Popover");
            selectAttributesDialog.WebFormGenerator = default(Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum);
            selectAttributesDialog.ShowDialog();
            // Cancelling returns before any rule, attribute or link is added, so nothing refers to
            // the new panel.
            if (selectAttributesDialog.DialogResult != System.Windows.Forms.DialogResult.OK)
                return;

            bool useStandardAttributes = selectAttributesDialog.UseStandardAttributes;
            DynamicLayoutDefinition layoutDefinition = (DynamicLayoutDefinition)selectAttributesDialog.SelectedLayout;

            AddRulesToPanel(summaryPanel);
            // Builds the form from the parent's attributes, using the standard-attribute choice
            // and the layout picked in the dialog.
            AttributesAdditionActionHelper.GenerateAttributesStructure(node, default(Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum), ((PatternInstanceElement)this.BaseElement).Instance.Parent, true, useStandardAttributes, layoutDefinition);

            PatternInstanceElement elementToAdd;
            if (IsCommandExecutedFromTransaction())
            {
                // The new summary element goes in at index 0, so it comes before the existing
                // children.
                elementToAdd = (PatternInstanceElement)((PatternInstanceElement)this.BaseElement).Children.CreateChildElement("entitySummary");
                ((PatternInstanceElement)this.BaseElement).Children.Insert(0, elementToAdd);
            }
            else
            {
                elementToAdd = (PatternInstanceElement)this.BaseElement;
            }

            elementToAdd.Attributes["summaryPanel"] = summaryPanel;
            Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager.OpenDocument(summaryPanel, new Jalnora.Architecture.UI.Framework.Services.OpenDocumentOptions());
        }

		/// <summary>
		/// Only the exact base name is checked in the given module. If it is in use, the object
		/// type provider supplies a default web panel name derived from it.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get(((PatternInstanceElement)this.BaseElement).Instance.Model, new QualifiedName(module, baseName)) != null)
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(((PatternInstanceElement)this.BaseElement).Instance.Model, baseName, (Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel)));
			else
				return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Jalnora.Genexus.Common.Objects.Transaction trn = ((PatternInstanceElement)this.BaseElement).Instance.Parent as Jalnora.Genexus.Common.Objects.Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn); 
		}

        /// <summary>
        /// Emits one "In:" parameter for each primary-key attribute of the root level, in key
        /// order. For a key of CustomerId and CountryId the result is
        /// "parm(In:CustomerId,In:CountryId);". The argument is cast to Transaction.
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder panelRule = new StringBuilder();
            panelRule.Append("parm(");
            panelRule.Append(string.Join(",", ((Transaction)trn).Structure.Root.PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name).ToArray()));
            panelRule.Append(");");
            return panelRule.ToString();
        }

	} 
} 
