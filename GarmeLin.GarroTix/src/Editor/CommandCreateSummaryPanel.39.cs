/*
 * Pattern-editor command that creates a web-component summary panel for the object that owns the
 * pattern instance and links it back into the instance. Query enables the command only while no
 * summary exists yet. Exec builds and names the panel, copies the parent's module and folder, and
 * applies security settings. It then asks the user for an attribute layout. Only when the dialog
 * returns OK does it write the parm rule, generate the attribute structure, store the panel on a
 * pattern element and open it in the editor.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Packages;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdCreateSummaryPanel;
			}
		}

		private bool IsCommandExecutedFromTransaction()
		{
			return this.BaseElement.Type == "Transaction";
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				// On a Transaction element, an existing entitySummary child means a summary was
				// already created, so a second one is blocked.
				if (this.BaseElement.SelectSingleElement("entitySummary") != null)
				{
					status.State = CommandState.Disabled;
					return;
				}
				status.State = CommandState.Enabled;
				return;
			}
			// Other elements record their summary in the summaryPanelReference attribute instead
			// of a child element.
			if (this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
			{
				status.State = CommandState.Disabled;
				return;
			}
			status.State = CommandState.Enabled;
		}

		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;
			// Security is copied only when the parent's Security property is true. The same
			// EntitySecurityName value feeds both the root form node and the panel's permission
			// prefix, so the two stay consistent.
			if (this.BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
			{
				string propertyValue = this.BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
				webFormNode.EntityName = propertyValue;
				webFormNode.TransactionName = this.BaseElement.Instance.Parent.Name;
				webFormNode.StandardActivityType = "Display";
				webFormNode.ActivityName = this.BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", propertyValue);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			KBObject parent = this.BaseElement.Instance.Parent;
			WebPanel webPanel = new WebPanel(this.BaseElement.Instance.Model);
			Module module = parent.Module;
			// For a parent named Customer this proposes CustomerSummary; if that name is taken in
			// the module, a generated default name is used instead.
			webPanel.Name = this.GenerateObjectCandidateName(parent.Name + "Summary", module);
			webPanel.Module = module;
			webPanel.SetPropertyValue("Folder", parent.GetPropertyValue("Folder"));
			webPanel.SetPropertyValue("WEB_COMP", "Yes");
			FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
			formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			// The same root node receives the security settings and, later, the generated
			// attribute structure.
			BaseDesignerNode node = (BaseDesignerNode)formDesignerPart.RootElement;
			this.SetSecurityPropertiesToPanel(webPanel, node);
			CommandHelpers.CheckResourcesVersion(this.BaseElement.Instance.Model);
			SelectAttributesRenderDialog selectAttributesRenderDialog = new SelectAttributesRenderDialog(this.BaseElement.Instance.Model, WebFormGenerators_Enum.WebForm, "Popover");
			selectAttributesRenderDialog.WebFormGenerator = WebFormGenerators_Enum.WebForm;
			bool useStdAttr = false;
			if (selectAttributesRenderDialog.ShowDialog() == DialogResult.OK)
			{
				useStdAttr = selectAttributesRenderDialog.UseStandardAttributes;
				DynamicLayoutDefinition dynamicLayoutDefinition = (DynamicLayoutDefinition)selectAttributesRenderDialog.SelectedLayout;
				// The parm rule is built from the parent's primary key before the attribute
				// structure is generated.
				this.AddRulesToPanel(webPanel);
				AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.None, parent, true, useStdAttr, dynamicLayoutDefinition);
				PatternInstanceElement baseElement;
				if (this.IsCommandExecutedFromTransaction())
				{
					// A new entitySummary child is inserted at index 0, which also makes Query
					// disable the command afterwards.
					baseElement = this.BaseElement.Children.CreateChildElement("entitySummary");
					this.BaseElement.Children.Insert(0, baseElement);
				}
				else
				{
					baseElement = this.BaseElement;
				}
				// The panel is stored on the new child for transactions, or on the current element
				// otherwise. Nothing is stored or opened if the dialog was cancelled.
				baseElement.Attributes["summaryPanel"] = webPanel;
				UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
			}
		}

		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			// Only a WebPanel with the same name in the same module counts as a clash.
			if (WebPanel.Get(this.BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(this.BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			// The parent is passed on as a Transaction, and CreateSummaryPanelParmRule casts it
			// again to read its key.
			Transaction transaction = this.BaseElement.Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CommandCreateSummaryPanel.CreateSummaryPanelParmRule(transaction);
		}

		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("parm(");
			// Each key attribute of the root level becomes an In parameter. For example, key
			// CustomerId, CompanyId gives "parm(In:CustomerId,In:CompanyId);", and an empty key
			// gives "parm();".
			stringBuilder.Append(string.Join(",", ((Transaction)trn).Structure.Root.PrimaryKey.ConvertAll<string>((TransactionAttribute trnAtt) => "In:" + trnAtt.Name)));
			stringBuilder.Append(");");
			return stringBuilder.ToString();
		}
	}
}
