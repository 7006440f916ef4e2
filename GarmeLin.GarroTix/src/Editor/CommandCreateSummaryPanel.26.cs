/*
 * Creates a summary web panel for the parent transaction of a pattern instance element. Query
 * enables the command only while no summary exists yet. On a Transaction element that means no
 * "entitySummary" child; elsewhere it means no "summaryPanelReference" attribute. Exec builds the
 * panel, names it, copies folder and security settings, and asks the user how to render
 * attributes. It then writes a parm rule from the primary key, generates the form structure, links
 * the panel to the element and opens it.
 */
using System;
using System.Text;
using System.Linq;

using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{ get { return Messages.CmdCreateSummaryPanel; } }

		/// <summary>
		/// The element type also decides where Exec stores the panel: in a new child element, or on
		/// the current element.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return BaseElement.Type == "Transaction";
		}

		/// <summary>
		/// Disabling the command once a summary exists keeps Exec from adding a second one.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				if (BaseElement.SelectSingleElement("entitySummary") != null)
				{
					status.State = CommandState.Disabled;
				}
				else
				{
					status.State = CommandState.Enabled;
				}
			}
			else
			{
				if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
				{
					status.State = CommandState.Disabled;
				}
				else
				{
					status.State = CommandState.Enabled;
				}
			}
		}

		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;
			// Runs only when the parent transaction has Security set; otherwise the form node and
			// panel keep their defaults.
			if(BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
			{
				string entitySecurityName = BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");

				webFormNode.EntityName = entitySecurityName;
				webFormNode.TransactionName = BaseElement.Instance.Parent.Name;
				webFormNode.StandardActivityType = "Display";
				webFormNode.ActivityName = BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");

				// The panel's permission prefix is the same entity name given to the form node
				// above.
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
			Module module = BaseElement.Instance.Parent.Module;
			// For example, parent "Customer" gives "CustomerSummary", or a provider-chosen name if
			// that one is already taken in the module.
			summaryPanel.Name = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			// search web form part
			var webFormElement = summaryPanel.Parts.Get<FormDesignerPart>();
			webFormElement.SetGeneratorManager(webFormElement.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));

			var node = webFormElement.RootElement as BaseDesignerNode;

			SetSecurityPropertiesToPanel(summaryPanel, node);

			CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

			SelectAttributesRenderDialog selectAttributesRenderDialog = new SelectAttributesRenderDialog(BaseElement.Instance.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.New, "Popover");
			selectAttributesRenderDialog.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.New;
			// Cancelling returns before rules, structure or the element link are written, so the
			// element stays unlinked and the panel is not opened.
			if (selectAttributesRenderDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			bool useStandardAttributes = selectAttributesRenderDialog.UseStandardAttributes;
			Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition selectedLayout = selectAttributesRenderDialog.SelectedLayout;

			AddRulesToPanel(summaryPanel);

			// Builds the form from the parent's attributes, using the user's choices from the
			// dialog.
			AttributesAdditionActionHelper.GenerateAttributesStructure(node, Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.SDT, BaseElement.Instance.Parent, true, useStandardAttributes, selectedLayout);

			PatternInstanceElement element;
			if (IsCommandExecutedFromTransaction())
			{
				element = BaseElement.Children.CreateChildElement("entitySummary");
				((PatternInstanceElementChildren)BaseElement.Children).Insert(0, element);
			}
			else
			{
				element = BaseElement;
			}
			element.Attributes["summaryPanel"] = summaryPanel;

			IDocumentManagerService documentManagerService = UIServices.DocumentManager;
			documentManagerService.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			// Returns baseName unchanged when no web panel with that qualified name exists.
			// Otherwise it defers to the designer package's default-name logic for web panels.
			if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				Jalnora.SELDAZO.ObjectDesigner.Package package = Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage;
				IObjectTypeProvider objectProvider = package.GetObjectTypeProvider();
				return objectProvider.GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = BaseElement.Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
		}

		/// <summary>
		/// Joins the root level's primary key attributes as In: parameters. For example, key
		/// CustomerId, BranchId gives "parm(In:CustomerId,In:BranchId);". The casts throw if trn is
		/// not a Transaction.
		/// </summary>
		public static string CreateSummaryPanelParmRule(Object trn)
		{
			StringBuilder parmRuleBuilder = new StringBuilder();
			parmRuleBuilder.Append("parm(");
			parmRuleBuilder.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll((TransactionAttribute trnAtt) => "In:" + trnAtt.Name)));
			parmRuleBuilder.Append(");");
			return parmRuleBuilder.ToString();
		}
	}
}
