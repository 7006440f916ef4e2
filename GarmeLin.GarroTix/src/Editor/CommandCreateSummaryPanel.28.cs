/*
 * Creates a summary web panel for a pattern instance and links it back into that instance. Query
 * shows the command only while no summary is recorded yet. Exec first builds the panel in memory:
 * it uses the parent object's module and folder, sets the web form generator and copies the
 * security settings. It then asks the user for attributes and a layout. Only after the user
 * confirms does it write a parm rule from the transaction's primary key, generate the form
 * structure, store the panel on the instance and open it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Resources.Messages.CmdCreateSummaryPanel;
			}
		}

		/// <summary>
		/// True when the command runs on the "Transaction" element; Exec then stores the summary
		/// under a new child element instead of on the base element itself.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			if (BaseElement.Type == "Transaction")
				return true;
			else
				return false;
		}

		/// <summary>
		/// On a transaction element the command hides once an "entitySummary" child exists; on any
		/// other element it hides once "summaryPanelReference" holds a value.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				if (BaseElement.SelectSingleElement("entitySummary") != null)
					status.State = CommandState.Invisible;
				else
					status.State = CommandState.Enabled;
			}
			else if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
			{
				status.State = CommandState.Enabled;
			}
			else
			{
				status.State = CommandState.Invisible;
			}
		}

		/// <summary>
		/// Does nothing unless the parent object's "Security" property is true. The entity security
		/// name is used twice: once on the form's root node as the entity name, and once as the
		/// panel's permission prefix.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;
			if (BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
			{
				string entityFullSecurityName = BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
				webFormNode.EntityName = entityFullSecurityName;
				webFormNode.TransactionName = BaseElement.Instance.Parent.Name;
				webFormNode.StandardActivityType = "Display";
				webFormNode.ActivityName = BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entityFullSecurityName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
			Module module = (Module)BaseElement.Instance.Parent.Module;
			// Example: a parent named "Customer" gives "CustomerSummary"; if a web panel with that
			// name already exists in the module, a default name is requested instead.
			summaryPanel.Name = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formPart = summaryPanel.Parts.Get<FormDesignerPart>();
			// The form part gets the web panel generator manager here, before its root element is
			// read and cast to a designer node below.
			IGeneratorManager wfgeneratorManager = formPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id); // WebForm Generator
			formPart.SetGeneratorManager(wfgeneratorManager);

			BaseDesignerNode wfromNode = (BaseDesignerNode)formPart.RootElement;

			SetSecurityPropertiesToPanel(summaryPanel, wfromNode);

			CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

			SelectAttributesRenderDialog selectDialog = new SelectAttributesRenderDialog(BaseElement.Instance.Model, WebFormGenerators_Enum.Standard, "Popover");
			selectDialog.WebFormGenerator = WebFormGenerators_Enum.Standard;
			selectDialog.ShowDialog();

			// On any dialog result other than OK, Exec returns here, so no rules, structure or
			// instance link are added.
			bool callRefresh = false;
			bool useStandardAttributes = false;
			DynamicLayoutDefinition layoutDefinition = selectDialog.SelectedLayout;

			if (selectDialog.DialogResult == DialogResult.OK)
			{
				callRefresh = true;
				useStandardAttributes = selectDialog.UseStandardAttributes;
				layoutDefinition = selectDialog.SelectedLayout;
			}

			if (!callRefresh)
				return;

			AddRulesToPanel(summaryPanel);
			AttributesAdditionActionHelper.GenerateAttributesStructure(wfromNode, Datasource_Enum.Default, BaseElement.Instance.Parent, true, useStandardAttributes, layoutDefinition);

			PatternInstanceElement element;
			// In the transaction case, a new "entitySummary" child is created and inserted as the
			// first child to hold the panel reference.
			if (IsCommandExecutedFromTransaction())
			{
				element = BaseElement.Children.CreateChildElement("entitySummary");
				BaseElement.Children.Insert(0, element);
			}
			else
				element = BaseElement;

			element.Attributes["summaryPanel"] = summaryPanel;
			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// Keeps the base name when the module has no web panel of that name; otherwise returns the
		/// default name from the object type provider.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
			}

			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction transaction = BaseElement.Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
		}

		/// <summary>
		/// Writes one In parameter for each primary key attribute of the root level, in key order.
		/// Example: keys CustomerId and BranchId give "parm(In:CustomerId,In:BranchId);". The
		/// argument must be a Transaction, or the cast throws.
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("parm(");
			sb.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll<string>(new Converter<TransactionAttribute, string>(trnAtt => "In:" + trnAtt.Name))));
			sb.Append(");");

			return sb.ToString();
		}
	}
}
