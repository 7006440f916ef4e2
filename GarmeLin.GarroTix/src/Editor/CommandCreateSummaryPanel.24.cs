/*
 * Adds an editor command that creates a web component panel summarizing a pattern instance's
 * parent transaction and binds it to an element of that instance. Query enables the command only
 * while nothing is bound yet: on a Transaction element, while it has no entitySummary child; on
 * any other element, while summaryPanelReference is unset. Exec builds and names the panel,
 * applies security settings and asks the user for layout options. After OK it writes a parm rule
 * from the primary key, generates the attribute structure, binds the panel and opens it.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Windows.Forms;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel: PatternEditorCommand
	{
		public override string Text
		{
			get{ return Resources.Messages.CmdCreateSummaryPanel;}
		}

		/// <summary>
		/// Query and Exec branch on this: a Transaction element gets a new child to hold the panel,
		/// while any other element holds it itself.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return BaseElement.Type == "Transaction";
		}		

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{				
				if (this.BaseElement.SelectSingleElement("entitySummary") == null)
				{
					status.State = CommandState.Enabled;
					return;
				}
				status.State = CommandState.Disabled;
				return;
			}
			if (this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null) //there is an associated panel. No further process is required.
			{
				status.State = CommandState.Disabled;
				return;
			}
			status.State = CommandState.Enabled;
		}

		/// <summary>
		/// The security settings are copied only when the parent object's Security property is
		/// true; otherwise the panel keeps its defaults.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;

			if (this.BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
			{
				string securityName = this.BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
				webFormNode.EntityName = securityName;
				webFormNode.TransactionName = this.BaseElement.Instance.Parent.Name;
				webFormNode.StandardActivityType = "Display";
				webFormNode.ActivityName = this.BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");				
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", securityName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = null;
			Module parentModule;
			BaseDesignerNode baseGeneratorNode;			
			SelectAttributesRenderDialog selectAttributesRenderDialog;
			bool useStandardAttributes = false;
			DynamicLayoutDefinition selectedLayout;
			PatternInstanceElement elementToBindWith = null;

			summaryPanel = new WebPanel(this.BaseElement.Instance.Model);
			parentModule = this.BaseElement.Instance.Parent.Module;
			// For a parent named Customer the candidate is CustomerSummary, replaced by a
			// generated default name if that name is already used in the module.
			summaryPanel.Name = GenerateObjectCandidateName(this.BaseElement.Instance.Parent.Name + "Summary", parentModule);
			summaryPanel.Module = parentModule;
			summaryPanel.SetPropertyValue("Folder", this.BaseElement.Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			FormDesignerPart formDesignerPart = summaryPanel.Parts.Get<FormDesignerPart>();
			// The generator manager is selected before the root node is read; both the security
			// step and the attribute generation work on that root node.
			formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			baseGeneratorNode = (BaseDesignerNode)formDesignerPart.RootElement;

			SetSecurityPropertiesToPanel(summaryPanel, baseGeneratorNode);

			CommandHelpers.CheckResourcesVersion(this.BaseElement.Instance.Model);

			selectAttributesRenderDialog = new SelectAttributesRenderDialog(this.BaseElement.Instance.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.GXui, "Popover");				
			selectAttributesRenderDialog.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.GXui;
			// On cancel the panel object is neither bound to the instance nor opened in the
			// editor.
			if (selectAttributesRenderDialog.ShowDialog() == DialogResult.OK)
			{
				useStandardAttributes = selectAttributesRenderDialog.UseStandardAttributes;					
				selectedLayout = selectAttributesRenderDialog.SelectedLayout;

				AddRulesToPanel(summaryPanel);

				AttributesAdditionActionHelper.GenerateAttributesStructure(baseGeneratorNode, Datasource_Enum.TransactionName, this.BaseElement.Instance.Parent, true, useStandardAttributes, selectedLayout);
				if (IsCommandExecutedFromTransaction())
				{					
					// The new child is inserted at the front of the children, and its presence
					// makes Query disable the command afterwards.
					elementToBindWith = this.BaseElement.Children.CreateChildElement("entitySummary");
					this.BaseElement.Children.Insert(0, elementToBindWith);						
				}
				else
				{
					elementToBindWith = this.BaseElement;
				}

				elementToBindWith.Attributes["summaryPanel"] = summaryPanel;			

				UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
			}
		}

		/// <summary>
		/// Returns the base name unchanged unless a web panel with that name already exists in the
		/// given module.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{					
			if (WebPanel.Get(this.BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				return Package.GetPackage.GetObjectTypeProvider().GetDefaultName(this.BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));				
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = this.BaseElement.Instance.Parent as Transaction;			

			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
			
		}

		/// <summary>
		/// Emits one In: parameter per primary key attribute, in key order. For example, a key of
		/// CustomerId and CountryId gives "parm(In:CustomerId,In:CountryId);". An empty key gives
		/// "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("parm(");
			sb.Append(string.Join(",", ((Jalnora.Genexus.Common.Parts.TransactionLevel)(((Jalnora.Genexus.Common.Objects.Transaction)trn).Structure.Root)).PrimaryKey.ConvertAll<string>(delegate(Jalnora.Genexus.Common.Parts.TransactionAttribute trnAtt) { return "In:" + trnAtt.Name; })));
			sb.Append(");");
			return sb.ToString();
		}
		
	}
}
