/*
 * Adds an editor command that creates a web panel summarizing a transaction. The panel is named
 * after the parent transaction with a "Summary" suffix, placed in that transaction's module and
 * folder, and marked as a web component. Query enables the command only while no summary is
 * recorded yet. Exec builds the panel, copies security settings into its form root, then shows an
 * attribute and layout dialog. Only if the user accepts does it write a parm rule, generate the
 * form structure, link the panel into the pattern instance and open it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdCreateSummaryPanel; }
		}

		private bool IsCommandExecutedFromTransaction()
		{
			return this.BaseElement.Type == "Transaction";
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if(IsCommandExecutedFromTransaction())
			{
				// Disabled once an entitySummary child exists, so this command adds at most one
				// such child to a transaction element.
				if(((PatternInstanceElement)this.BaseElement).SelectSingleElement("entitySummary") != null)
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Enabled;
			}
			else if(((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
				status.State = CommandState.Disabled;
			else
				status.State = CommandState.Enabled;
		}

		/// <summary>
		/// Reads the security settings from the parent transaction instance. When its Security
		/// property is false, neither the panel nor the node is changed.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode formNode = null;
			string entityName;

			formNode = node as WebFormNode;

			if (((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<bool>("Security"))
			{
				entityName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
				formNode.EntityName = entityName;
				formNode.TransactionName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.Name;
				// The form node is tied to the display activity, whose name comes from the
				// parent's UserActivityDisplay property.
				formNode.StandardActivityType = "Display";
				formNode.ActivityName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
				// The panel's permission prefix uses the same entity security name that was set on
				// the form node.
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entityName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel;
			Module module;
			BaseDesignerNode node;
			SelectAttributesRenderDialog form;
			PatternInstanceElement summaryPatternElement;

			bool accepted;
			bool useStandardAttributesColumns;
			
			summaryPanel = new WebPanel(((PatternInstanceElement)this.BaseElement).Instance.Model);
			module = ((PatternInstanceElement)this.BaseElement).Instance.Parent.Module;
			// A parent named Customer yields CustomerSummary, or a provider-made default name if
			// CustomerSummary is already taken in that module.
			summaryPanel.Name = GenerateObjectCandidateName(((PatternInstanceElement)this.BaseElement).Instance.Parent.Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");
			
			FormDesignerPart formDesigner = summaryPanel.Parts.Get<FormDesignerPart>();
			// The web-panel generator manager is set before RootElement is read, and that root is
			// then used as a BaseDesignerNode.
			formDesigner.SetGeneratorManager(formDesigner.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));

			node = (BaseDesignerNode)formDesigner.RootElement;

			SetSecurityPropertiesToPanel(summaryPanel, node);

			CommandHelpers.CheckResourcesVersion(((PatternInstanceElement)this.BaseElement).Instance.Model);

			form = new SelectAttributesRenderDialog(((PatternInstanceElement)this.BaseElement).Instance.Model, WebFormGenerators_Enum.Popover, "Popover");
			form.WebFormGenerator = WebFormGenerators_Enum.Popover;
			form.ShowDialog();

			accepted = false;
			useStandardAttributesColumns = false;
			// This value is overwritten when the dialog returns OK, and it is only used on that
			// accepted path.
			DynamicLayoutDefinition layout = form.SelectedLayout;

			if(form.DialogResult == DialogResult.OK)
			{
				accepted = true;
				useStandardAttributesColumns = form.UseStandardAttributes;
				layout = form.SelectedLayout;
			}

			// On cancel, the new panel is neither linked into the instance nor opened.
			if (!accepted)
				return;

			AddRulesToPanel(summaryPanel);

			// Generates the form's attribute structure with the parent transaction as a predefined
			// data source, using the user's column choice and selected layout.
			AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.PreDefinedTransaction, ((PatternInstanceElement)this.BaseElement).Instance.Parent, true, useStandardAttributesColumns, layout);

			// From a transaction, a new entitySummary child is inserted at index 0 so that it
			// comes first among the children; otherwise the current element itself holds the
			// panel.
			if (this.IsCommandExecutedFromTransaction())
			{
				summaryPatternElement = ((PatternInstanceElement)this.BaseElement).Children.CreateChildElement("entitySummary");
				((PatternInstanceElement)this.BaseElement).Children.Insert(0, summaryPatternElement);
			}
			else
				summaryPatternElement = (PatternInstanceElement)this.BaseElement;

			summaryPatternElement.Attributes["summaryPanel"] = summaryPanel;

			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// Returns baseName unchanged when no web panel with that qualified name exists in the
		/// module; otherwise it asks the object type provider for a default web-panel name based on
		/// baseName.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get(((PatternInstanceElement)this.BaseElement).Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				baseName = Package.GetPackage.GetObjectTypeProvider().GetDefaultName(((PatternInstanceElement)this.BaseElement).Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = ((PatternInstanceElement)this.BaseElement).Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CommandCreateSummaryPanel.CreateSummaryPanelParmRule(trn);
		}
		
		/// <summary>
		/// Builds one In parameter per primary-key attribute, in key order. A key of CustomerId and
		/// CountryId gives "parm(In:CustomerId,In:CountryId);", and an empty key gives "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder parmBuilder = new StringBuilder();
			parmBuilder.Append("parm(");
			parmBuilder.Append(string.Join(",", 
				((Jalnora.Genexus.Common.Parts.TransactionLevel)((StructurePart)((Transaction)trn).Structure).Root).PrimaryKey.ConvertAll(delegate(TransactionAttribute trnAtt) { return "In:" + trnAtt.Name; }).ToArray()));
			parmBuilder.Append(");");
			return parmBuilder.ToString();
		}

	}
}
