/*
 * Adds an editor command that creates a web panel summarizing the pattern instance's parent
 * transaction and links it back to the instance. Query disables the command once a summary panel
 * exists. From a Transaction element it looks for an existing entitySummary child; from any other
 * element it looks for a summaryPanelReference property. Exec builds and names the panel in the
 * parent's module, copies its folder, marks it as a web component, prepares the form designer root
 * and applies security settings. Only when the attribute dialog returns OK does it add the parm
 * rule and attribute structure, link the panel into the instance and open it.
 */
#pragma warning disable 1591
#pragma warning disable 1587
using System;
using System.Reflection;
using System.Text;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Impl;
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
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Editor;

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdCreateSummaryPanel; } }

		/// <summary>
		/// Query and Exec both branch on this: true when the command runs on the instance's
		/// Transaction element rather than on a summary element.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return (BaseElement.Type == "Transaction");
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				//If the transaction is already related to the summary panel could not be generated other summary panel from the transaction
				if (BaseElement.SelectSingleElement("entitySummary") != null)
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Visible;
			}
			else
			{
				//If summary panel has been already generated we cannot re-generate it again
				if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Visible;
			}
		}

		/// <summary>
		/// Set security properties to generated 
		/// </summary>
		/// <param name="summaryPanel"></param>
		/// <param name="node"></param>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;

			// The security fields are set only when the parent's Security property is true;
			// otherwise the panel and root node keep their defaults. The root node gets the entity
			// and transaction names, the Display activity type and the UserActivityDisplay
			// activity, and the panel's permission prefix uses the same entity security name.
			if (((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<bool>("Security"))
			{
				string entitySecurityName = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
				webFormNode.EntityName = entitySecurityName;

				webFormNode.TransactionName = BaseElement.Instance.Parent.Name;

				webFormNode.StandardActivityType = "Display";

				webFormNode.ActivityName = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");

				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
			// The same module is used for the name check and as the panel's Module, so the name is
			// tested where the panel will live.
			Jalnora.Architecture.Common.Objects.Module panelModule = (Jalnora.Architecture.Common.Objects.Module)BaseElement.Instance.Parent.Module;

			// For a parent named Customer the candidate is CustomerSummary; if that name is taken,
			// the object type provider supplies a default name instead.
			string summaryPanelBaseName = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", panelModule);

			summaryPanel.Name = summaryPanelBaseName;

			//Insert the generated panel into active module
			summaryPanel.Module = panelModule;

			summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			// Sets the standard preview dialog properties in the generated WebPanel
			BaseDesignerNode hiddenRootNode;
			FormDesignerPart formDesignerPart;

			formDesignerPart = summaryPanel.Parts.Get<FormDesignerPart>();
			// Selects the web panel designer's generator manager on the form part; the root node
			// read next is the one passed to the security and attribute-generation steps.
			formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			hiddenRootNode = formDesignerPart.RootElement;

			SetSecurityPropertiesToPanel(summaryPanel, hiddenRootNode);

			CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

			bool useStandardAttributes = false;
			DynamicLayoutDefinition selectedLayout = null;

			// The dialog is fixed to the Reflex generator and Popover; its standard-attributes and
			// layout choices feed GenerateAttributesStructure below.
			SelectAttributesRenderDialog selectAttributesRenderDialog = new SelectAttributesRenderDialog(BaseElement.Instance.Model, WebFormGenerators_Enum.Reflex, "Popover");
			selectAttributesRenderDialog.WebFormGenerator = WebFormGenerators_Enum.Reflex;
			if (selectAttributesRenderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				useStandardAttributes = selectAttributesRenderDialog.UseStandardAttributes;
				selectedLayout = selectAttributesRenderDialog.SelectedLayout;

				AddRulesToPanel(summaryPanel);

				// Fills the root node with attributes taken from the parent transaction's
				// structure.
				AttributesAdditionActionHelper.GenerateAttributesStructure(hiddenRootNode, Datasource_Enum.Structure, BaseElement.Instance.Parent, true, useStandardAttributes, selectedLayout);

				PatternInstanceElement summaryPanelInstanceElement;

				if (IsCommandExecutedFromTransaction())
				{
					// The new entitySummary child goes in at position 0, and its presence is what
					// Query later checks to disable the command.
					summaryPanelInstanceElement = BaseElement.Children.CreateChildElement("entitySummary"); //Value has to be the same as in Visual Patterns
					BaseElement.Children.Insert(0, summaryPanelInstanceElement); // Insert the element as first child
				}
				else
				{
					// Run from a summary element, the panel reference is stored on that element
					// itself.
					summaryPanelInstanceElement = BaseElement;
				}

				((PropertiesObject)summaryPanelInstanceElement.Attributes)["summaryPanel"] = summaryPanel;

				UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
			}
		}

		private string GenerateObjectCandidateName(string baseName, Jalnora.Architecture.Common.Objects.Module module)
		{
			// Only an existing WebPanel with the same module-qualified name counts as a clash.
			bool isModelNameAvailable = (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) == null);

			return (isModelNameAvailable) ? baseName : Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = BaseElement.Instance.Parent as Transaction;
			// Replaces any existing rules source with just the parm rule.
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
		}

		/// <summary>
		/// Builds one In parameter per primary key attribute of the root level. For a key of
		/// CustomerId and CountryId it returns parm(In:CustomerId,In:CountryId);, and an empty key
		/// gives parm();. The argument is cast to Transaction, so it must be one.
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder ruleBuilder = new StringBuilder();

			ruleBuilder.Append("parm(");
			ruleBuilder.Append(
				String.Join(",",((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(
				delegate (TransactionAttribute trnAtt) { return "In:" + trnAtt.Name; }
				)));
			ruleBuilder.Append(");");
			return ruleBuilder.ToString();
		}
	}
}
