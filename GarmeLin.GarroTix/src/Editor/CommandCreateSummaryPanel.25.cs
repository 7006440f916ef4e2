/*
 * Creates a web panel that summarizes the current transaction, links it into the pattern instance
 * and opens it in the editor. Query hides the command once a summary panel exists. Exec builds the
 * panel in the transaction's module and copies its folder and security settings. It then asks the
 * user for attributes and a layout, sets a parm rule built from the primary key, and generates the
 * form's attributes. Finally it stores the panel on an "entitySummary" element. If the dialog is
 * cancelled, Exec returns before any pattern element is touched or the panel is opened.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.GarroTix.Resources;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Framework.Commands;

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdCreateSummaryPanel; }
		}

		// Checks that the command is executed from a transaction pattern element
		private bool IsCommandExecutedFromTransaction()
		{
			return this.BaseElement.Type == "Transaction";
		}

		/// <summary>
		/// The check depends on where the command runs. On the transaction element it looks for an
		/// existing "entitySummary" child. Anywhere else it reads the "summaryPanelReference"
		/// attribute of the current element.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (!IsCommandExecutedFromTransaction())
			{
				if (this.BaseElement.Attributes.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("summaryPanelReference") != null)
					status.State = CommandState.Invisible;
				else
					status.State = CommandState.Enabled;
			}
			else
			{
				if (this.BaseElement.SelectSingleElement("entitySummary") != null)
					status.State = CommandState.Invisible;
				else
					status.State = CommandState.Enabled;
			}
		}

		/// <summary>
		/// Does nothing unless the parent object's Security property is true. When it is, the
		/// entity security name is written both to the root form node and to the panel's
		/// IntegratedSecurityPermissionPrefix. The activity type is fixed to "Display".
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
		{

			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode mainNode = node as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode;
			Architecture.Common.Objects.KBObject parentObject = (Architecture.Common.Objects.KBObject)BaseElement.Instance.Parent;

			if (!parentObject.GetPropertyValue<bool>("Security"))
				return;

			string actLink = parentObject.GetPropertyValue<string>("EntitySecurityName");

			mainNode.EntityName = actLink;
			mainNode.TransactionName = parentObject.Name;

			mainNode.StandardActivityType = "Display";
			mainNode.ActivityName = parentObject.GetPropertyValue<string>("UserActivityDisplay");

			summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", actLink);
		}

		public override void Exec(CommandData cmdData)
		{
			Architecture.Common.Objects.KBObject parentObject = (Architecture.Common.Objects.KBObject)BaseElement.Instance.Parent;
			WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);

			Architecture.Common.Objects.Module module = parentObject.Module;
			// For example, transaction "Customer" gives "CustomerSummary", unless a web panel with
			// that name already exists in the module.
			summaryPanel.Name = GenerateObjectCandidateName(parentObject.Name + "Summary", module);

			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", parentObject.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			// The generator manager is set before the root element is read. That root node is
			// shared by the security setup and the attribute generation below.
			var part = summaryPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
			part.SetGeneratorManager(part.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)part.RootElement;

			SetSecurityPropertiesToPanel(summaryPanel, node);

			CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

			SelectAttributesRenderDialog selectAttributesDialog = new SelectAttributesRenderDialog(BaseElement.Instance.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.SmartDevices, "Popover");

			selectAttributesDialog.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.SmartDevices;
			bool usingStandardAttributes = false;
			Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition layout = null;

			// Only an OK result continues. The chosen layout and standard-attribute flag are
			// passed to GenerateAttributesStructure.
			if (selectAttributesDialog.ShowDialog() == DialogResult.OK)
			{
				usingStandardAttributes = selectAttributesDialog.UseStandardAttributes;
				layout = (Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition)selectAttributesDialog.SelectedLayout;
			}
			else
				return;

			AddRulesToPanel(summaryPanel);

			AttributesAdditionActionHelper.GenerateAttributesStructure(node,
				Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.AttributesOnly,
				parentObject,
				true,
				usingStandardAttributes,
				layout);

			PatternInstanceElement summaryElem;

			// From the transaction, a new "entitySummary" child is created and placed first among
			// its children. Otherwise the current element itself receives the panel reference.
			if (this.IsCommandExecutedFromTransaction())
			{
				summaryElem = (PatternInstanceElement)this.BaseElement.Children.CreateChildElement("entitySummary");
				this.BaseElement.Children.Insert(0, summaryElem);
			}
			else
				summaryElem = (PatternInstanceElement)BaseElement;

			summaryElem.Attributes["summaryPanel"] = summaryPanel;

			IDocumentManagerService documentManager = UIServices.DocumentManager;
			documentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// Uses baseName unchanged when no web panel of that qualified name exists in the module.
		/// Otherwise it asks the object type provider for a default web panel name derived from
		/// baseName.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Architecture.Common.Objects.Module module)
		{
			var kbName = WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName));
			if (kbName != null)
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
			else
				return baseName;
		}

		private void AddRulesToPanel(Jalnora.Genexus.Common.Objects.WebPanel summaryPanel)
		{
			var namesrx = BaseElement.Instance.Parent as Jalnora.Genexus.Common.Objects.Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(namesrx);
		}

		/// <summary>
		/// trn must be a Transaction. Each primary key attribute of the root level becomes an "In:"
		/// parameter. For example, keys CustomerId and CountryId give
		/// "parm(In:CustomerId,In:CountryId);".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("parm(");
			sb.Append(String.Join(",", ((Jalnora.Genexus.Common.Parts.TransactionLevel)(((Jalnora.Genexus.Common.Objects.Transaction)trn).Structure).Root)
				.PrimaryKey.ConvertAll<string>(trnAtt => "In:" + trnAtt.Name)));
			sb.Append(");");
			return sb.ToString();
		}
	}
}
