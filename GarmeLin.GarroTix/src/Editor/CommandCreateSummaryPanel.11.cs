/*
 * Adds an editor command that builds a web component panel summarizing the pattern instance's
 * parent transaction and links that panel back into the instance. Query enables the command only
 * while no summary exists, judged by an entitySummary child when run from the Transaction element
 * or by a stored panel reference otherwise. Exec names and configures a new WebPanel, applies
 * integrated security when enabled, and asks the user for a layout. After confirmation it writes a
 * parm rule from the primary key, generates the form's attribute structure, records the panel on
 * the summary element and opens it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using System;
using System.Text;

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

        /// <summary>
        /// The command runs either on the Transaction element or on a summary element, and Query
        /// and Exec both branch on this.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return BaseElement.Type == "Transaction";
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (IsCommandExecutedFromTransaction())
            {
                // From the transaction, a single existing entitySummary child is enough to block
                // creating a second summary.
                status.State = BaseElement.SelectSingleElement("entitySummary") == null ? CommandState.Enabled : CommandState.Disabled;
            }
            else if (((PatternInstanceElement)BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
            {
                status.State = CommandState.Disabled;
            }
            else
            {
                status.State = CommandState.Enabled;
            }
        }

        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode webFormNode = node as WebFormNode;
            // Only when the parent has Security enabled; otherwise the form node and panel keep
            // their defaults. The node is treated as a WebFormNode without a type check.
            if (((PatternInstanceElement)BaseElement).Instance.Parent.GetPropertyValue<bool>("Security"))
            {
                string entitySecurityFormName = ((PatternInstanceElement)BaseElement).Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
                webFormNode.EntityName = entitySecurityFormName;
                webFormNode.TransactionName = ((PatternInstanceElement)BaseElement).Instance.Parent.Name;
                // The panel is secured as the entity's Display activity, named by the parent's
                // UserActivityDisplay property.
                webFormNode.StandardActivityType = "Display";
                webFormNode.ActivityName = ((PatternInstanceElement)BaseElement).Instance.Parent.GetPropertyValue<String>("UserActivityDisplay");
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityFormName);
            }
        }

        public override void Exec(CommandData cmdData)
        {
            WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
            var module = BaseElement.Instance.Parent.Module;
            string entityName = BaseElement.Instance.Parent.Name;
            // For a parent named Customer the candidate is CustomerSummary, replaced by a default
            // name if that panel already exists in the module.
            summaryPanel.Name = GenerateObjectCandidateName(entityName + "Summary", module);
            summaryPanel.Module = module;
            summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));
            // Marked as a web component so it can be embedded rather than opened standalone.
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            FormDesignerPart webPanelDesignerPart = (FormDesignerPart)summaryPanel.Parts.Get<FormDesignerPart>();
            // The designer part must get the web panel generator manager before its RootElement is
            // read as the node to fill.
            webPanelDesignerPart.SetGeneratorManager(webPanelDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            BaseDesignerNode node = (BaseDesignerNode)webPanelDesignerPart.RootElement;
            SetSecurityPropertiesToPanel(summaryPanel, node);

            CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);
            WebFormGenerators_Enum webFormGenerator = new WebFormGenerators_Enum();
            SelectAttributesRenderDialog askLayoutDialog = new SelectAttributesRenderDialog(BaseElement.Instance.Model, webFormGenerator, "Popover");
            askLayoutDialog.WebFormGenerator = webFormGenerator;
            askLayoutDialog.ShowDialog();
            // On cancel the method stops before rules, attribute structure or the link are
            // written.
            if (askLayoutDialog.DialogResult != System.Windows.Forms.DialogResult.OK)
                return;
            bool useStandardAttributes = askLayoutDialog.UseStandardAttributes;
            DynamicLayoutDefinition layoutType = (DynamicLayoutDefinition)askLayoutDialog.SelectedLayout;

            AddRulesToPanel(summaryPanel);
            Datasource_Enum layoutParentType = new Datasource_Enum();
            // Fills the form root node with the parent's attributes using the chosen layout and
            // the dialog's standard-attributes choice.
            AttributesAdditionActionHelper.GenerateAttributesStructure(node, layoutParentType, BaseElement.Instance.Parent, true, useStandardAttributes, layoutType);

            PatternInstanceElement summarySection;
            if (IsCommandExecutedFromTransaction())
            {
                summarySection = (PatternInstanceElement)BaseElement.Children.CreateChildElement("entitySummary");
                // The new entitySummary section is placed first among the element's children.
                BaseElement.Children.Insert(0, summarySection);
            }
            else
            {
                summarySection = (PatternInstanceElement)BaseElement;
            }
            // The panel is stored on the summary section; a summary element called directly gets
            // it on itself.
            summarySection.Attributes["summaryPanel"] = summaryPanel;
            UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
        }

        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            // When the name is free it is used as is; otherwise the object type provider derives a
            // default web panel name from it.
            if (WebPanel.Get (BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
            return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Jalnora.Genexus.Common.Objects.Transaction trn = BaseElement.Instance.Parent as Jalnora.Genexus.Common.Objects.Transaction;
            // The rule source is replaced entirely, not appended to.
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
        }

        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder rule = new StringBuilder();
            rule.Append("parm(");
            // Each primary key attribute of the root level becomes an In parameter: keys
            // CustomerId and CountryId give parm(In:CustomerId,In:CountryId); and an empty key
            // gives parm();.
            rule.Append(string.Join(",", ((Jalnora.Genexus.Common.Parts.TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
            rule.Append(");");
            return rule.ToString();
        }
    }
}
