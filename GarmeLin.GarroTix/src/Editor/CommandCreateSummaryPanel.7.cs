/*
 * Adds a pattern-editor command that creates a new web panel from the attributes of the pattern
 * instance's parent transaction. Query hides the command once a summary is linked. For a
 * Transaction element it checks for an "entitySummary" child, and for other elements it checks the
 * "summaryPanelReference" property. Exec names the panel, copies the folder, sets WEB_COMP,
 * applies security settings and shows an attribute layout dialog. Only when the user confirms does
 * it add a parm rule, generate the form structure, link the panel and open it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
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
		public override string Text
		{
			get
			{
				return Messages.CmdCreateSummaryPanel;
			}
		}
		/// <summary>
		/// True when the command runs on the element of type "Transaction", where the summary is
		/// kept in a child element rather than on the element itself.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return (BaseElement.Type == "Transaction");
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				// Hidden, not disabled, so each element can get a summary only once.
				if (BaseElement.SelectSingleElement("entitySummary") != null)
					status.State = CommandState.Invisible;
				else
					status.State = CommandState.Enabled;
			}
			else if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
				status.State = CommandState.Invisible;
			else
				status.State = CommandState.Enabled;
		}
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;
			// Security fields are copied only when the parent's Security property is true;
			// otherwise the form node and panel keep their defaults.
			if (((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<bool>("Security"))
			{
				string EntitySecurityName = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
				webFormNode.EntityName = EntitySecurityName;
				webFormNode.TransactionName = BaseElement.Instance.Parent.Name;
				webFormNode.StandardActivityType = "Display";
				webFormNode.ActivityName = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", EntitySecurityName);
			}
		}
		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
			Module module = (Module)BaseElement.Instance.Parent.Module;
			// For example, a parent named "Customer" first tries "CustomerSummary" in the parent's
			// module.
			summaryPanel.Name = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", module);
			summaryPanel.Module = module;
			((PropertiesObject)summaryPanel).SetPropertyValue("Folder", ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue("Folder"));
			((PropertiesObject)summaryPanel).SetPropertyValue("WEB_COMP", "Yes");
			FormDesignerPart webPanelDesignerPart = summaryPanel.Parts.Get<FormDesignerPart>();
			// Chooses the web panel designer's generator manager on the designer part before its
			// root node is read on the next line.
			webPanelDesignerPart.SetGeneratorManager(webPanelDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode processNode = (BaseDesignerNode)webPanelDesignerPart.RootElement;
			SetSecurityPropertiesToPanel(summaryPanel, processNode);
			CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);
			SelectAttributesRenderDialog attributesRenderDialog = new SelectAttributesRenderDialog(BaseElement.Instance.Model, WebFormGenerators_Enum.WorkWithGX, "Popover", false);
			attributesRenderDialog.WebFormGenerator = WebFormGenerators_Enum.WorkWithGX;
			attributesRenderDialog.ShowDialog();
			// On cancel Exec simply returns, so the panel built above is neither linked nor
			// opened.
			if (attributesRenderDialog.DialogResult == DialogResult.OK)
			{
				bool UseStandardAttributes = attributesRenderDialog.UseStandardAttributes;
				DynamicLayoutDefinition selectedLayout = attributesRenderDialog.SelectedLayout;
				AddRulesToPanel(summaryPanel);
				AttributesAdditionActionHelper.GenerateAttributesStructure(processNode, Datasource_Enum.EDIT, BaseElement.Instance.Parent, true, UseStandardAttributes, selectedLayout);
				PatternInstanceElement breadcrumb;
				if (IsCommandExecutedFromTransaction())
				{
					// The new child is inserted at index 0, so it becomes the first child of the
					// transaction element.
					breadcrumb = (PatternInstanceElement)BaseElement.Children.CreateChildElement("entitySummary");
					BaseElement.Children.Insert(0, breadcrumb);
				}
				else
				{
					breadcrumb = BaseElement;
				}
				// The same "summaryPanel" attribute is set whichever element was chosen above.
				breadcrumb.Attributes["summaryPanel"] = summaryPanel;
				UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
			}
		}
		/// <summary>
		/// Looks up only the exact base name in the given module. On a match it returns the object
		/// type provider's default name for that base, and the module is not passed to that call.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				string name = (string)Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
				return name;
			}
			return baseName;
		}
		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction t = BaseElement.Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(t);
		}
		/// <summary>
		/// Builds one "In:" parameter for each primary-key attribute, in key order. For example,
		/// the key CountryId, CustomerId gives "parm(In:CountryId,In:CustomerId);", and an empty
		/// key gives "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("parm(");
			sb.Append(string.Join(",", ((Transaction)trn).Structure.Root.PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
			sb.Append(");");
			return sb.ToString();
		}
	}
}
