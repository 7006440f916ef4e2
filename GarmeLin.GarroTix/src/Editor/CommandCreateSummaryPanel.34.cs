/*
 * Creates a web panel that summarizes the transaction behind the current pattern instance and
 * links it back to that instance. Query hides the command once a summary exists. For a
 * Transaction-type element it looks for an "entitySummary" child, and for any other element it
 * looks for a "summaryPanelReference" attribute. Exec names the panel and places it in the
 * parent's module and folder. It copies security settings, asks the user for layout choices, adds
 * a parm rule, generates the form from the transaction structure, stores the panel on the instance
 * and opens it.
 */
namespace GarmeLin.GarroTix.Editor
{
	using System.Text;
	using GarmeLin.GarroTix.Resources;
	using Jalnora.Architecture.Common.Collections;
	using Jalnora.Architecture.Common.Descriptors;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Packages;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	using Jalnora.Packages.Patterns.Custom;
	using Jalnora.Packages.Patterns.Objects;
	using System.Windows.Forms;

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
		/// Both Query and Exec branch on this, because a summary is recorded differently when the
		/// command runs from a transaction than from any other pattern element.
		/// </summary>
		private bool IsCommandExecutedFromTransaction() => ((PatternInstanceElement)BaseElement).Type == "Transaction";

		/// <summary>
		/// While a summary is already recorded the command is made invisible rather than disabled,
		/// so it is offered only while none exists.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (!IsCommandExecutedFromTransaction())
			{
				if (((PropertiesObject)((PatternInstanceElement)BaseElement).Attributes)
					.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
					status.State = CommandState.Invisible;
				else
					status.State = CommandState.Enabled;
			}
			else
			{
				if (((PatternInstanceElement)BaseElement).SelectSingleElement("entitySummary") != null)
				{
					status.State = CommandState.Invisible;
				}
				else
				{
					status.State = CommandState.Enabled;
				}
			}
		}

		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode formNode = node as WebFormNode;
			// Settings are copied only when the parent's Security property is true; otherwise the
			// form node keeps its defaults and the panel gets no permission prefix.
			if (((PropertiesObject)((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent).GetPropertyValue<bool>("Security"))
			{
				string entitySecurityName = ((PropertiesObject)((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent).GetPropertyValue<string>("EntitySecurityName");
				formNode.EntityName = entitySecurityName;
				formNode.TransactionName = ((Udm.Framework.Entity)((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent).Name;
				formNode.StandardActivityType = "Display";
				formNode.ActivityName = ((PropertiesObject)((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent).GetPropertyValue<string>("UserActivityDisplay");
				((PropertiesObject)summaryPanel).SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			var summaryPanel = new WebPanel((KBModel)((KBObject)((PatternInstanceElement)BaseElement).Instance).Model);
			var module = (Module)((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent.Module;

			// The base name is the parent's name plus "Summary", so a parent named "Customer"
			// gives "CustomerSummary" unless a web panel of that name already exists in the
			// module.
			summaryPanel.Name = GenerateObjectCandidateName(((Udm.Framework.Entity)((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent).Name + "Summary", module);
			summaryPanel.Module = module;
			((PropertiesObject)summaryPanel).SetPropertyValue("Folder", ((PropertiesObject)((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent).GetPropertyValue("Folder"));
			((PropertiesObject)summaryPanel).SetPropertyValue("WEB_COMP", "Yes");

			var formNodeBuilder = ((KBPartCollection<KBObject, KBObjectPart>)summaryPanel.Parts).Get<FormDesignerPart>();
			// Picks the web panel designer's generator for the form part before its root node is
			// taken and later filled with attributes.
			formNodeBuilder.SetGeneratorManager(formNodeBuilder.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode node = (BaseDesignerNode)formNodeBuilder.RootElement;
			SetSecurityPropertiesToPanel(summaryPanel, node);

			CommandHelpers.CheckResourcesVersion((KBModel)((KBObject)((PatternInstanceElement)BaseElement).Instance).Model);
			SelectAttributesRenderDialog selectAttrRenderForm = new SelectAttributesRenderDialog((KBModel)((KBObject)((PatternInstanceElement)BaseElement).Instance).Model, WebFormGenerators_Enum.Smooth_Web_Layout_WebPanel, "Popover");
			selectAttrRenderForm.WebFormGenerator = WebFormGenerators_Enum.Smooth_Web_Layout_WebPanel;
			selectAttrRenderForm.ShowDialog();
			// On cancel Exec returns before any rule, form content or link is added, and the panel
			// it built is neither attached nor opened.
			if (selectAttrRenderForm.DialogResult != DialogResult.OK)
			{
				return;
			}
			bool useStandardAttributes = selectAttrRenderForm.UseStandardAttributes;
			DynamicLayoutDefinition selectedLayout = selectAttrRenderForm.SelectedLayout;

			AddRulesToPanel(summaryPanel);
			// Fills the form from the parent transaction's structure, applying the dialog's choice
			// of standard attributes and its selected layout.
			AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.TransactionStructure, ((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent, true, useStandardAttributes, selectedLayout);

			PatternInstanceElement patternInstance;
			// From a transaction, a new "entitySummary" child is created and inserted first among
			// the children. Otherwise the current element itself receives the panel.
			if (IsCommandExecutedFromTransaction())
			{
				patternInstance = (PatternInstanceElement)((PatternInstanceElement)BaseElement).Children.CreateChildElement("entitySummary");
				((Jalnora.Common.Collections.BaseCollection<PatternInstanceElement>)((PatternInstanceElement)BaseElement).Children).Insert(0, patternInstance);
			}
			else
			{
				patternInstance = (PatternInstanceElement)BaseElement;
			}
			// This assignment is the only place the new panel is tied to the pattern instance.
			patternInstance.Attributes["summaryPanel"] = summaryPanel;

			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// Returns baseName unchanged when no web panel with that qualified name exists in the
		/// module. Otherwise it asks the object type provider for a default web panel name derived
		/// from baseName.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get((KBModel)((KBObject)((PatternInstanceElement)BaseElement).Instance).Model, new QualifiedName(module, baseName)) != null)
			{
				IObjectTypeProvider m_objectTypeProvider = Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider();
				return m_objectTypeProvider.GetDefaultName((KBModel)((KBObject)((PatternInstanceElement)BaseElement).Instance).Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = ((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent as Transaction;
			// Assigning Source replaces any rules the panel had with the single parm rule.
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
		}

		/// <summary>
		/// Emits one "In:" parameter per primary key attribute of the transaction's root level, in
		/// key order. For example, keys CustomerId and BranchId give
		/// "parm(In:CustomerId,In:BranchId);".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder rule = new StringBuilder();
			rule.Append("parm(");
			rule.Append(string.Join(",", ((TransactionLevel)((StructurePart)((Transaction)trn).Structure).Root).PrimaryKey.ConvertAll<string>(trnAtt => "In:" + ((LeafItem<Jalnora.Genexus.Common.Objects.Attribute>)trnAtt).Name)));
			rule.Append(");");
			return rule.ToString();
		}
	}
}
