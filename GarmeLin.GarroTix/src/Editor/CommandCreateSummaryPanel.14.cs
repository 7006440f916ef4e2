/*
 * Creates a web panel that summarizes the entity behind the current pattern instance, as a web
 * component whose parameters are the transaction's primary key. Query enables the command only
 * while no summary is linked: on a Transaction element that means no "entitySummary" child, and on
 * other elements an unset "summaryPanelReference" property. Exec names and places the panel,
 * applies security settings, asks the user for a layout, writes the parm rule and attribute
 * structure, links the panel to an element and opens it. Cancelling the dialog returns before the
 * rules, attributes and link are added.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using GarmeLin.GarroTix.Resources;
using Jalnora.Packages.Patterns;
using GarmeLin.GarroTix.Common.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Genexus.Common.Parts.Attribute;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Objects.Rules;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.GarroTix.Resources.Messages.CmdCreateSummaryPanel; }
		}
		private bool IsCommandExecutedFromTransaction()
		{
			if (BaseElement.Type == "Transaction")
				return true;
			else
				return false;
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				// An existing "entitySummary" child means a summary already exists, so the command
				// is disabled rather than allowing a second one.
				if (((PatternInstanceElement)BaseElement).SelectSingleElement("entitySummary") != null)
				{
					status.State = CommandState.Disabled;
					return;
				}
			}
			else if ((((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference")) != null)
			{
				status.State = CommandState.Disabled;
				return;
			}
			status.State = CommandState.Enabled;
		}
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;

			string securitySuffix = null;

			// The security flag is read from the parent instance's properties; when it is false
			// neither the form node nor the panel is changed.
			if (((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<bool>("Security"))
			{
				securitySuffix = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
				webFormNode.EntityName = securitySuffix;
				webFormNode.TransactionName = BaseElement.Instance.Parent.Name;

				webFormNode.StandardActivityType = "Display";

				webFormNode.ActivityName = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");

				// The panel's permission prefix reuses the entity security name that was just
				// given to the form node, so both carry the same value.
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", securitySuffix);
			}
		}
		public override void Exec(CommandData cmdData)
		{
			// Create Web Object
			WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);

			// Module
			Module module = (Module)BaseElement.Instance.Parent.Module;
			// The candidate is the parent entity name plus "Summary", for example "Customer"
			// becomes "CustomerSummary", unless that name is already taken in the module.
			summaryPanel.Name = GenerateObjectCandidateName(((Entity)BaseElement.Instance.Parent).Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue("Folder"));
			// Setting WEB_COMP to "Yes" builds the panel as a web component rather than a
			// standalone page.
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			// Add standard structure
			FormDesignerPart part = summaryPanel.Parts.Get<FormDesignerPart>();
			// Picks the web panel designer's generator manager for the form part; the root node
			// read next is the one that receives the security settings and the generated
			// attributes.
			part.SetGeneratorManager(part.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode rootNode = (BaseDesignerNode)part.RootElement;

			SetSecurityPropertiesToPanel(summaryPanel, rootNode);
			// Check Resource Version
			CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

			SelectAttributesRenderDialog renderDialog = new SelectAttributesRenderDialog((KBModel)BaseElement.Instance.Model, WebFormGenerators_Enum.WebComponent, "Popover");
			renderDialog.WebFormGenerator = WebFormGenerators_Enum.WebComponent;

			bool useStandardAttributes = false;
			DynamicLayoutDefinition layoutDefinition = null;
			// Any result other than OK leaves the rules, attribute structure and element link
			// unset, and the panel is not opened.
			if (renderDialog.ShowDialog() != DialogResult.OK)
				return;

			layoutDefinition = (DynamicLayoutDefinition)renderDialog.SelectedLayout;
			useStandardAttributes = renderDialog.UseStandardAttributes;

			AddRulesToPanel(summaryPanel);

			// Fills the root node with the parent's attributes from the contextual datasource,
			// using the layout and the standard-attributes choice taken from the dialog.
			AttributesAdditionActionHelper.GenerateAttributesStructure(rootNode, Datasource_Enum.Contextual, BaseElement.Instance.Parent, true, useStandardAttributes, layoutDefinition);

			PatternInstanceElement element;
			// From a Transaction element, a new "entitySummary" child is created and inserted at
			// index 0 so it comes first among the children; otherwise the current element holds
			// the link itself.
			if (IsCommandExecutedFromTransaction())
			{
				// Create element and set it to Transaction
				element = ((PatternInstanceElement)BaseElement).Children.CreateChildElement("entitySummary");

				((BaseCollection<PatternInstanceElement>)((PatternInstanceElement)BaseElement).Children)
					.Insert(0, element);
			}
			else
			{
				element = (PatternInstanceElement)BaseElement;
			}

			element.Attributes["summaryPanel"] = summaryPanel;

			// Open Web object
			Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			QualifiedName name = new QualifiedName(module, baseName);
			// Only when a web panel with this qualified name already exists is the object type
			// provider asked for a default name; otherwise the base name is used unchanged.
			if (Jalnora.Genexus.Common.Objects.WebPanel.Get(BaseElement.Instance.Model, name) != null)
			{
				IObjectTypeProvider provider = Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider();
				return provider.GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
			}

			return baseName;
		}
		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = BaseElement.Instance.Parent as Transaction;

			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
		}

		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("parm(");
			// Each primary key attribute becomes an "In:" parameter in key order, so a key of
			// CustomerId and BranchId gives "parm(In:CustomerId,In:BranchId);".
			stringBuilder.Append(string.Join(",", ((Transaction)trn).Structure.Root.PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
			stringBuilder.Append(");");
			return stringBuilder.ToString();
		}
	}
}
