/*
 * Creates a web panel that summarizes the pattern instance's parent object and links it back to
 * the instance element. Query shows the command only while no summary is linked. Exec builds the
 * panel in the parent's module and folder, copies security settings when enabled, and asks the
 * user for attributes and a layout. Only if the user confirms does it add a parm rule, generate
 * the form attributes, attach the panel and open it. Both methods branch on whether the element's
 * type is "Transaction": there the link goes in a new "entitySummary" child, otherwise on the
 * element itself.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.UI.Framework.Services;
using System.Text;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdCreateSummaryPanel;
			}
		}

		private bool IsCommandExecutedFromTransaction()
		{
			// Picks which placement Query and Exec use for the summary link.
			return ((this.BaseElement as PatternInstanceElement).Type == "Transaction");
		}

		/// <summary>
		/// Hides the command once a summary exists so it cannot be created twice. From a
		/// transaction element that means an "entitySummary" child is present; otherwise it means
		/// the "summaryPanelReference" property is non-null.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				if ((this.BaseElement as PatternInstanceElement).SelectSingleElement("entitySummary") == null)
				{
					status.State = CommandState.Enabled;
				}
				else
				{
					status.State = CommandState.Invisible;
				}
			}
			else
			{
				if ((((this.BaseElement as PatternInstanceElement).Attributes as PropertiesObject).GetPropertyValue<KBObjectReference>("summaryPanelReference")) == null)
				{
					status.State = CommandState.Enabled;
				}
				else
				{
					status.State = CommandState.Invisible;
				}
			}
		}

		/// <summary>
		/// Runs only when the parent's "Security" property is true. It fills the form root node
		/// with the parent's entity name, transaction name and display activity, and gives the
		/// panel the same permission prefix. Otherwise the panel keeps its defaults.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode formNode = node as WebFormNode;

			if ((this.BaseElement as PatternInstanceElement).Instance.Parent.GetPropertyValue<bool>("Security"))
			{
				string trpPrefix = (this.BaseElement as PatternInstanceElement).Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
				formNode.EntityName = trpPrefix;
				formNode.TransactionName = (this.BaseElement as PatternInstanceElement).Instance.Parent.Name;
				// Summary panels only display data, so the fixed "Display" activity type is used.
				formNode.StandardActivityType = "Display";
				formNode.ActivityName = (this.BaseElement as PatternInstanceElement).Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", trpPrefix);
			}
		}


		public override void Exec(CommandData cmdData)
		{
			Jalnora.Genexus.Common.Objects.WebPanel summaryPanel;
			PatternInstanceElement summaryElement = null;
			bool modifiedPattern = false;

			Module panelModule;

			summaryPanel = new WebPanel((this.BaseElement as PatternInstanceElement).Instance.Model);
			panelModule = (this.BaseElement as PatternInstanceElement).Instance.Parent.Module;
			// For a parent named "Customer" the candidate is "CustomerSummary", replaced by a
			// provider default name if that name is already taken in the module.
			summaryPanel.Name = GenerateObjectCandidateName((this.BaseElement as PatternInstanceElement).Instance.Parent.Name + "Summary", panelModule);
			summaryPanel.Module = panelModule;
			summaryPanel.SetPropertyValue("Folder", (this.BaseElement as PatternInstanceElement).Instance.Parent.GetPropertyValue("Folder"));
			// Marks the panel as a web component.
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart p = summaryPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
			// The designer part gets the web panel generator before its root node is read for
			// security and attribute generation.
			p.SetGeneratorManager(p.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode node = p.RootElement as BaseDesignerNode;
			SetSecurityPropertiesToPanel(summaryPanel, node);

			CommandHelpers.CheckResourcesVersion((this.BaseElement as PatternInstanceElement).Instance.Model);

			SelectAttributesRenderDialog summarySelectDialog = new SelectAttributesRenderDialog((this.BaseElement as PatternInstanceElement).Instance.Model, WebFormGenerators_Enum.v12, "Popover");
			summarySelectDialog.WebFormGenerator = WebFormGenerators_Enum.v12;
			summarySelectDialog.ShowDialog();

			bool useStandardAttributes = false;
			DynamicLayoutDefinition structure = null;
			// Only an OK result counts as a change. On cancel, the new panel is neither attached
			// to the pattern nor opened.
			if (summarySelectDialog.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				modifiedPattern = true;
				useStandardAttributes = summarySelectDialog.UseStandardAttributes;
				structure = summarySelectDialog.SelectedLayout;
			}

			if (modifiedPattern)
			{
				AddRulesToPanel(summaryPanel);

				// Fills the form from the parent with a dynamic datasource, using the user's
				// standard-attribute choice and selected layout.
				AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.Dynamic, (this.BaseElement as PatternInstanceElement).Instance.Parent, true, useStandardAttributes, structure);

				if (IsCommandExecutedFromTransaction())
				{
					summaryElement = (this.BaseElement as PatternInstanceElement).Children.CreateChildElement("entitySummary");
					(this.BaseElement as PatternInstanceElement).Children.Insert(0, summaryElement);
				}
				else
				{
					summaryElement = this.BaseElement as PatternInstanceElement;
				}

				summaryElement.Attributes["summaryPanel"] = summaryPanel;

				UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
			}
		}

		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			// Returns baseName unchanged unless a web panel with that qualified name already
			// exists in the module.
			if (WebPanel.Get((this.BaseElement as PatternInstanceElement).Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName((this.BaseElement as PatternInstanceElement).Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
			}
			else
			{
				return baseName;
			}
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction parentInstance = (this.BaseElement as PatternInstanceElement).Instance.Parent as Transaction;

			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(parentInstance);
		}

		/// <summary>
		/// Builds one input parameter per primary key attribute of the transaction's root level, in
		/// key order. Example: keys CustomerId and CountryId give
		/// "parm(In:CustomerId,In:CountryId);". An empty key yields "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("parm(");
			builder.Append(string.Join(",", (trn as Transaction).Structure.Root.PrimaryKey.ConvertAll<string>((System.Converter<Jalnora.Genexus.Common.Parts.TransactionAttribute, string>)delegate (Jalnora.Genexus.Common.Parts.TransactionAttribute trnAtt) { return "In:" + trnAtt.Name; })));
			builder.Append(");");
			return builder.ToString();
		}
	}

}
