/*
 * Creates a web panel that summarizes the parent transaction of a pattern instance element, then
 * links that panel back to the element. Query hides the command once a summary exists. On a
 * "Transaction" element that means an "entitySummary" child, and on any other element a
 * "summaryPanelReference" attribute. Exec names the panel and copies folder and security settings
 * onto it. It then asks the user for a layout, writes a parm rule from the transaction's primary
 * key, generates the form from the structure, records the panel under "summaryPanel" and opens it.
 * Cancelling the dialog returns before rules, attributes or the link are added.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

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
		/// True when the base element's type is "Transaction". Query and Exec both use it to choose
		/// between adding an "entitySummary" child and writing to the element itself.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return ((PatternInstanceElement)base.BaseElement).Type == "Transaction";
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{			
			if (this.IsCommandExecutedFromTransaction())
			{
				if (((PatternInstanceElement)base.BaseElement).SelectSingleElement("entitySummary") != null)
				{
					status.State = CommandState.Invisible;
					return;
				}
				status.State = CommandState.Enabled;
				return;
			}
			// On any other element, the command stays enabled until a "summaryPanelReference"
			// property is set.
			if (((PropertiesObject)((PatternInstanceElement)base.BaseElement).Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
			{
				status.State = CommandState.Invisible;
				return;
			}
			status.State = CommandState.Enabled;
		}

		/// <summary>
		/// Does nothing unless the parent's "Security" property is true. It then copies
		/// EntitySecurityName, the parent's name and UserActivityDisplay onto the form's root node
		/// with activity type "Display". The same entity name also becomes the panel's permission
		/// prefix.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;
			bool propertyValue2 = ((PropertiesObject)((PatternInstanceElement)base.BaseElement).Instance.Parent).GetPropertyValue<bool>("Security");
			if (!propertyValue2)
			{
				return;
			}
			string propertyValue = ((PropertiesObject)((PatternInstanceElement)base.BaseElement).Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
			webFormNode.EntityName = propertyValue;
			webFormNode.TransactionName = ((PatternInstanceElement)base.BaseElement).Instance.Parent.Name;
			webFormNode.StandardActivityType = "Display";
			webFormNode.ActivityName = ((PropertiesObject)((PatternInstanceElement)base.BaseElement).Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
			summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", propertyValue);
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel webPanel = null;
			Module module = null;
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode baseDesignerNode = null;
			SelectAttributesRenderDialog selectAttributesRenderDialog = null;
			bool useStandardAttributes = false;
			DynamicLayoutDefinition layout = null;
			PatternInstanceElement patternInstanceElement = null;
			webPanel = new WebPanel(((PatternInstanceElement)base.BaseElement).Instance.Model);
			module = ((PatternInstanceElement)base.BaseElement).Instance.Parent.Module;
			// For a parent named "Customer", the candidate name is "CustomerSummary", or a
			// provider default if that name is already taken in the module.
			webPanel.Name = this.GenerateObjectCandidateName(((PatternInstanceElement)base.BaseElement).Instance.Parent.Name + "Summary", module);
			webPanel.Module = module;
			webPanel.SetPropertyValue("Folder", ((PropertiesObject)((PatternInstanceElement)base.BaseElement).Instance.Parent).GetPropertyValue("Folder"));
			webPanel.SetPropertyValue("WEB_COMP", "Yes");
			FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
			// The web panel designer's generator manager is selected before the root element is
			// read and handed to the security and attribute steps.
			formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			baseDesignerNode = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)formDesignerPart.RootElement;
			this.SetSecurityPropertiesToPanel(webPanel, baseDesignerNode);
			// The resource check runs before the render dialog is built.
			CommandHelpers.CheckResourcesVersion(((PatternInstanceElement)base.BaseElement).Instance.Model);
			selectAttributesRenderDialog = new SelectAttributesRenderDialog(((PatternInstanceElement)base.BaseElement).Instance.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.FormGenerator1, "Popover");
			selectAttributesRenderDialog.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.FormGenerator1;
			// On cancel, the panel gets no rules or attributes, is not linked to the element and
			// is not opened.
			if (selectAttributesRenderDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			useStandardAttributes = selectAttributesRenderDialog.UseStandardAttributes;
			layout = (DynamicLayoutDefinition)selectAttributesRenderDialog.SelectedLayout;
			// The parm rule is written before the attribute structure is generated into the form.
			this.AddRulesToPanel(webPanel);
			// The form is filled from the parent's structure, using the user's choice of standard
			// attributes and the selected layout.
			AttributesAdditionActionHelper.GenerateAttributesStructure(baseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Structure, ((PatternInstanceElement)base.BaseElement).Instance.Parent, true, useStandardAttributes, layout);
			if (this.IsCommandExecutedFromTransaction())
			{
				// The new child is inserted at index 0, so the summary becomes the first child of
				// the transaction element.
				patternInstanceElement = (PatternInstanceElement)((PatternInstanceElement)base.BaseElement).Children.CreateChildElement("entitySummary");
				((PatternInstanceElement)base.BaseElement).Children.Insert(0, patternInstanceElement);
			}
			else
			{
				patternInstanceElement = (PatternInstanceElement)base.BaseElement;
			}
			((PropertiesObject)patternInstanceElement.Attributes)["summaryPanel"] = webPanel;
			UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// When the model already holds a web panel with this qualified name in the module, it
		/// returns a default web panel name derived from baseName. Otherwise it returns baseName
		/// unchanged.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get(((PatternInstanceElement)base.BaseElement).Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(((PatternInstanceElement)base.BaseElement).Instance.Model, baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
			}
			return baseName;
		}

		/// <summary>
		/// The panel's whole rules source is replaced by the single parm rule.
		/// </summary>
		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Jalnora.Genexus.Common.Objects.Transaction transaction = ((PatternInstanceElement)base.BaseElement).Instance.Parent as Jalnora.Genexus.Common.Objects.Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
		}

		/// <summary>
		/// Each root-level primary key attribute is prefixed with "In:" and the results are joined
		/// with commas. For example, a key of CustomerId and OrderId gives
		/// "parm(In:CustomerId,In:OrderId);", and an empty key gives "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("parm(");
			stringBuilder.Append(string.Join(",", ((TransactionLevel)((Jalnora.Genexus.Common.Objects.Transaction)trn).Structure.Root).PrimaryKey.ConvertAll((TransactionAttribute trnAtt) => ("In:" + trnAtt.Name))));
			stringBuilder.Append(");");
			return stringBuilder.ToString();
		}
	}
}
