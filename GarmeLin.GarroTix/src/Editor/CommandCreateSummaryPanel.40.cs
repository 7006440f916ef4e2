/*
 * Adds an editor command that creates a web panel, flagged as a web component, summarizing the
 * pattern instance's parent transaction, and links it to the instance. Query hides the command
 * once a summary link exists: on a "Transaction" element that means an "entitySummary" child, and
 * on any other element a set "summaryPanelReference" property. Exec builds and names the panel,
 * copies security settings, asks the user for a layout, writes a parm rule from the transaction's
 * primary key, generates the attribute structure, stores the panel on an element and opens it in
 * the editor.
 */
using System;
using System.Windows.Forms;

using Artech.Common.Framework.Commands;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Datasource;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		#region Properties
		public override string Text
		{
			get { return Resources.Messages.CmdCreateSummaryPanel; }
		}
		#endregion 

		/// <summary>
		/// Decides where the summary link is kept: a new child element when run on the transaction
		/// element, or the current element itself otherwise.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return (BaseElement.Type == "Transaction");
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				if (BaseElement.SelectSingleElement("entitySummary") != null)
				{				
					status.State = CommandState.Hidden;
					return;
				}

				status.State = CommandState.Enabled;
				return;
			}
			
			// On other elements the link is read from the element's own properties as a KB object
			// reference.
			if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
			{
				status.State = CommandState.Hidden;
				return;
			}

			status.State = CommandState.Enabled;
		}

		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			// Applies only when the parent object's "Security" property is true; the root designer
			// node is then treated as a WebFormNode and given the display activity, and the panel
			// gets the entity security name as its permission prefix.
			if (((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<bool>("Security"))
			{
				string entitySecurityName = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
				(node as WebFormNode).EntityName = entitySecurityName;
				(node as WebFormNode).TransactionName = BaseElement.Instance.Parent.Name;
				(node as WebFormNode).StandardActivityType = "Display";
				(node as WebFormNode).ActivityName = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
			Module summaryModule = (Module)BaseElement.Instance.Parent.Module;
			// For a parent named "Customer" this tries "CustomerSummary" and falls back to a
			// provider-made default name if that name is already taken.
			summaryPanel.Name = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", summaryModule);
			summaryPanel.Module = summaryModule;
			summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			FormDesignerPart designerPart = summaryPanel.Parts.Get<FormDesignerPart>();
			// The web panel generator manager is set before the root node is read, and that node
			// is filled in later by the security and structure steps.
			designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode node = designerPart.RootElement;
			SetSecurityPropertiesToPanel(summaryPanel, node);

			CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

			SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(BaseElement.Instance.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WebPanel, "Popover");
			dialog.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WebPanel;
			DynamicLayoutDefinition layout;
			
			// Cancelling returns before any rules, structure or element link are added, so the
			// pattern element is left unchanged.
			if (dialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			bool addDefaultActions = dialog.UseStandardAttributes;
			layout = dialog.SelectedLayout;

			AddRulesToPanel(summaryPanel);

			bool generateTransactionStructure = true;
			// The parent transaction is the datasource, and the dialog's choices decide default
			// actions and layout.
			AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.Transaction, BaseElement.Instance.Parent, generateTransactionStructure, addDefaultActions, layout);

			PatternInstanceElement summaryElement;

			if (IsCommandExecutedFromTransaction())
			{
				summaryElement = BaseElement.Children.CreateChildElement("entitySummary");
				// The new child is placed first; once it exists, Query hides the command on this
				// element.
				BaseElement.Children.Insert(0, summaryElement);
			}
			else
			{
				summaryElement = BaseElement;
			}

			summaryElement.Attributes["summaryPanel"] = summaryPanel;

			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			// The lookup covers only the target module, so the same name in another module does
			// not trigger the fallback.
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
		/// A primary key of CustomerId and OrderId gives "parm(In:CustomerId,In:OrderId);", and an
		/// empty key gives "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("parm(");
			sb.Append(string.Join(",", (trn as Transaction).Structure.Root.PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
			sb.Append(");");
			return sb.ToString();
		}

	}
}
