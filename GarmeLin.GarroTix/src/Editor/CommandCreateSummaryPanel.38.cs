/*
 * Creates a web panel that summarizes the parent entity's transaction and links it to the pattern
 * instance. Query shows the command only while no summary exists: on a transaction element it
 * looks for an "entitySummary" child, and on any other element it looks for a
 * "summaryPanelReference" property. Exec names the panel and places it in the transaction's module
 * and folder, sets up its form designer and security, and then asks the user for attributes and a
 * layout. Only after OK does it write the parm rule, generate the form, attach the panel to an
 * entitySummary element and open it.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandCreateSummaryPanel : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Resources.Messages.CmdCreateSummaryPanel;
            }
        }

        /// <summary>
        /// The element type picks the path in both Query and Exec: a transaction gets a new
        /// entitySummary child, and any other element serves as the summary element itself.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return (BaseElement.Type == "Transaction");
        }

        public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            // Outside a transaction, the command stays enabled only while the element references
            // no summary panel.
            if (!IsCommandExecutedFromTransaction())
            {
                if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
                {
                    status.State = CommandState.Enabled;
                    return;
                }
                status.State = CommandState.Invisible;
                return;
            }
            // A transaction holds at most one entitySummary child, so the command hides once one
            // exists.
            if (BaseElement.SelectSingleElement("entitySummary") != null)
            {
                status.State = CommandState.Invisible;
                return;
            }
            status.State = CommandState.Enabled;
        }

        /// <summary>
        /// Copies security settings from the parent entity only when its Security property is true;
        /// otherwise the node and panel keep their defaults.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode webFormNode = node as WebFormNode;
            if (((PropertiesObject)((KBObject)BaseElement.Instance).Parent).GetPropertyValue<bool>("Security"))
            {
                // The same entity security name becomes both the node's EntityName and the panel's
                // permission prefix, which keeps the two consistent.
                string version = ((PropertiesObject)((KBObject)BaseElement.Instance).Parent).GetPropertyValue<string>("EntitySecurityName");
                webFormNode.EntityName = version;
                webFormNode.TransactionName = ((Entity)((KBObject)BaseElement.Instance).Parent).Name;
                webFormNode.StandardActivityType = "Display";
                webFormNode.ActivityName = ((PropertiesObject)((KBObject)BaseElement.Instance).Parent).GetPropertyValue<string>("UserActivityDisplay");
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", version);
            }
        }

        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            WebPanel summaryPanel = new WebPanel((KBModel)((KBObject)BaseElement.Instance).Model);
            Module transModule = ((KBObject)BaseElement.Instance).Parent.Module;
            PatternInstanceElement entitySummary;

            BaseDesignerNode node = null;

            // For an entity named Customer the base name is CustomerSummary; if that name is
            // already taken in the module, a default name is requested instead.
            summaryPanel.Name = GenerateObjectCandidateName(((Entity)((KBObject)BaseElement.Instance).Parent).Name + "Summary", transModule);
            summaryPanel.Module = transModule;
            summaryPanel.SetPropertyValue("Folder", ((PropertiesObject)((KBObject)BaseElement.Instance).Parent).GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            FormDesignerPart obj = summaryPanel.Parts.Get<FormDesignerPart>();
            var generatorManagers = obj.GeneratorManagers;
            // The web panel designer's generator is selected before the root node is read, and the
            // security step and attribute generation then share that node.
            obj.SetGeneratorManager(generatorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            node = (BaseDesignerNode)obj.RootElement;

            SetSecurityPropertiesToPanel(summaryPanel, node);
            CommandHelpers.CheckResourcesVersion((KBModel)((KBObject)BaseElement.Instance).Model);

            // The dialog is fixed to the ResponsiveAngular generator and the "Popover" setting, so
            // the user chooses only the attributes and the layout.
            SelectAttributesRenderDialog selectAttributesDialog = new SelectAttributesRenderDialog((KBModel)((KBObject)BaseElement.Instance).Model, WebFormGenerators_Enum.ResponsiveAngular, "Popover");
            selectAttributesDialog.WebFormGenerator = WebFormGenerators_Enum.ResponsiveAngular;
            DynamicLayoutDefinition dynamicLayout;
            if (selectAttributesDialog.ShowDialog() == DialogResult.OK)
            {
                bool useStandardAttributes = selectAttributesDialog.UseStandardAttributes;
                dynamicLayout = selectAttributesDialog.SelectedLayout;

                // generate new call parms rule
                AddRulesToPanel(summaryPanel);

                // Builds the form on the shared root node from the parent transaction's
                // attributes, following the user's choice of standard attributes and layout.
                AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.Transaction, ((KBObject)BaseElement.Instance).Parent, true, useStandardAttributes, dynamicLayout);

                if (IsCommandExecutedFromTransaction())
                {
                    // The new child is inserted at index 0, so it becomes the first child of the
                    // transaction element.
                    entitySummary = (PatternInstanceElement)BaseElement.Children.CreateChildElement("entitySummary");
                    BaseElement.Children.Insert(0, entitySummary);
                }
                else
                {
                    entitySummary = BaseElement as PatternInstanceElement;
                }

                entitySummary.Attributes["summaryPanel"] = summaryPanel;
                UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
            }
        }

        /// <summary>
        /// Returns baseName unchanged when no web panel of that name exists in the module;
        /// otherwise the object type provider derives a default web panel name from baseName and
        /// the model.
        /// </summary>
        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            if (WebPanel.Get((KBModel)((KBObject)BaseElement.Instance).Model, new QualifiedName(module, baseName)) != null)
            {
                return ((Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider()).GetDefaultName((KBModel)((KBObject)BaseElement.Instance).Model, (string)(baseName), KBObjectDescriptor.Get((System.Guid)Jalnora.Genexus.Common.ObjClass.WebPanel)));
            }
            else
                return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            // The parent is cast with "as", and CreateSummaryPanelParmRule then casts it to
            // Transaction again.
            Transaction transaction = ((KBObject)BaseElement.Instance).Parent as Transaction;
            ((SourcePart)summaryPanel.Rules).Source = CreateSummaryPanelParmRule(transaction);
        }

        /// <summary>
        /// Reads only the root level's primary key, with each key attribute as an input parameter.
        /// For a key of CustomerId and BranchId the result is "parm(In:CustomerId,In:BranchId);",
        /// and an empty key gives "parm();".
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder stb = new StringBuilder();
            stb.Append("parm(");
            stb.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(delegate (TransactionAttribute trnAtt) { return "In:" + trnAtt.Name; })));
            stb.Append(");");
            return stb.ToString();
        }
    }
}
