/*
 * Creates a web panel that summarizes the pattern instance's parent transaction, and links it to
 * the pattern element. Query enables the command only while no summary is linked. From a
 * transaction element it checks for an entitySummary child, and from other elements it checks the
 * summaryPanelReference attribute. Exec builds and configures the panel, then shows a layout
 * dialog. Only after the user confirms does it add the parm rule and attribute layout, attach the
 * panel to a new or the current element, and open it for editing.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System.Text;
using System.Windows.Forms;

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
			// An element of type "Transaction" gets a new entitySummary child. Any other element
			// type is itself treated as the summary element.
			return ((PatternInstanceElement)this.BaseElement).Type == "Transaction";
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				// An existing entitySummary child means a summary was already created, so the
				// command is not offered a second time.
				if (((PatternInstanceElement)this.BaseElement).SelectSingleElement("entitySummary") != null)
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Enabled;

				return; //No need to do more validations since option only will be avalaible from Select context option
			}

			// For non-transaction elements, a non-null panel reference means a summary panel is
			// already linked.
			if (((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
			{
				status.State = CommandState.Disabled;
				return;
			}

			status.State = CommandState.Enabled;
		}

		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
            WebFormNode formNode = node as WebFormNode;
            // All security values come from the pattern instance's parent object. Nothing is set
            // when its Security property is false.
            if (((PatternInstanceElement)BaseElement).Instance.Parent.GetPropertyValue<bool>("Security"))
			{
				string entitySecurityName = ((PatternInstanceElement)BaseElement).Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
				formNode.EntityName = entitySecurityName;
				formNode.TransactionName = ((PatternInstanceElement)BaseElement).Instance.Parent.Name;
				// The summary is bound to the display activity, whose name is read from the
				// parent's UserActivityDisplay property.
				formNode.StandardActivityType = "Display";
				formNode.ActivityName = ((PatternInstanceElement)BaseElement).Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
				// The panel's permission prefix uses the same entity name as the form node, so
				// both refer to one secured entity.
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
            bool useStandardAttributes;
            DynamicLayoutDefinition dynamicLayoutDefinition;
            PatternInstanceElement summaryPanelElement;
			BaseDesignerNode rootNode;

			WebPanel summaryPanel = new WebPanel(((PatternInstanceElement)BaseElement).Instance.Model);
			Module module = (Module)((PatternInstanceElement)BaseElement).Instance.Parent.Module;
			// The candidate name is the parent's name plus "Summary", so "Customer" gives
			// "CustomerSummary" unless that name is already taken.
			summaryPanel.Name = GenerateObjectCandidateName(((PatternInstanceElement)BaseElement).Instance.Parent.Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", ((PatternInstanceElement)BaseElement).Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart designerPart = summaryPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
			// The generator manager is chosen before the root node is read. That root node is
			// later filled with security data and the generated attribute structure.
			designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			rootNode = designerPart.RootElement;

            //create entity security and level context data
            SetSecurityPropertiesToPanel(summaryPanel, rootNode);

            CommandHelpers.CheckResourcesVersion(((PatternInstanceElement)BaseElement).Instance.Model);

			SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(((PatternInstanceElement)BaseElement).Instance.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WebPanel, "Popover");
			dialog.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WebPanel;
			// On cancel the method returns before rules, attributes or linking are added, so the
			// panel is neither attached to the element nor opened.
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			useStandardAttributes = dialog.UseStandardAttributes;
			dynamicLayoutDefinition = dialog.SelectedLayout;

            //add rules to web panel
            AddRulesToPanel(summaryPanel);  

            // Builds the form from the parent object's attributes with no data source, using the
            // attribute style and layout picked in the dialog.
            AttributesAdditionActionHelper.GenerateAttributesStructure(rootNode, Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.none, ((PatternInstanceElement)BaseElement).Instance.Parent, true, useStandardAttributes, dynamicLayoutDefinition);

            if (IsCommandExecutedFromTransaction())
            {
                //create new entity
                summaryPanelElement = (PatternInstanceElement)((PatternInstanceElement)BaseElement).Children.CreateChildElement("entitySummary");
                //insert on first position of collection
                ((Jalnora.Common.Collections.BaseCollection<PatternInstanceElement>)((PatternInstanceElement)BaseElement).Children).Insert(0, summaryPanelElement);
            }
            else
                summaryPanelElement = (PatternInstanceElement)BaseElement;

			// Storing the panel in this attribute is what links it to the element.
			summaryPanelElement.Attributes["summaryPanel"] = summaryPanel;
			 
			Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager.OpenDocument(summaryPanel, new Jalnora.Architecture.UI.Framework.Services.OpenDocumentOptions());
		}

		/// <summary>
		/// This method generate a new object name for the summary panel object,
		/// in case of duplicates a default name based on the base name is used
		/// </summary>
		/// <param name="baseName">Base name of the object to be create</param>
		/// <param name="module">the module of the summary panel object</param>
		/// <returns>an string with the compiled name</returns>
		private string GenerateObjectCandidateName(string baseName, Jalnora.Architecture.Common.Objects.Module module)
		{
			// The lookup is qualified by module. If no web panel in that module has the base name,
			// the name is used unchanged. Otherwise the object type provider derives a default
			// name from it.
			if (WebPanel.Get(((PatternInstanceElement)BaseElement).Instance.Model, new QualifiedName(module, baseName)) != null)
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(((PatternInstanceElement)BaseElement).Instance.Model, baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));

			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = ((PatternInstanceElement)BaseElement).Instance.Parent as Transaction;
			// The rules source is replaced as a whole, so the panel's rules consist solely of the
			// generated parm rule.
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
		}

		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder parmRule = new StringBuilder();

			//add parm rule
			parmRule.Append("parm(");
			// Only the root level's primary key is used, each attribute as an input. A key of
			// CustomerId and CountryId yields "parm(In:CustomerId,In:CountryId);".
			parmRule.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
			parmRule.Append(");");

            return parmRule.ToString();		
		}
	}
}
