/*
 * Creates a summary web panel for the object that owns a pattern instance and links it back into
 * that instance. Query hides the command once a summary exists: it checks an "entitySummary" child
 * when the element type is "Transaction", and a "summaryPanelReference" property otherwise. Exec
 * builds the panel in the parent's module and folder, applies the parent's security settings, and
 * asks the user for a layout. Only after the user confirms does it add the parm rule and the
 * attribute layout, attach the panel to the instance and open it in the editor.
 */
using System;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using System.Text;
using Artech.Architecture.Common.Descriptors;

using Artech.Common.Framework.Commands;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Command to create a Summary Panel.
	/// </summary>
	internal class CommandCreateSummaryPanel : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.GarroTix.Resources.Messages.CmdCreateSummaryPanel; }
		}

		/// <summary>
		/// Returns true only for an exact "Transaction" type match, which decides whether the
		/// summary lives in a new child element or on the base element itself.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return ((PatternInstanceElement)this.BaseElement).Type == "Transaction";
		}

		/// <summary>
		/// Shows the command only while no summary is found, so it is offered just once per
		/// element.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			bool summaryPanelExists;
			if (IsCommandExecutedFromTransaction())
			{
				summaryPanelExists = ((PatternInstanceElement)this.BaseElement).SelectSingleElement("entitySummary") != null;
			}
			else
			{
				summaryPanelExists = ((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null;
			}

			if (summaryPanelExists)
			{
				status.State = CommandState.Invisible;
			}
			else
			{
				status.State = CommandState.Enabled;
			}
		}

		/// <summary>
		/// Casts the root node to WebFormNode, and copies the settings only when the parent's
		/// Security property is true. The entity security name is also used as the panel's
		/// permission prefix.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;
			KBObject parent = ((PatternInstanceElement)this.BaseElement).Instance.Parent;
			if (parent.GetPropertyValue<bool>("Security"))
			{
				string text = parent.GetPropertyValue<string>("EntitySecurityName");
				webFormNode.EntityName = text;
				webFormNode.TransactionName = parent.Name;
				webFormNode.StandardActivityType = "Display";
				webFormNode.ActivityName = parent.GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", text);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			KBObject parent = ((PatternInstanceElement)this.BaseElement).Instance.Parent;
			KBModel model = ((PatternInstanceElement)this.BaseElement).Instance.Model;

			WebPanel webPanel = new WebPanel(model);
			Module module = parent.Module;
			// For example, a parent named "Customer" gives the candidate "CustomerSummary"; if
			// that name is already taken, a provider-generated default name is used instead.
			webPanel.Name = GenerateObjectCandidateName(parent.Name + "Summary", module);
			webPanel.Module = module;
			webPanel.SetPropertyValue("Folder", parent.GetPropertyValue("Folder"));
			// Marks the new panel as a web component.
			webPanel.SetPropertyValue("WEB_COMP", "Yes");

			FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
			formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode baseDesignerNode = (BaseDesignerNode)formDesignerPart.RootElement;
			// Security is applied to the root node before the dialog, so it sits on the node that
			// the attribute generation fills in later.
			this.SetSecurityPropertiesToPanel(webPanel, baseDesignerNode);

			CommandHelpers.CheckResourcesVersion(model);

			SelectAttributesRenderDialog selectAttributesRenderDialog = new SelectAttributesRenderDialog(model, default(WebFormGenerators_Enum), "Popover");
			selectAttributesRenderDialog.WebFormGenerator = default(WebFormGenerators_Enum);
			selectAttributesRenderDialog.ShowDialog();
			// If the dialog is cancelled, the method returns before any rules, attributes or links
			// are added and before the panel is opened.
			if (selectAttributesRenderDialog.DialogResult != DialogResult.OK)
			{
				return;
			}

			bool useStandardAttributes = selectAttributesRenderDialog.UseStandardAttributes;
			DynamicLayoutDefinition selectedLayout = selectAttributesRenderDialog.SelectedLayout;

			// The parm rule is set from the parent's primary key before the attribute layout is
			// generated.
			this.AddRulesToPanel(webPanel);
			AttributesAdditionActionHelper.GenerateAttributesStructure(baseDesignerNode, default(Datasource_Enum), parent, true, useStandardAttributes, selectedLayout);

			PatternInstanceElement patternInstanceElement;
			if (IsCommandExecutedFromTransaction())
			{
				// The new child is inserted at index 0, so the summary element comes first among
				// the children.
				patternInstanceElement = ((PatternInstanceElement)this.BaseElement).Children.CreateChildElement("entitySummary");
				((PatternInstanceElement)this.BaseElement).Children.Insert(0, patternInstanceElement);
			}
			else
			{
				// When the command is not run from a transaction element, the base element itself
				// holds the panel.
				patternInstanceElement = (PatternInstanceElement)this.BaseElement;
			}

			patternInstanceElement.Attributes["summaryPanel"] = webPanel;
			UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// Returns the base name unchanged unless a web panel with that name already exists in the
		/// given module.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			KBModel model = ((PatternInstanceElement)this.BaseElement).Instance.Model;
			WebPanel webPanel = WebPanel.Get(model, new QualifiedName(module, baseName));
			if (webPanel != null)
			{
				IObjectTypeProvider webPanelTypeProvider = (IObjectTypeProvider)Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider();
				return webPanelTypeProvider.GetDefaultName(model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction transaction = ((PatternInstanceElement)this.BaseElement).Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CommandCreateSummaryPanel.CreateSummaryPanelParmRule(transaction);
		}

		/// <summary>
		/// Builds a parm rule with one "In:" entry per primary key attribute. For example, keys
		/// CustomerId and CountryId give "parm(In:CustomerId,In:CountryId);".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder a = new StringBuilder();
			a.Append("parm(");
			a.Append(string.Join(",", ((Transaction)trn).Structure.Root.PrimaryKey.ConvertAll<string>(trnAtt => "In:" + trnAtt.Name)));
			a.Append(");");
			return a.ToString();
		}
	}
}
