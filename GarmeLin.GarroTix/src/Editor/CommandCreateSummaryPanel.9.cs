/*
 * Creates a summary Web Panel for the transaction behind a pattern instance and links it back to
 * the pattern element. Query offers the command only while no summary exists: from a Transaction
 * element there must be no "entitySummary" child, and from any other element no
 * "summaryPanelReference" value. Exec builds the panel in the parent's module and folder as a web
 * component, prepares its form root, and asks the user for a layout. Only after OK does it add the
 * parm rule, generate the attribute structure, record the panel and open it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdCreateSummaryPanel; }
		}

		private bool IsCommandExecutedFromTransaction()
		{
			return BaseElement.Type == "Transaction";
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				// An existing entitySummary child means a summary was already made, so the command
				// is disabled to avoid a second one.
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
				// Outside a Transaction element the reference is stored on the element itself, and
				// null means no panel is linked yet.
				if (BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference") == null)
				{
					status.State = CommandState.Enabled;
				}
				else
				{
					status.State = CommandState.Disabled;
				}
			}
		}

		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode panelNode = node as WebFormNode;

			// Security values are copied only when the parent's Security property is true; the
			// entity security name is used both as the node's entity and as the panel's permission
			// prefix.
			if (BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
			{
				string entityId = BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
				panelNode.EntityName = entityId;
				panelNode.TransactionName = (BaseElement.Instance.Parent as Jalnora.Udm.Framework.Entity).Name;
				panelNode.StandardActivityType = "Display";
				panelNode.ActivityName = BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entityId);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel;
			Module module;
			BaseDesignerNode node;
			SelectAttributesRenderDialog form;
			bool popup;

			summaryPanel = new WebPanel(BaseElement.Instance.Model);
			module = BaseElement.Instance.Parent.Module;

			// The base name is the parent's name plus "Summary", so a parent named Customer gives
			// CustomerSummary unless that name is already taken.
			summaryPanel.Name = GenerateObjectCandidateName((BaseElement.Instance.Parent as Jalnora.Udm.Framework.Entity).Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart principalPart = summaryPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();

			// The web panel generator manager is set before the root node is read and filled.
			principalPart.SetGeneratorManager(principalPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));

			node = principalPart.RootElement;

			SetSecurityPropertiesToPanel(summaryPanel, node);

			CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

			form = new SelectAttributesRenderDialog(BaseElement.Instance.Model, WebFormGenerators_Enum.QClass, "Popover");
			form.WebFormGenerator = WebFormGenerators_Enum.QClass;
			form.ShowDialog();
			// If the user cancels, the panel built above is never given rules, never linked to the
			// pattern element and never opened.
			if (form.DialogResult == DialogResult.OK)
			{
				popup = form.UseStandardAttributes;
				Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition layout = (Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition)form.SelectedLayout;

				AddRulesToPanel(summaryPanel);
				AttributesAdditionActionHelper.GenerateAttributesStructure(
					node,
					Datasource_Enum._Default,
					BaseElement.Instance.Parent,
					true,
					popup,
					layout);

				PatternInstanceElement patternElement;
				if (IsCommandExecutedFromTransaction())
				{
					// From a Transaction element, a new entitySummary child is created and
					// inserted at position 0. Otherwise the current element takes the panel.
					patternElement = (PatternInstanceElement)BaseElement.Children.CreateChildElement("entitySummary");
					BaseElement.Children.Insert(0, patternElement);
				}
				else
				{
					patternElement = BaseElement;
				}
				patternElement.Attributes["summaryPanel"] = summaryPanel;

				Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
			}
		}

		private string GenerateObjectCandidateName(string baseName, Jalnora.Architecture.Common.Objects.Module module)
		{
			// A clash is checked only within the given module; on a clash the object type provider
			// supplies a default Web Panel name derived from the base name.
			if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction transaction = BaseElement.Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
		}

		/// <summary>
		/// Each primary key attribute becomes an input parameter in key order, so the keys
		/// CustomerId and OrderId give "parm(In:CustomerId,In:OrderId);".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("parm(");
			sb.Append(String.Join(",", ((Transaction)trn).Structure.Root.PrimaryKey.ConvertAll<string>(trnAtt => ("In:" + trnAtt.Name))));
			sb.Append(");");
			return sb.ToString();
		}
	}
}
