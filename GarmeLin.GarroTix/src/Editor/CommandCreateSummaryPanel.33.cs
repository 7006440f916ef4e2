/*
 * Creates a web panel that summarizes the instance's parent object, offered from a pattern
 * instance element only while that element has no summary yet. Query hides the command once an
 * "entitySummary" child exists (for transaction elements) or once a "summaryPanelReference"
 * property is set (for other elements). Exec names the panel and places it in the parent's module
 * and folder, then copies security settings onto the form's root node. It then asks the user for a
 * layout and, on acceptance, writes a parm rule built from the parent's primary key and generates
 * the attribute structure. Finally it stores the panel on the element and opens it for editing.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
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

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdCreateSummaryPanel; }
		}

		private bool IsCommandExecutedFromTransaction()
		{
			// The element type selects where the summary is kept: "Transaction" means a separate
			// child element, and anything else means the element itself.
			return ((PatternInstanceElement)this.BaseElement).Type == "Transaction";
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				// Enabled only while no summary exists, so a second summary cannot be created for
				// the same element.
				if (((PatternInstanceElement)this.BaseElement).SelectSingleElement("entitySummary") == null)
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
				if (((PropertiesObject)((PatternInstanceElement)this.BaseElement).Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
				{
					status.State = CommandState.Enabled;
				}
				else
				{
					status.State = CommandState.Invisible;
				}
			}
		}
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode summaryPanelNode = node as WebFormNode;
			// Security values come from the parent object's properties; when "Security" is false,
			// both the node and the panel are left unchanged.
			if (((PropertiesObject)((PatternInstanceElement)this.BaseElement).Instance.Parent).GetPropertyValue<bool>("Security"))
			{
				string securityName = ((PropertiesObject)((PatternInstanceElement)this.BaseElement).Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
				summaryPanelNode.EntityName = securityName;
				summaryPanelNode.TransactionName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.Name;
				summaryPanelNode.StandardActivityType = "Display";
				summaryPanelNode.ActivityName = ((PropertiesObject)((PatternInstanceElement)this.BaseElement).Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
				// The panel's permission prefix reuses the same entity security name given to the
				// node.
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", securityName);
			}
		}
		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel=null;
			Module packageModule =null;
			BaseDesignerNode summaryNode=null;
			SelectAttributesRenderDialog dlg=null;
			bool useStandardAttributes = false, accepted = false;
			DynamicLayoutDefinition layoutDefinition = null;
			PatternInstanceElement panel=null;

			summaryPanel = new WebPanel(((PatternInstanceElement)this.BaseElement).Instance.Model);
			packageModule = ((PatternInstanceElement)this.BaseElement).Instance.Parent.Module;
			// The candidate name is the parent name plus "Summary", so a parent "Customer" gives
			// "CustomerSummary", unless a web panel with that name already exists.
			summaryPanel.Name = GenerateObjectCandidateName(((PatternInstanceElement)this.BaseElement).Instance.Parent.Name + "Summary", packageModule);
			summaryPanel.Module = packageModule;
			summaryPanel.SetPropertyValue("Folder", ((PropertiesObject)((PatternInstanceElement)this.BaseElement).Instance.Parent).GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			#region To get the WebForm node
			FormDesignerPart part = summaryPanel.Parts.Get<FormDesignerPart>();
			// The generator manager is set before RootElement is read, so the root node used for
			// security and attributes belongs to the web panel designer.
			part.SetGeneratorManager(part.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			summaryNode = (BaseDesignerNode)part.RootElement;
			#endregion

			SetSecurityPropertiesToPanel(summaryPanel, summaryNode);
			CommandHelpers.CheckResourcesVersion(((PatternInstanceElement)this.BaseElement).Instance.Model);

			dlg = new SelectAttributesRenderDialog(((PatternInstanceElement)this.BaseElement).Instance.Model, default(WebFormGenerators_Enum), "Popover");
			dlg.WebFormGenerator = default(WebFormGenerators_Enum);
			dlg.ShowDialog();
			layoutDefinition = (DynamicLayoutDefinition)dlg.SelectedLayout;
			// Any result other than OK leaves accepted false, and Exec returns before rules,
			// attributes or element links are written.
			if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				accepted = true;
				useStandardAttributes = dlg.UseStandardAttributes;
				layoutDefinition = (DynamicLayoutDefinition)dlg.SelectedLayout;
			}
			if (!accepted)
			{
				return;
			}

			#region To create the rules
			AddRulesToPanel(summaryPanel);
			#endregion

			#region To add the attributes
			AttributesAdditionActionHelper.GenerateAttributesStructure(summaryNode, Datasource_Enum.None, ((PatternInstanceElement)this.BaseElement).Instance.Parent, true, useStandardAttributes, layoutDefinition);
			#endregion

			if (IsCommandExecutedFromTransaction())
			{
				// Inserting the new child at index 0 makes the summary the element's first child.
				panel = (PatternInstanceElement)((PatternInstanceElement)this.BaseElement).Children.CreateChildElement("entitySummary");
				((PatternInstanceElement)this.BaseElement).Children.Insert(0, panel);
			}
			else
			{
				panel = (PatternInstanceElement)this.BaseElement;
			}

			((PropertiesObject)panel.Attributes)["summaryPanel"] = summaryPanel;

			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get(((PatternInstanceElement)this.BaseElement).Instance.Model, new QualifiedName(module,baseName)) != null)
			{
				// When the base name is taken, the object type provider supplies a default web
				// panel name derived from it.
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(((PatternInstanceElement)this.BaseElement).Instance.Model, baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(ObjClass.WebPanel));
			}
			else
			{
			return baseName;
		}
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = ((PatternInstanceElement)this.BaseElement).Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
		}

		/// <summary>
		/// Writes one "In:" parameter per primary key attribute of the root level, in key order.
		/// For a key of CustomerId and CountryId, the result is
		/// "parm(In:CustomerId,In:CountryId);". An empty key gives "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder parmrule = new StringBuilder();

			//Adding the parm
			parmrule.Append("parm(");

			parmrule.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));

			parmrule.Append(");");

			return parmrule.ToString();
		}
	}
}
