/*
 * Creates a web panel that summarizes the transaction behind a pattern instance, and adds it as an
 * editor command. Query enables the command only while no summary is recorded. It checks for an
 * "entitySummary" child when run from a transaction element, and for the "summaryPanelReference"
 * property otherwise. Exec names and configures the panel from the parent object, applies security
 * settings to its form root, and asks the user for a layout. Only after OK does it add a parm
 * rule, generate the attribute structure, attach the panel to the pattern instance and open it for
 * editing.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text => Messages.CmdCreateSummaryPanel;

		/// <summary>
		/// Both Query and Exec branch on this check. A "Transaction" element gets its summary as a
		/// new child element, while any other element holds the summary itself.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return ((PatternInstanceElement) BaseElement).Type == "Transaction";
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				// A transaction element can have at most one "entitySummary" child, so the command
				// is disabled once one exists.
				if (((PatternInstanceElement) BaseElement).SelectSingleElement("entitySummary") != null)
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Enabled;
			}
			else
			{
				if (((PatternInstanceElement) BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") ==
				    (KBObjectReference) null)
				{
					status.State = CommandState.Enabled;
					return;
				}
				status.State = CommandState.Disabled;
			}
		}

		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = (object) node as WebFormNode;
			// Returns with nothing changed when the parent's "Security" property is false.
			// Otherwise the entity security name becomes both the form node's entity name and the
			// panel's permission prefix, alongside the display activity.
			if (!((PropertiesObject) ((KBObject) ((PatternInstanceElement) BaseElement).Instance).Parent).GetPropertyValue<bool>("Security"))
				return;
			string obj = ((PropertiesObject) ((KBObject) ((PatternInstanceElement) BaseElement).Instance).Parent).GetPropertyValue<string>(
				"EntitySecurityName");
			webFormNode.EntityName = obj;
			webFormNode.TransactionName = ((KBObject) ((PatternInstanceElement) BaseElement).Instance).Parent.Name;
			webFormNode.StandardActivityType = "Display";
			webFormNode.ActivityName =
				((PropertiesObject) ((KBObject) ((PatternInstanceElement) BaseElement).Instance).Parent).GetPropertyValue<string>(
					"UserActivityDisplay");
			string name = obj;
			summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", name);
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = new WebPanel(((KBObject) ((PatternInstanceElement) BaseElement).Instance).Model);
			Module module = ((KBObject) ((PatternInstanceElement) BaseElement).Instance).Parent.Module;
			// The candidate name is the parent name plus "Summary", so a parent "Customer" gives
			// "CustomerSummary". A substitute name is used if that name is already taken in the
			// module.
			summaryPanel.Name = GenerateObjectCandidateName(
				((KBObject) ((PatternInstanceElement) BaseElement).Instance).Parent.Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder",
				((PropertiesObject) ((KBObject) ((PatternInstanceElement) BaseElement).Instance).Parent).GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			FormDesignerPart part = summaryPanel.Parts.Get<FormDesignerPart>();
			// The generator manager must be set before the root element is read, because the
			// security settings and generated attributes are applied to that root.
			part.SetGeneratorManager(part.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode rootElement = (BaseDesignerNode) part.RootElement;
			SetSecurityPropertiesToPanel(summaryPanel, rootElement);

			CommandHelpers.CheckResourcesVersion(((KBObject) ((PatternInstanceElement) BaseElement).Instance).Model);

			SelectAttributesRenderDialog renderDialog = new SelectAttributesRenderDialog(
				((KBObject) ((PatternInstanceElement) BaseElement).Instance).Model,
				WebFormGenerators_Enum.GXW0062K2B_BC, "Popover");
			renderDialog.WebFormGenerator = WebFormGenerators_Enum.GXW0062K2B_BC;
			renderDialog.ShowDialog();
			bool flag = false;
			bool useStandardAttributes = false;
			DynamicLayoutDefinition selectedLayout = renderDialog.SelectedLayout;
			// Only OK accepts the dialog. The layout is read beforehand but is used only on this
			// path.
			if (renderDialog.DialogResult == DialogResult.OK)
			{
				flag = true;
				useStandardAttributes = renderDialog.UseStandardAttributes;
			}

			// On cancel the new panel gets no rules and no link to the pattern instance, and it is
			// not opened.
			if (!flag)
				return;

			AddRulesToPanel(summaryPanel);

			// Builds the panel form from the parent transaction's attributes, using the chosen
			// layout and the standard-attributes choice.
			AttributesAdditionActionHelper.GenerateAttributesStructure(rootElement, Datasource_Enum.Transaction,
				((KBObject) ((PatternInstanceElement) BaseElement).Instance).Parent, true, useStandardAttributes,
				selectedLayout);

			PatternInstanceElement summaryElement;
			if (IsCommandExecutedFromTransaction())
			{
				PatternInstanceElementChildren children = ((PatternInstanceElement) BaseElement).Children;
				summaryElement = children.CreateChildElement("entitySummary");
				// Inserting at index 0 places the summary element first among the children.
				children.Insert(0, summaryElement);
			}
			else
			{
				summaryElement = (PatternInstanceElement) BaseElement;
			}
			summaryElement.Attributes["summaryPanel"] = (object) summaryPanel;

			UIServices.DocumentManager.OpenDocument((KBObject) summaryPanel, new OpenDocumentOptions());
		}

		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			// Only the base name itself is checked. If a web panel with that name exists, the
			// object type provider returns a default name derived from baseName.
			if (WebPanel.Get(((KBObject) ((PatternInstanceElement) BaseElement).Instance).Model, new QualifiedName(module, baseName)) != null)
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(((KBObject) ((PatternInstanceElement) BaseElement).Instance).Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = ((KBObject) ((PatternInstanceElement) BaseElement).Instance).Parent as Transaction;
			summaryPanel.Rules.Source = CommandCreateSummaryPanel.CreateSummaryPanelParmRule((object) trn);
		}

		/// <summary>
		/// Lists every root-level primary-key attribute as an input parameter in key order. Keys
		/// CustomerId and BranchId give "parm(In:CustomerId,In:BranchId);", and an empty key gives
		/// "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("parm(");
			stringBuilder.Append(string.Join(",", ((Transaction) trn).Structure.Root.PrimaryKey.ConvertAll<string>((Converter<TransactionAttribute, string>) (trnAtt => "In:" + trnAtt.Name))));
			stringBuilder.Append(");");
			return stringBuilder.ToString();
		}
	}
}
