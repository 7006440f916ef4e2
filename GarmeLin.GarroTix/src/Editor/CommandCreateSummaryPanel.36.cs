/*
 * Creates a web panel that summarizes a transaction's entity, builds its form from the
 * transaction's attributes, and links it back into the pattern instance. Query enables the command
 * only while no summary is recorded: it looks for an entitySummary child when run from a
 * transaction element, and for a summaryPanelReference otherwise. Exec names the panel, places it
 * in the parent's module and folder, marks it as a web component and applies the parent's security
 * settings. It then asks the user for a layout, and only after OK does it add the parm rule and
 * attributes, attach the panel and open it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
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
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Entity = Artech.Udm.Framework.Entity;
using GarmeLin.GarroTix.Resources;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text => Messages.CmdCreateSummaryPanel;


		/// <summary>
		/// Compares the element's type name with "Transaction"; Query and Exec both branch on it,
		/// one to look for an existing entitySummary child and the other to create one.
		/// </summary>
		private bool IsCommandExecutedFromTransaction() => this.BaseElement.Type == "Transaction";

		/// <summary>
		///     Querys the specified command data.
		/// </summary>
		/// <param name="cmdData">The command data.</param>
		/// <param name="status">The status.</param>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (this.IsCommandExecutedFromTransaction())
			{
				// From a transaction element, a summary counts as existing when an entitySummary
				// child is present; Exec inserts exactly that child, so the command disables
				// itself after one successful run.
				if (this.BaseElement.SelectSingleElement("entitySummary") != null)
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Enabled;
				return;
			}

			// For other elements, any non-null summaryPanelReference value disables the command.
			if (this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
			{
				status.State = CommandState.Disabled;
				return;
			}

			status.State = CommandState.Enabled;
		}


		/// <summary>
		/// Only when the parent's Security property is true are the form node and the panel
		/// changed; otherwise both are left as they are.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
			WebFormNode webNode = node as WebFormNode;
			if (((PropertiesObject)((KBObject)this.BaseElement.Instance).Parent).GetPropertyValue<bool>("Security"))
			{
				string entitySecurityName = ((PropertiesObject)((KBObject)this.BaseElement.Instance).Parent).GetPropertyValue<string>("EntitySecurityName");

				webNode.EntityName = entitySecurityName;
				// The transaction name comes from the parent object's Name, while the entity name
				// comes from EntitySecurityName, which is also used as the panel's permission
				// prefix below.
				webNode.TransactionName = ((Entity)((KBObject)this.BaseElement.Instance).Parent).Name;
				webNode.StandardActivityType = "Display";
				webNode.ActivityName = ((PropertiesObject)((KBObject)this.BaseElement.Instance).Parent).GetPropertyValue<string>("UserActivityDisplay");

				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
			}
		}

		/// <summary>
		/// Commands execution.
		/// </summary>
		/// <param name="cmdData">The command data.</param>
		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = new WebPanel(((KBObject)this.BaseElement.Instance).Model);
			Module module = (Module)((KBObject)this.BaseElement.Instance.Parent).Module;
			// Example: a parent named Customer yields CustomerSummary, or a default-generated name
			// if a web panel with that name already exists in the module.
			summaryPanel.Name = GenerateObjectCandidateName(((Entity)((KBObject)this.BaseElement.Instance).Parent).Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", ((KBObject)this.BaseElement.Instance.Parent).GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			FormDesignerPart formDesignerPart = (FormDesignerPart)summaryPanel.Parts.Get<FormDesignerPart>();
			// The web panel designer generator is set on the form part before its root element is
			// taken as the node that security and attribute generation fill in.
			formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode elementSummaryPanel = (BaseDesignerNode)formDesignerPart.RootElement;
			SetSecurityPropertiesToPanel(summaryPanel, elementSummaryPanel);
			CommandHelpers.CheckResourcesVersion(((KBObject)this.BaseElement.Instance).Model);

			Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition selectedLayout = null;
			bool useStandardAttributes = false;
			SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(((KBObject)this.BaseElement.Instance).Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.HTML_BOOTSTRAP, "Popover");
			dialog.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.HTML_BOOTSTRAP;
			dialog.ShowDialog();
			// Any result other than OK ends the command before rules, attributes or the link are
			// added, so the new panel is neither attached nor opened.
			if (dialog.DialogResult != DialogResult.OK)
				return;

			selectedLayout = (Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition)dialog.SelectedLayout;
			useStandardAttributes = dialog.UseStandardAttributes;

			AddRulesToPanel(summaryPanel);
			AttributesAdditionActionHelper.GenerateAttributesStructure(elementSummaryPanel,
																		Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Attributes,
																		((KBObject)this.BaseElement.Instance.Parent),
																		true, useStandardAttributes, selectedLayout);

			// From a transaction element, a new entitySummary child is created and inserted as the
			// first child; from any other element, the element itself receives the panel.
			PatternInstanceElement summaryElement;
			if (this.IsCommandExecutedFromTransaction())
			{
				summaryElement = (PatternInstanceElement)((PatternInstanceElementChildren)this.BaseElement.Children).CreateChildElement("entitySummary");
				this.BaseElement.Children.Insert(0, summaryElement);
			}
			else
			{
				summaryElement = this.BaseElement;
			}

			summaryElement.Attributes["summaryPanel"] = summaryPanel;
			
			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// Returns baseName unchanged when no web panel with that qualified name exists in the
		/// module; otherwise it asks the object type provider for a default web panel name built
		/// from baseName.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get(((KBObject)this.BaseElement.Instance).Model, new QualifiedName(module, baseName)) != null)
				return ((IObjectTypeProvider)Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider()).GetDefaultName(((KBObject)this.BaseElement.Instance).Model, baseName, (KBObjectDescriptor)KBObjectDescriptor.Get(ObjClass.WebPanel));

			return baseName;
		}


		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = ((KBObject)this.BaseElement.Instance).Parent as Transaction;
			((SourcePart)((WebPanel)summaryPanel).Rules).Source = CreateSummaryPanelParmRule(trn);
		}


		/// <summary>
		/// Builds a parm rule that takes each primary key attribute as an input, in key order; for
		/// example, keys CustomerId and BranchId give "parm(In:CustomerId,In:BranchId);", and an
		/// empty key gives "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder str = new StringBuilder();
			str.Append("parm(");
			str.Append(string.Join(",", ((StructurePart)((Transaction)trn).Structure).Root.PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
			str.Append(");");
			return str.ToString();
		}



	}
}
