/*
 * Adds a pattern editor command that builds a web panel showing one record of the pattern
 * instance's parent transaction, then links it to a pattern element. Query decides whether the
 * command is available. On a Transaction element it checks for an entitySummary child; on other
 * elements it checks the summaryPanelReference attribute. Exec creates and names the panel and
 * copies folder and security settings from the transaction. It then asks the user for attributes
 * and layout, writes a parm rule over the primary key, generates the form, stores the panel on an
 * element and opens it.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using System;
using System.Text;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override string Text => Messages.CmdCreateSummaryPanel;

		/// <summary>
		/// True for elements of type Transaction; Query and Exec use this to choose between
		/// creating a child element and using the current element.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return BaseElement.Type == "Transaction";
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				// An existing entitySummary child disables the command, so running it again on the
				// same transaction element cannot add a second one.
				if (BaseElement.SelectSingleElement("entitySummary") != null)
				{
					status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
					return;
				}
				else
				{
					status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
					return;
				}
			}
			else
			{
				// On any other element type, a non-null summaryPanelReference disables the
				// command.
				if (((Jalnora.Common.Properties.PropertiesObject)((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Attributes).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference") != null)
				{
					status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
					return;
				}
				else
				{
					status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
					return;
				}
			}
		}

		/// <summary>
		/// The node must be a WebFormNode whenever the parent's Security property is true, since
		/// the as-cast yields null for any other node type.
		/// </summary>
		private void SetSecurityPropertiesToPanel(Jalnora.Genexus.Common.Objects.WebPanel summaryPanel, Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
		{
			WebFormNode formNode = node as WebFormNode;

			// When Security is off, the form keeps its defaults and the panel gets no permission
			// prefix.
			if (((Jalnora.Common.Properties.PropertiesObject)this.BaseElement.Instance.Parent).GetPropertyValue<Boolean>("Security"))
			{
				string securityName = ((((Jalnora.Common.Properties.PropertiesObject)this.BaseElement.Instance.Parent).GetPropertyValue<string>("EntitySecurityName")));
				formNode.EntityName = securityName;
				formNode.TransactionName = this.BaseElement.Instance.Parent.Name;
				// The panel only displays a record, so the form uses the Display activity type and
				// the transaction's UserActivityDisplay name.
				formNode.StandardActivityType = "Display";
				formNode.ActivityName = ((Jalnora.Common.Properties.PropertiesObject)this.BaseElement.Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", securityName);
			}
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			// The panel lives in the pattern instance's model and the parent transaction's module,
			// so the name lookup below checks that module.
			Jalnora.Genexus.Common.Objects.WebPanel summaryPanel = new Jalnora.Genexus.Common.Objects.WebPanel(((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Instance.Model);

			Jalnora.Architecture.Common.Objects.Module module = (Jalnora.Architecture.Common.Objects.Module)((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Instance.Parent.Module;

			// For a parent named Customer the candidate is CustomerSummary, unless a web panel
			// with that name already exists in the module.
			string panelName = GenerateObjectCandidateName(((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Instance.Parent.Name + "Summary", module);
			summaryPanel.Name = panelName;
			summaryPanel.Module = module;

			object folderGUID = ((Jalnora.Common.Properties.PropertiesObject)((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Instance.Parent).GetPropertyValue("Folder");
			summaryPanel.SetPropertyValue("Folder", folderGUID);
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart panelDesignerPart = summaryPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
			// Selects the web panel builder generator for the designer part before its RootElement
			// is read and filled.
			panelDesignerPart.SetGeneratorManager(panelDesignerPart.GeneratorManagers.GetGeneratorManager(Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerEntryPoint._Id));

			var formNode = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)panelDesignerPart.RootElement;
			SetSecurityPropertiesToPanel(summaryPanel, formNode);

			Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandHelpers.CheckResourcesVersion(((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Instance.Model);

			var selectAttributesRenderDialog = new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.SelectAttributesRenderDialog(((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Instance.Model, WebFormGenerators_Enum.GXWeb20AndAngular7, "Popover");
			selectAttributesRenderDialog.WebFormGenerator = WebFormGenerators_Enum.GXWeb20AndAngular7;
			selectAttributesRenderDialog.ShowDialog();
			// Cancelling stops here, before any rules or attributes are added and before the panel
			// is linked to an element or opened.
			if (selectAttributesRenderDialog.DialogResult != System.Windows.Forms.DialogResult.OK)
				return;

			var useStandardAttributes = selectAttributesRenderDialog.UseStandardAttributes;
			var selectedLayout = (Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutDefinition)selectAttributesRenderDialog.SelectedLayout;

			AddRulesToPanel(summaryPanel);

			// Builds the form's attributes from the parent transaction with the LoadRecord data
			// source, using the dialog's standard-attribute choice and layout.
			Jalnora.SELDAZO.WebPanelBuilderGen.AttributesAdditionActionHelper.GenerateAttributesStructure(formNode, Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.LoadRecord, (Jalnora.Architecture.Common.Objects.KBObject)((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Instance.Parent, true, useStandardAttributes, selectedLayout);

			Jalnora.Packages.Patterns.Objects.PatternInstanceElement summaryElement;
			// Mirrors Query: a Transaction element gets a new entitySummary child inserted at
			// index 0 of its children, while any other element receives the panel itself.
			if (IsCommandExecutedFromTransaction())
			{
				summaryElement = (Jalnora.Packages.Patterns.Objects.PatternInstanceElement)((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Children.CreateChildElement("entitySummary");
				((Jalnora.Common.Collections.BaseCollection<Jalnora.Packages.Patterns.Objects.PatternInstanceElement>)((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement).Children).Insert(0, summaryElement);
			}
			else
			{
				summaryElement = (Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement;
			}
			summaryElement.Attributes["summaryPanel"] = summaryPanel;

			// Opening the panel in the editor is the last step, after its rules, form and link are
			// in place.
			Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager.OpenDocument(summaryPanel, new Jalnora.Architecture.UI.Framework.Services.OpenDocumentOptions());
			return;
		}

		/// <summary>
		/// Returns baseName unchanged when the module has no web panel of that name; otherwise the
		/// object type provider derives a default name from baseName.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Jalnora.Architecture.Common.Objects.Module module)
		{
			if (Jalnora.Genexus.Common.Objects.WebPanel.Get(BaseElement.Instance.Model, new Jalnora.Architecture.Common.Objects.QualifiedName(module, baseName)) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
			}
			return baseName;
		}

		/// <summary>
		/// Replaces the panel's whole rule source instead of appending to it. The parent must be a
		/// Transaction, because the as-cast gives null otherwise and the rule cannot be built.
		/// </summary>
		private void AddRulesToPanel(Jalnora.Genexus.Common.Objects.WebPanel summaryPanel)
		{
			var transaction = BaseElement.Instance.Parent as Jalnora.Genexus.Common.Objects.Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
		}

		/// <summary>
		/// Lists the root level's primary key attributes as In parameters in key order. For
		/// example, keys CustomerId and OrderId give parm(In:CustomerId,In:OrderId); and an empty
		/// key gives parm();
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			var ruleText = new StringBuilder();
			ruleText.Append("parm(");
			ruleText.Append(string.Join(",", ((Jalnora.Genexus.Common.Parts.TransactionLevel)(((Jalnora.Genexus.Common.Parts.StructurePart)((Jalnora.Genexus.Common.Objects.Transaction)trn).Structure).Root)).PrimaryKey.ConvertAll(new System.Converter<Jalnora.Genexus.Common.Parts.TransactionAttribute, string>(trnAtt => "In:" + trnAtt.Name))));
			ruleText.Append(");");
			return ruleText.ToString();
		}
	}
}
