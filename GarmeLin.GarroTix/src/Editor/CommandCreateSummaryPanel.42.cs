/*
 * Creates a summary web panel for a transaction and links it to the pattern instance. Query
 * enables the command only while no summary is recorded: on a transaction element it looks for an
 * "entitySummary" child, and on other elements it looks for a "summaryPanelReference" attribute.
 * Exec builds the panel and sets up its form generator and security. It then asks the user for
 * attributes and layout, writes a parm rule from the transaction's primary key, and generates the
 * attribute structure. Finally it stores the panel on the summary element and opens it in the
 * editor.
 */
using System;
using System.Windows.Forms;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel: PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.GarroTix.Resources.Messages.CmdCreateSummaryPanel; }
		}

		/// <summary>
		/// Checks if the Create Summary Panel command is beeing executed from a transaction or not.
		/// If we are in a transaction and the summary panel is not created, we enable the command otherwise we disable it 
		/// </summary>
		/// <returns>true if the command is executed from a transaction</returns>
		private bool IsCommandExecutedFromTransaction()
		{
			// The type string is compared exactly, so any other type, including one that differs
			// only in case, counts as not a transaction.
			return (this.BaseElement.Type == "Transaction");
		}

		/// <summary>
		/// The command is offered only while no summary is recorded for the current element.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (this.IsCommandExecutedFromTransaction()) 
			{

				PatternInstanceElement summaryElement = this.BaseElement.SelectSingleElement("entitySummary");
				if (summaryElement != null)
				{
					status.State = CommandState.Disabled;
					return;
				}
				status.State = CommandState.Enabled;
				return;
			}
			// Elements that are not transactions record their summary through this attribute
			// rather than through a child element.
			if (this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
			{
				status.State = CommandState.Disabled;
				return;
			}
			status.State = CommandState.Enabled;			
		}

        /// <summary>
        /// Security settings are copied only when the parent object's "Security" property is true;
        /// otherwise the node and panel keep their defaults.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode webFormNode = node as WebFormNode;
            if (this.BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
            {
                webFormNode.EntityName = this.BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");

                webFormNode.StandardActivityType = "Display";
                webFormNode.ActivityName = this.BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");

                webFormNode.TransactionName = this.BaseElement.Instance.Parent.Name;
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", this.BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName"));
            }
        }
		public override void Exec(CommandData cmdData)
		{
            bool useStandardVariables = false;
            WebPanel summaryPanel;
            Module summaryPanelModule;
            BaseDesignerNode newObjectNode;

            KBObject parentObject = this.BaseElement.Instance.Parent;

            // The panel is created in the pattern instance's model, then placed in the parent
            // object's folder and module.
            summaryPanel = new WebPanel(this.BaseElement.Instance.Model);
            summaryPanelModule = (Module)parentObject.Module;

            summaryPanel.SetPropertyValue("Folder", parentObject.GetPropertyValue("Folder"));
            // For example, a parent named "Customer" gives the candidate "CustomerSummary". If
            // that name is already taken in the module, a default name is used instead.
            summaryPanel.Name = GenerateObjectCandidateName(parentObject.Name + "Summary", summaryPanelModule);
            summaryPanel.Module = summaryPanelModule;
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            // The generator manager is set first, so the root node read next belongs to the web
            // panel designer. Both the security setup and the attribute generation write into that
            // node.
            FormDesignerPart formPart = summaryPanel.Parts.Get<FormDesignerPart>();
            formPart.SetGeneratorManager(formPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            newObjectNode = (BaseDesignerNode)formPart.RootElement;
            SetSecurityPropertiesToPanel(summaryPanel, newObjectNode);

            CommandHelpers.CheckResourcesVersion(this.BaseElement.Instance.Model);

            SelectAttributesRenderDialog dlgForm = new SelectAttributesRenderDialog((Jalnora.Architecture.Common.Objects.KBModel)this.BaseElement.Instance.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.DataPanels, "Popover");
            dlgForm.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.DataPanels;
            // If the dialog is not confirmed, Exec returns before any rules, attributes or pattern
            // link are added, and the panel is neither stored nor opened.
            dlgForm.ShowDialog();
            if (dlgForm.DialogResult != DialogResult.OK)
				return;

            useStandardVariables = dlgForm.UseStandardAttributes;
            DynamicLayoutDefinition selectedLayout = dlgForm.SelectedLayout;

            AddRulesToPanel(summaryPanel);
            // Attributes are taken from the parent transaction, using standard variables if the
            // user chose them and the layout picked in the dialog.
            AttributesAdditionActionHelper.GenerateAttributesStructure(newObjectNode, Datasource_Enum.Transaction, parentObject, true, useStandardVariables, selectedLayout);

            PatternInstanceElement summaryElement = this.BaseElement;
			// For a transaction, a new "entitySummary" child is created and inserted as the first
			// child. For other elements, the current element itself holds the panel.
			if (IsCommandExecutedFromTransaction())
			{
				summaryElement = this.BaseElement.Children.CreateChildElement("entitySummary");
				this.BaseElement.Children.Insert(0, summaryElement);
			}

			// For transactions, this inserted child is what Query finds later when it disables the
			// command.
			summaryElement.Attributes["summaryPanel"] = summaryPanel;

			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// Generates a unique object candidate name
		/// </summary>
		/// <param name="baseName">Base name</param>
		/// <param name="module">Module</param>
		/// <returns>unique candidate name</returns>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			string formName = baseName;
			// The lookup uses the module-qualified name, so the same name in a different module
			// does not count as a clash.
			WebPanel summaryPanel = WebPanel.Get(this.BaseElement.Instance.Model, new QualifiedName(module, baseName));
			if (summaryPanel != null)
			{
				// The fallback name comes from the web panel type provider, starting from
				// baseName, and is returned without a further check.
				formName = Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(this.BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
			}
			return formName;
		}
			
		/// <summary>
		/// Copies the rules from the transaction into the summary panel
		/// </summary>
		/// <param name="summaryPanel">Summary panel</param>
		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = this.BaseElement.Instance.Parent as Transaction;
			// The rule source is replaced entirely by the generated parm rule.
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
		}		

		/// <summary>
		/// Creates the parm rule from the primary key of a transaction
		/// </summary>
		/// <param name="trn">Transaction</param>
		/// <returns>Parm rule</returns>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder sbRule = new StringBuilder();
			sbRule.Append("parm(");
			sbRule.Append(string.Join(",", ((TransactionLevel)((StructurePart)((Transaction)trn).Structure).Root).PrimaryKey.ConvertAll<string>(trnAtt => ("In:" + trnAtt.Name))));
			sbRule.Append(");");
			return sbRule.ToString();
		}
	}
}
