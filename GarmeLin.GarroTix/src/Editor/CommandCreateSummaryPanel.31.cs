/*
 * Adds an editor command that creates a web panel summarizing the transaction behind a pattern
 * instance and links that panel back into the instance. Query hides the command once a summary
 * exists: on a Transaction element it looks for an entitySummary child, on other elements for a
 * summaryPanelReference attribute. Exec builds the panel, names it uniquely in the parent's
 * module, copies the folder and security settings, and asks the user for an attribute layout. It
 * then writes a parm rule from the primary key, generates the form attributes, and records the
 * panel on the element before opening it. Exec returns without touching the instance if the dialog
 * is not confirmed.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework;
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
using Artech.Udm.Framework;
using Artech.Genexus.Common;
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
		/// The element type also decides where Exec stores the panel: a Transaction element gets a
		/// new entitySummary child, while any other element holds the panel itself.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return BaseElement.Type == "Transaction";
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				if (BaseElement.SelectSingleElement("entitySummary") != null)
				{
					status.State = CommandState.Invisible;
					return;
				}
				status.State = CommandState.Enabled;
				return;
			}
			if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
			{
				status.State = CommandState.Invisible;
				return;
			}
			status.State = CommandState.Enabled;
		}

		/// <summary>
		/// Does nothing unless the parent object's Security property is true. The parent's
		/// EntitySecurityName goes into both the form root node and the panel's
		/// IntegratedSecurityPermissionPrefix. The parent's UserActivityDisplay becomes the node's
		/// activity, with the Display activity type.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;
			if (!((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<bool>("Security"))
			{
				return;
			}
			string text = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
			webFormNode.EntityName = text;
			webFormNode.TransactionName = BaseElement.Instance.Parent.Name;
			webFormNode.StandardActivityType = "Display";
			webFormNode.ActivityName = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
			summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", text);
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel webPanel = new WebPanel((KBModel)BaseElement.Instance.Model);
			Module module = (Module)BaseElement.Instance.Parent.Module;
			// For example, a parent named Customer gives the candidate CustomerSummary, which is
			// kept if no web panel of that name exists in the module.
			string name = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", module);
			webPanel.Name = name;
			webPanel.Module = module;
			webPanel.SetPropertyValue("Folder", ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue("Folder"));
			webPanel.SetPropertyValue("WEB_COMP", "Yes");
			FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
			formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			// This root node is the node that both the security setup and the attribute generation
			// below fill in.
			BaseDesignerNode node = (BaseDesignerNode)formDesignerPart.RootElement;
			SetSecurityPropertiesToPanel(webPanel, node);
			CommandHelpers.CheckResourcesVersion((KBModel)BaseElement.Instance.Model);
			SelectAttributesRenderDialog selectAttributesRenderDialog = new SelectAttributesRenderDialog((KBModel)BaseElement.Instance.Model, WebFormGenerators_Enum.VWA, "Popover");
			selectAttributesRenderDialog.WebFormGenerator = WebFormGenerators_Enum.VWA;
			selectAttributesRenderDialog.ShowDialog();
			bool allowAttributeAdditionAcrossDataSources = false;
			DynamicLayoutDefinition selectedLayout = selectAttributesRenderDialog.SelectedLayout;
			// On any result other than OK, the panel built so far is neither recorded on the
			// instance nor opened.
			if (selectAttributesRenderDialog.DialogResult != DialogResult.OK)
			{
				return;
			}
			allowAttributeAdditionAcrossDataSources = selectAttributesRenderDialog.UseStandardAttributes;
			selectedLayout = selectAttributesRenderDialog.SelectedLayout;
			AddRulesToPanel(webPanel);
			// Fills the root node from the parent's primary data source, using the
			// standard-attributes choice and the layout picked in the dialog.
			AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.Primary, BaseElement.Instance.Parent, true, allowAttributeAdditionAcrossDataSources, selectedLayout);
			PatternInstanceElement parentElement;
			if (IsCommandExecutedFromTransaction())
			{
				parentElement = BaseElement.Children.CreateChildElement("entitySummary");
				// Inserting at index 0 puts the new summary element first among the element's
				// children.
				BaseElement.Children.Insert(0, parentElement);
			}
			else
			{
				parentElement = BaseElement;
			}
			((PropertiesObject)parentElement.Attributes)["summaryPanel"] = webPanel;
			UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// Asks the object type provider for a default name only when a web panel with this
		/// qualified name already exists.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get((KBModel)BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				return (((IObjectTypeProvider)((AbstractPackage)Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage).GetObjectTypeProvider()).GetDefaultName((KBModel)BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel)) as string);
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = BaseElement.Instance.Parent as Transaction;
			RulesPart rules = summaryPanel.Rules;
			string value = CreateSummaryPanelParmRule(trn);
			rules.Source = value;
		}

		/// <summary>
		/// Builds the rule from the root level's primary key only, marking each attribute as In.
		/// For example, a key of CustomerId and CountryId gives
		/// "parm(In:CustomerId,In:CountryId);", and an empty key gives "parm();". The argument must
		/// be a Transaction, or the cast throws.
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("parm(");
			stringBuilder.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(new Converter<TransactionAttribute, string>(trnAtt => "In:" + trnAtt.Name))));
			stringBuilder.Append(");");
			return stringBuilder.ToString();
		}
	}
}
