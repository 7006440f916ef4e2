/*
 * Adds an editor command that builds a web component panel summarizing the pattern instance's
 * parent transaction and links it to the pattern instance. Query shows the command only while no
 * summary is linked. When run from the Transaction element it checks for an entitySummary child;
 * otherwise it checks a summaryPanelReference attribute. Exec names and configures the new panel,
 * applies the parent's security settings and asks the user for attributes and layout. It then
 * writes a parm rule from the primary key and the attribute structure, links the panel and opens
 * it.
 */
using System;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor {
	internal class CommandCreateSummaryPanel : PatternEditorCommand {
		public override string Text { get { return Messages.CmdCreateSummaryPanel; } }

		/// <summary>
		/// The command runs either on the Transaction element itself or on an element below it.
		/// Query and Exec branch on this to decide where the summary link is stored.
		/// </summary>
		private bool IsCommandExecutedFromTransaction() {
			return BaseElement.Type == "Transaction";
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status) {
			if(!IsCommandExecutedFromTransaction()) {
				if(BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null) {
					status.State = Jalnora.Common.Framework.Commands.CommandState.Invisible;
				} else {
					status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
				}
				return;
			}
			if(this.BaseElement.SelectSingleElement("entitySummary") != null){
				status.State = Jalnora.Common.Framework.Commands.CommandState.Invisible;
			}
			else {
				status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
			}
		}

		/// <summary>
		/// Does nothing unless the parent has Security turned on. In that case the form node gets
		/// the parent's security entity and its display activity, and the same entity name becomes
		/// the panel's permission prefix.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node) {
			KBObject parent = this.BaseElement.Instance.Parent;
			if(parent.GetPropertyValue<bool>("Security")) {
				WebFormNode webformNode = node as WebFormNode;
				string securityName = parent.GetPropertyValue<string>("EntitySecurityName");
				webformNode.EntityName = securityName;
				webformNode.TransactionName = parent.Name;
				webformNode.StandardActivityType = "Display";
				webformNode.ActivityName = parent.GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", securityName);
			}
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData) {
			bool useSummaryDynamicLayout = false;
			KBObject parent = this.BaseElement.Instance.Parent;
			WebPanel summaryPanel = new WebPanel(this.BaseElement.Instance.Model);
			Module module = (Module)parent.Module;
			// Uses the parent name plus Summary, so Customer gives CustomerSummary, unless a web
			// panel with that name already exists in the module.
			summaryPanel.Name = GenerateObjectCandidateName(parent.Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");
			FormDesignerPart part = summaryPanel.Parts.Get<FormDesignerPart>();
			part.SetGeneratorManager(part.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode node = (BaseDesignerNode)part.RootElement;
			SetSecurityPropertiesToPanel(summaryPanel, node);
			CommandHelpers.CheckResourcesVersion(this.BaseElement.Instance.Model);
			DynamicLayoutDefinition selectedLayout;
			using(SelectAttributesRenderDialog dlg = new SelectAttributesRenderDialog(this.BaseElement.Instance.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.HTML_BOOTSTRAP, "Popover")) {
				dlg.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.HTML_BOOTSTRAP;
				dlg.ShowDialog();
				// Cancelling stops here, before any rules, attributes or link are added to the
				// panel.
				if(dlg.DialogResult != System.Windows.Forms.DialogResult.OK) {
					return;
				}
				useSummaryDynamicLayout = dlg.UseStandardAttributes;
				selectedLayout = dlg.SelectedLayout;
			}
			AddRulesToPanel(summaryPanel);
			Jalnora.SELDAZO.WebPanelBuilderGen.AttributesAdditionActionHelper.GenerateAttributesStructure(node, Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction, parent, true, useSummaryDynamicLayout, selectedLayout);
			PatternInstanceElement panelElement;
			if(this.IsCommandExecutedFromTransaction()) {
				// The new entitySummary child is put first among the children, and its presence
				// makes Query hide the command afterwards.
				panelElement = this.BaseElement.Children.CreateChildElement("entitySummary");
				this.BaseElement.Children.Insert(0, panelElement);
			}
			else {
				panelElement = this.BaseElement;
			}
			panelElement.Attributes["summaryPanel"] = summaryPanel;
			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// When a web panel with this name already exists in the module, the object type provider
		/// supplies a default name based on baseName instead.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module) {
			if(WebPanel.Get(this.BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null) {
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(this.BaseElement.Instance.Model, baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel) {
			Transaction spTransaction = this.BaseElement.Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(spTransaction);
		}

		/// <summary>
		/// Builds one In parameter per primary key attribute, in key order, so a key of CustomerId
		/// and CountryId gives parm(In:CustomerId,In:CountryId);. The argument must be a
		/// Transaction, because it is cast directly.
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn) {
			StringBuilder stb = new StringBuilder();
			stb.Append("parm(");
			stb.Append(string.Join(",", ((Jalnora.Genexus.Common.Parts.TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
			stb.Append(");");
			return stb.ToString();
		}
	}
}
