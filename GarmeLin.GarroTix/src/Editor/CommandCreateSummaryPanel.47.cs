/*
 * Creates a summary web panel for the transaction that owns the current pattern instance and links
 * it to the instance. Query enables the command only while no summary exists: on a Transaction
 * element, when it has no entitySummary child; elsewhere, when summaryPanelReference is unset.
 * Exec builds a web component panel named after the transaction and prepares its designer and
 * security. It then asks the user for attribute and layout choices. It writes a parm rule and the
 * attribute structure, stores the panel on the element and opens it.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text => Messages.CmdCreateSummaryPanel;

		/// <summary>
		/// The element's Type string picks one of the two modes that both Query and Exec branch on.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return BaseElement.Type == @"Transaction";
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				if (BaseElement.SelectSingleElement("entitySummary") != null)
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Enabled;
			}
			else
			{
				if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Enabled;
			}
		}

		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;
			// Security values are copied only when the parent's Security property is true;
			// otherwise the form node and panel keep their defaults.
			if (((BaseElement.Instance as KBObject).Parent as PropertiesObject).GetPropertyValue<bool>("Security"))
			{
				string entitySecurityName = ((BaseElement.Instance as KBObject).Parent as PropertiesObject).GetPropertyValue<string>("EntitySecurityName");
				// The same entity security name becomes the form's entity and the panel's
				// permission prefix, tied to the display activity.
				webFormNode.EntityName = entitySecurityName;
				webFormNode.TransactionName = (BaseElement.Instance as KBObject).Parent.Name;
				webFormNode.StandardActivityType = "Display";
				webFormNode.ActivityName = ((BaseElement.Instance as KBObject).Parent as PropertiesObject).GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			bool attributesAdded = false;
			DynamicLayoutDefinition selectedLayout = null;
			WebPanel panel = new WebPanel(((BaseElement.Instance as KBObject).Parent as KBObject).Model);
			Module module = (Module)((BaseElement.Instance as KBObject).Parent as KBObject).Module;
			// For a transaction named Customer this yields CustomerSummary, unless a web panel
			// with that name already exists in the module.
			panel.Name = GenerateObjectCandidateName((((BaseElement.Instance as KBObject).Parent as KBObject).Name) + @"Summary", module);
			panel.Module = module;
			panel.SetPropertyValue("Folder", ((BaseElement.Instance as KBObject).Parent as PropertiesObject).GetPropertyValue(@"Folder"));
			panel.SetPropertyValue("WEB_COMP", "Yes");

			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formPart = panel.Parts.Get<FormDesignerPart>();
			// The designer's generator manager is set before its root node is read, and that node
			// then receives the security and attribute settings.
			formPart.SetGeneratorManager(formPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			var node = (BaseDesignerNode)formPart.RootElement;
			SetSecurityPropertiesToPanel(panel, node);
			CommandHelpers.CheckResourcesVersion(((BaseElement.Instance as KBObject).Parent as KBObject).Model);

			SelectAttributesRenderDialog d = new SelectAttributesRenderDialog(panel.Model, WebFormGenerators_Enum.K2B, "Popover");
			d.WebFormGenerator = WebFormGenerators_Enum.K2B;
			// On cancel, Exec returns before any rules, structure or link are written.
			if (d.ShowDialog() == DialogResult.OK)
			{
				attributesAdded = d.UseStandardAttributes;
				selectedLayout = (DynamicLayoutDefinition)d.SelectedLayout;
			}
			else
				return;

			AddRulesToPanel(panel);
			AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.structure, (BaseElement.Instance as KBObject).Parent, true, attributesAdded, selectedLayout);

			PatternInstanceElement summaryElement;
			if (IsCommandExecutedFromTransaction())
			{
				// The new entitySummary child is inserted at index 0, so it comes before the
				// element's other children.
				summaryElement = BaseElement.Children.CreateChildElement("entitySummary");
				BaseElement.Children.Insert(0, summaryElement);
			}
			else
				summaryElement = BaseElement;

			// This assignment ties the panel to the instance in both modes, which Query later
			// reads to disable the command.
			summaryElement.Attributes["summaryPanel"] = panel;
			(UIServices.DocumentManager as IDocumentManagerService).OpenDocument(panel, new OpenDocumentOptions());
		}

		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			// The existence check runs once; when the base name is taken, the type provider's
			// default name for a web panel is returned without checking it here again.
			if (WebPanel.Get(((BaseElement.Instance as KBObject).Parent as KBObject).Model, new QualifiedName(module, baseName)) != null)
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(((BaseElement.Instance as KBObject).Parent as KBObject).Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));

			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction transaction = ((BaseElement.Instance as KBObject).Parent as KBObject) as Transaction;

			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
		}

		/// <summary>
		/// The object passed in must be a Transaction whose structure root is a TransactionLevel.
		/// Each primary key attribute becomes an In parameter, in key order. For example, a key of
		/// CustomerId and AddressId gives parm(In:CustomerId,In:AddressId);.
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder parmRule = new StringBuilder();
			parmRule.Append("parm(");
			parmRule.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(trnAtt => @"In:" + trnAtt.Name)));
			parmRule.Append(");");

			return parmRule.ToString();
		}
	}
}
