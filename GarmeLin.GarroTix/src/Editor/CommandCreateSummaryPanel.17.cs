/*
 * Builds a web panel that summarizes the transaction a pattern instance belongs to, and links that
 * panel back to the instance. Query hides the command once a summary already exists. When run from
 * a "Transaction" element, it checks for an "entitySummary" child; otherwise it checks the
 * element's "summaryPanelReference" property. Exec first names and configures the panel and
 * applies security settings. It then asks the user for layout options, and only when the dialog is
 * confirmed does it write the parm rule, generate the attribute structure, record the panel on an
 * element and open it. Every step reads BaseElement and its instance's Parent, whose primary key
 * drives the panel's parameters.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace GarmeLin.GarroTix.Editor
{
    class CommandCreateSummaryPanel : PatternEditorCommand
    {
		/// <summary>
		/// The command text as it shows in the contextual menu on IDE7.
		/// </summary>
		public override string Text
		{
			get
			{
                return Patterns.GarroTix.Resources.Messages.CmdCreateSummaryPanel;
            }
		}

        /// <summary>
        /// Determines whether the command was executed from a transaction.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            // The comparison is exact and case-sensitive, so it is true only for an element whose
            // type is literally "Transaction".
            return (BaseElement.Type == "Transaction");
        }

        /// <summary>
        /// Determines the state of the command in the current context.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
		{
            if (IsCommandExecutedFromTransaction())
            {
                // A transaction element stores its summary as an "entitySummary" child, so finding
                // one means a panel was already created and the command is hidden.
                if (BaseElement.SelectSingleElement("entitySummary") != null)
                {
                    status.State = CommandState.Invisible;
                    return;
                }
                status.State = CommandState.Enabled;
            }
            else
            {
                // For any other element, the reference is held in the element's own properties
                // instead of a child.
                if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
                {
                    status.State = CommandState.Invisible;
                    return;
                }
                status.State = CommandState.Enabled;
            }
        }


        /// <summary>
        /// Apply the rest of the security properties for the Webpanel
        /// </summary>
        /// <param name="summaryPanel"></param>
        /// <param name="node"></param>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode webNode = node as WebFormNode;
            // The node is changed only when the parent's "Security" property is true; otherwise
            // the panel keeps its default security settings.
            if (((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<bool>("Security"))
            {
                string entitySecurityName = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
                webNode.EntityName = entitySecurityName;
                webNode.TransactionName = BaseElement.Instance.Parent.Name;
                // The panel is tied to the display activity, whose name comes from the parent's
                // "UserActivityDisplay" property.
                webNode.StandardActivityType = "Display";
                webNode.ActivityName = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
                // The entity security name also becomes the panel's permission prefix, so the node
                // and the panel share the same name.
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
            Module module = BaseElement.Instance.Parent.Module;
            bool useStandardAttributes = false;

            // For a parent named "Customer", the panel is called "CustomerSummary" unless that
            // name is already taken in the module.
            summaryPanel.Name = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", module);
            summaryPanel.Module = module;

            //Summary panel folder
            summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));

            //Summary panel is a web component
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            //Activate layout
            FormDesignerPart wpPart = summaryPanel.Parts.Get<FormDesignerPart>();
            // This selects the web panel designer's generator for the form part, and the root node
            // read next is the one that the security and attribute steps fill in.
            wpPart.SetGeneratorManager(wpPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            BaseDesignerNode root = (BaseDesignerNode)wpPart.RootElement;
            SetSecurityPropertiesToPanel(summaryPanel, root);

            //Generate panel
            CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);
            SelectAttributesRenderDialog dlg = new SelectAttributesRenderDialog(BaseElement.Instance.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WebPanel, "Popover");
            dlg.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WebPanel;
            // If the dialog is cancelled, nothing further happens: no rules, structure or element
            // reference are added and no document is opened.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                useStandardAttributes = dlg.UseStandardAttributes;
                DynamicLayoutDefinition selectedLayout = dlg.SelectedLayout;

                //Add generate rules
                AddRulesToPanel(summaryPanel);

                // The panel's form structure is generated from the parent transaction's
                // attributes, using the layout chosen in the dialog.
                AttributesAdditionActionHelper.GenerateAttributesStructure(root, Datasource_Enum.Transaction, BaseElement.Instance.Parent, true, useStandardAttributes, selectedLayout);

                PatternInstanceElement attEvSummary;
                if (IsCommandExecutedFromTransaction())
                {
                    //Add a summary element to the instance
                    attEvSummary = (PatternInstanceElement)BaseElement.Children.CreateChildElement("entitySummary");
                    // The new summary element is placed at index 0, so it comes first among the
                    // element's children.
                    BaseElement.Children.Insert(0, attEvSummary);
                }
                else
                {
                    // Outside a transaction element, the current element itself receives the panel
                    // reference.
                    attEvSummary = (PatternInstanceElement)BaseElement;
                }

                //Reference the summary panel from the element
                attEvSummary.Attributes["summaryPanel"] = summaryPanel;

                // Opening the panel in the editor is the last step, after the rules, structure and
                // reference have all been set.
                UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
            }
        }

        /// <summary>
        /// Return a valid object candidate name.
        /// </summary>
        /// <param name="baseName"></param>
        /// <param name="module"></param>
        /// <returns></returns>
        string GenerateObjectCandidateName(string baseName, Module module)
        {
            // The lookup is scoped to the target module. A free name is returned unchanged;
            // otherwise the object type provider derives a default name from baseName.
            if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
            else
                return baseName;
        }

        /// <summary>
        /// Generate rules for the panel
        /// </summary>
        /// <param name="summaryPanel"></param>
        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction trn = BaseElement.Instance.Parent as Transaction;
            // This replaces any existing rules source with the single parm rule.
            summaryPanel.Rules.Source = CommandCreateSummaryPanel.CreateSummaryPanelParmRule(trn);
        }

        /// <summary>
        /// Prepare the parm string
        /// </summary>
        /// <param name="trn"></param>
        /// <returns></returns>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("parm(");
            // Each primary key attribute becomes an input parameter. For a key of CustomerId and
            // CustomerType, the result is "parm(In:CustomerId,In:CustomerType);", and an empty key
            // gives "parm();".
            sb.Append(String.Join(",", ((TransactionLevel)((StructurePart)((Transaction)trn).Structure).Root).PrimaryKey.ConvertAll<string>(trnAtt => "In:" + trnAtt.Name)));
            sb.Append(");");
            return sb.ToString();
        }
    }
}
