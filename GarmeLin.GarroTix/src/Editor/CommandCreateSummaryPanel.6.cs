/*
 * Creates a web-component web panel that summarizes the pattern instance's parent transaction.
 * Query enables the command only while no summary exists: on a Transaction element it looks for an
 * "entitySummary" child, and on any other element for a "summaryPanelReference" property. Exec
 * builds and names the panel, copies the folder and security settings, and asks the user for
 * rendering options. It then writes a parm rule from the primary key and generates the form
 * attributes. Finally it records the panel on a new or existing element and opens it.
 */
using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdCreateSummaryPanel; }
		}

		/// <summary>
		/// Tells apart a run on the Transaction element itself from a run on an existing summary
		/// element; both Query and Exec branch on this.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return this.BaseElement.Type == "Transaction";
		}

		/// <summary>
		/// The command is disabled once a summary exists, so a second run cannot add a duplicate
		/// "entitySummary" child or replace an assigned panel.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (this.IsCommandExecutedFromTransaction())
			{
				if (this.BaseElement.SelectSingleElement("entitySummary") != null)
				{
					status.State = CommandState.Disabled;
					return;
				}
			}
			else if (((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
			{
				status.State = CommandState.Disabled;
				return;
			}
			status.State = CommandState.Enabled;
		}
		
		/// <summary>
		/// Acts only when the parent's "Security" property is true; otherwise the form keeps its
		/// defaults. It casts the node to WebFormNode and the parent to Entity without checks. The
		/// panel is bound to the "Display" activity named by "UserActivityDisplay", and its
		/// permission prefix is the entity security name.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;
			if (((PropertiesObject)this.BaseElement.Instance.Parent).GetPropertyValue<bool>("Security"))
			{
				string entitySecurityName = ((PropertiesObject)this.BaseElement.Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
				webFormNode.EntityName = entitySecurityName;
				webFormNode.TransactionName = (BaseElement.Instance.Parent as Entity).Name;
				webFormNode.StandardActivityType = "Display";
				webFormNode.ActivityName = ((PropertiesObject)this.BaseElement.Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
			}
		}
		
		public override void Exec(CommandData cmdData)
		{
			WebPanel webPanel = new WebPanel(this.BaseElement.Instance.Model);
			Module module = this.BaseElement.Instance.Parent.Module;
			webPanel.Name = this.GenerateObjectCandidateName((this.BaseElement.Instance.Parent as Entity).Name + "Summary", module);
			webPanel.Module = module;
			webPanel.SetPropertyValue("Folder", ((PropertiesObject)this.BaseElement.Instance.Parent).GetPropertyValue("Folder"));
			webPanel.SetPropertyValue("WEB_COMP", "Yes");
			FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
			// The generator manager is set before the root node is read, because both the security
			// step and attribute generation work on that root node.
			formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode baseDesignerNode = formDesignerPart.RootElement as BaseDesignerNode;
			this.SetSecurityPropertiesToPanel(webPanel, baseDesignerNode);
			CommandHelpers.CheckResourcesVersion(this.BaseElement.Instance.Model);
			SelectAttributesRenderDialog selectAttributesRenderDialog = new SelectAttributesRenderDialog(this.BaseElement.Instance.Model, WebFormGenerators_Enum.HTML, "Popover", false);
			selectAttributesRenderDialog.WebFormGenerator = WebFormGenerators_Enum.HTML;
			// On cancel, nothing is recorded on the pattern instance and the panel is not opened.
			if (selectAttributesRenderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}
			bool flag = selectAttributesRenderDialog.UseStandardAttributes;
			DynamicLayoutDefinition selectedLayout = selectAttributesRenderDialog.SelectedLayout;
			this.AddRulesToPanel(webPanel);
			// Builds the form's attributes from the parent transaction, using either the standard
			// attributes or the layout chosen in the dialog.
			AttributesAdditionActionHelper.GenerateAttributesStructure(baseDesignerNode, Datasource_Enum.Transaction, this.BaseElement.Instance.Parent, true, flag, selectedLayout);
			PatternInstanceElement patternInstanceElement;
			if (this.IsCommandExecutedFromTransaction())
			{
				// Inserting at index 0 places the new summary element first among the children.
				patternInstanceElement = this.BaseElement.Children.CreateChildElement("entitySummary");
				this.BaseElement.Children.Insert(0, patternInstanceElement);
			}
			else
			{
				patternInstanceElement = (PatternInstanceElement)this.BaseElement;
			}
			((PropertiesObject)patternInstanceElement.Attributes)["summaryPanel"] = webPanel;
			UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}
		
		/// <summary>
		/// Keeps the base name when no web panel with that name exists in the module. Otherwise it
		/// falls back to the object type provider's default web panel name derived from baseName.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get(this.BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(this.BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction transaction = this.BaseElement.Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CommandCreateSummaryPanel.CreateSummaryPanelParmRule(transaction);
		}

		/// <summary>
		/// Each primary-key attribute of the root level becomes an input parameter. For example, a
		/// key of CustomerId and OrderId yields "parm(In:CustomerId,In:OrderId);", and an empty key
		/// yields "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append("parm(");
			stringBuilder.Append(string.Join(",", (trn as Transaction).Structure.Root.PrimaryKey.ConvertAll<string>((TransactionAttribute trnAtt) => { return "In:" + trnAtt.Name; }).ToArray()));
			stringBuilder.Append(");");
			return stringBuilder.ToString();
		}
	}
}
