/*
 * Creates a summary web panel for the transaction behind a pattern instance and links it to the
 * pattern. Query decides visibility from whether the current element already has an
 * "entitySummary" child or a "summaryPanelReference" value. Exec builds the panel, copies the
 * transaction's security settings onto its form root and asks the user for rendering options. It
 * then writes a parm rule from the transaction's primary key and generates the form structure. The
 * panel is stored on a new "entitySummary" child or on the current element, then opened.
 */
namespace GarmeLin.GarroTix.Editor
{
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Elderen.Common;
	using Jalnora.Elderen.Common.Objects;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
	using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands;
	using Jalnora.Packages.Patterns.Objects;
	using Jalnora.Packages.Patterns.Custom;
	using GarmeLin.GarroTix.Resources;
	using System;
	using System.Text;
	using System.Windows.Forms;

	using Jalnora.SELDAZO.Common.PropertyDefinitions;
	using Jalnora.SELDAZO.WebPanelBuilderGen;

	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdCreateSummaryPanel; }
		}

		private bool IsCommandExecutedFromTransaction()
		{
			string type = this.BaseElement.Type;
			// The match is exact and case-sensitive; every other element type takes the
			// non-transaction branches in Query and Exec.
			return type == "Transaction";
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				// Exec inserts this child when run from a transaction, so after one run the
				// command becomes unavailable here.
				PatternInstanceElement patternInstanceElement = this.BaseElement.SelectSingleElement("entitySummary");
					
				if (patternInstanceElement == null)
				    {
					    status.State = CommandState.Visible;
				    }
				    else
				    {
					    status.State = CommandState.Unavailable;
				    }
			}
			else
			{
				// On other elements the command stays unavailable once "summaryPanelReference"
				// holds a value.
				KBObjectReference transactionReference = this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference");
				if (transactionReference != null)
				{
					status.State = CommandState.Unavailable;
					return;
				}

				status.State = CommandState.Visible;
			}
		}

		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;

			// When the parent transaction has security turned off, neither the form node nor the
			// panel gets any security values.
			if (!Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.GetValue(this.BaseElement.Instance.Parent))
			{
            	return;
			}

			// The same prefix goes to the form node's entity name and to the panel's
			// IntegratedSecurityPermissionPrefix property, and the node is marked as a Read
			// activity.
			string строкаPermissionPrefix = Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(this.BaseElement.Instance.Parent);
			webFormNode.EntityName = строкаPermissionPrefix;
			webFormNode.TransactionName = this.BaseElement.Instance.Parent.Name;
			webFormNode.StandardActivityType = StandardActivityType.Read;
			webFormNode.ActivityName = Jalnora.SELDAZO.Common.PropertyDefinitions.DisplayUserActivityProperty.Instance.GetValue(this.BaseElement.Instance.Parent);

            summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", строкаPermissionPrefix);
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel;
			Jalnora.Architecture.Common.Objects.Module module;
			BaseDesignerNode node;
			SelectAttributesRenderDialog controlTypeSelectorDialog;
			bool dynamicSelected = false;
			DynamicLayoutDefinition dynamicLayout;
			PatternInstanceElement patternToSave;

			summaryPanel = new WebPanel(this.BaseElement.Instance.Model);

			module = (Jalnora.Architecture.Common.Objects.Module)this.BaseElement.Instance.Parent.Module;
			// For a transaction named Customer the candidate is CustomerSummary, replaced by a
			// generated default name if that panel already exists in the module.
			summaryPanel.Name = this.GenerateObjectCandidateName(this.BaseElement.Instance.Parent.Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", this.BaseElement.Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			FormDesignerPart designerPart = summaryPanel.Parts.Get<FormDesignerPart>();
			// The web panel generator manager is set before RootElement is read, and that root
			// node is what the security and attribute steps fill.
			designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			node = (BaseDesignerNode)designerPart.RootElement;

			this.SetSecurityPropertiesToPanel(summaryPanel, node);

			CommandHelpers.CheckResourcesVersion(this.BaseElement.Instance.Model);

			controlTypeSelectorDialog = new SelectAttributesRenderDialog(this.BaseElement.Instance.Model, WebFormGenerators_Enum.HTML_Bootstrap, "Popover", false);
			controlTypeSelectorDialog.WebFormGenerator = WebFormGenerators_Enum.HTML_Bootstrap;
			// Cancelling returns before any rule, attribute or pattern change, so the pattern
			// element stays untouched and the panel is never opened.
			if (controlTypeSelectorDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}
			dynamicSelected = controlTypeSelectorDialog.UseStandardAttributes;
			dynamicLayout = controlTypeSelectorDialog.SelectedLayout;

			this.AddRulesToPanel(summaryPanel);

			InstanceNodeCreationService.GenerateAttributesStructure(node, Datasource_Enum.Transaction, this.BaseElement.Instance.Parent, GridFieldsType.Default, dynamicSelected, dynamicLayout);

			if (IsCommandExecutedFromTransaction())
			{
				// Inserting at index 0 puts the new entitySummary child first among the element's
				// children.
				patternToSave = this.BaseElement.Children.CreateChildElement("entitySummary");
				this.BaseElement.Children.Insert(0, patternToSave);
			}
			else
			{
				patternToSave = this.BaseElement;
			}
			patternToSave.Attributes["summaryPanel"] = summaryPanel;
			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		private string GenerateObjectCandidateName(string baseName, Jalnora.Architecture.Common.Objects.Module module)
		{
			// Only the exact base name in this module is checked; on a clash the object type
			// provider derives a default web panel name from baseName.
			if (WebPanel.Get(this.BaseElement.Instance.Model, new Jalnora.Architecture.Common.Objects.QualifiedName(module, baseName)) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(this.BaseElement.Instance.Model, baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction transaction = this.BaseElement.Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
		}

		/// <summary>
		/// Declares each primary key attribute as an input parameter, in key order: a key of
		/// CustomerId and BranchId gives parm(In:CustomerId,In:BranchId); and an empty key gives
		/// parm();.
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder parmBuilder = new StringBuilder();
			parmBuilder.Append("parm(");
			parmBuilder.Append(string.Join(",", (trn as Transaction).Structure.Root.PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
			parmBuilder.Append(");");
			return parmBuilder.ToString();
		}
  }
}
