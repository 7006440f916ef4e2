/*
 * Adds an editor command that creates a summary web panel for the pattern instance's parent object
 * and links that panel back to the pattern. Query enables the command only while no summary is
 * recorded. Exec builds the panel in the parent's module and folder and applies the parent's
 * security settings. It then lets the user pick attributes and a layout in a dialog. On OK it
 * writes a parm rule from the primary key, generates the form structure, stores the panel on an
 * "entitySummary" element and opens it.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.XmlHelper;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Experimental;

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel : PatternEditorCommand
	{
		/// <summary>
		/// True only when the base element's Type is exactly "Transaction". Query and Exec use it
		/// to choose between a child "entitySummary" element and the base element itself.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return (string)base.BaseElement.Type == "Transaction";
		}

		public override string Text
		{
			get { return Messages.CmdCreateSummaryPanel; }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement patternSummaryElement;
			if (this.IsCommandExecutedFromTransaction())
			{
				// On a Transaction element, an existing entitySummary child means a summary was
				// already made. Other elements are checked through their summaryPanelReference
				// property instead.
				if ((patternSummaryElement = base.BaseElement.SelectSingleElement("entitySummary")) != null)
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Enabled;
			}
			else if (base.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
				status.State = CommandState.Disabled;
			else
				status.State = CommandState.Enabled;
		}

		/// <summary>
		/// Does nothing unless the parent's Security property is true. When it is, the entity
		/// security name serves both as the node's entity and as the panel's permission prefix. The
		/// activity is set to Display, using the parent's UserActivityDisplay name.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode summaryNode = node as WebFormNode;
			if (base.BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
			{
				string entityName = base.BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
				summaryNode.EntityName = entityName;
				summaryNode.TransactionName = ((Entity)base.BaseElement.Instance.Parent).Name;
				summaryNode.StandardActivityType = "Display";
				summaryNode.ActivityName = base.BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entityName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement patternSummaryElement;
			bool result = true;
			DynamicLayoutDefinition predefinedLayout = null;
			// The panel is built in the pattern's model and is flagged as a web component through
			// WEB_COMP.
			WebPanel summaryPanel = new WebPanel(base.BaseElement.Instance.Model);
			Module module = base.BaseElement.Instance.Parent.Module;
			// The candidate name is the parent name plus "Summary", for example Customer becomes
			// CustomerSummary, unless that name is already taken.
			summaryPanel.Name = this.GenerateObjectCandidateName(((Entity)base.BaseElement.Instance.Parent).Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", base.BaseElement.Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");
			FormDesignerPart part = summaryPanel.Parts.Get<FormDesignerPart>();
			// The form part gets the web panel designer's generator manager before its root node
			// is read and filled in below.
			part.SetGeneratorManager(part.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode rootNode = (BaseDesignerNode)part.RootElement;
			this.SetSecurityPropertiesToPanel(summaryPanel, rootNode);
			CommandHelpers.CheckResourcesVersion(base.BaseElement.Instance.Model);
			SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(base.BaseElement.Instance.Model, WebFormGenerators_Enum.Default, "Popover");
			dialog.WebFormGenerator = WebFormGenerators_Enum.Default;
			dialog.ShowDialog();
			// Only OK continues. On cancel no rule, structure or pattern link is written and no
			// document is opened.
			result = (dialog.DialogResult == System.Windows.Forms.DialogResult.OK);
			if (result)
			{
				bool useStandardAttributes = dialog.UseStandardAttributes;
				predefinedLayout = (DynamicLayoutDefinition)dialog.SelectedLayout;
				// The parm rule is written before the attribute structure is generated on the root
				// node from the parent transaction.
				this.AddRulesToPanel(summaryPanel);
				AttributesAdditionActionHelper.GenerateAttributesStructure(rootNode, Datasource_Enum.Transaction, base.BaseElement.Instance.Parent, true, useStandardAttributes, predefinedLayout);
				if (this.IsCommandExecutedFromTransaction())
				{
					// The new entitySummary child is placed at index 0 so that it comes first
					// among the element's children.
					patternSummaryElement = (PatternInstanceElement)base.BaseElement.Children.CreateChildElement("entitySummary");
					base.BaseElement.Children.Insert(0, patternSummaryElement);
				}
				else
					patternSummaryElement = base.BaseElement;
				patternSummaryElement.Attributes["summaryPanel"] = summaryPanel;
				UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
			}
		}

		/// <summary>
		/// Keeps baseName when no web panel with that qualified name exists in the module.
		/// Otherwise it asks the object type provider for a default web panel name derived from
		/// baseName.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get(base.BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(base.BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction transaction = base.BaseElement.Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
		}

		/// <summary>
		/// Each root-level primary key attribute becomes an In parameter, in key order. For a key
		/// CustomerId, OrderId the result is "parm(In:CustomerId,In:OrderId);". An empty key gives
		/// "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			List<string> primaryKey = ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll((TransactionAttribute trnAtt) => "In:" + trnAtt.Name);
			StringBuilder parmRule = new StringBuilder();
			parmRule.Append("parm(");
			parmRule.Append(string.Join(",", primaryKey));
			parmRule.Append(");");
			return parmRule.ToString();
		}
	}
}
