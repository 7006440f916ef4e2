/*
 * Creates a web panel that summarizes the transaction owning the pattern instance, then links that
 * panel to the instance. Query enables the command only while no summary exists: for a transaction
 * element it checks for an "entitySummary" child, and otherwise for a "summaryPanelReference"
 * attribute. Exec names the panel after the entity, copies its folder, marks it as a web
 * component, prepares the designer root node with security settings, and shows an attribute
 * selection dialog. Only when that dialog returns OK are the parm rule, the form structure and the
 * link written and the panel opened; on any other result the panel is neither linked nor opened.
 */
using System;
using System.Windows.Forms;
using System.Text;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Parts;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
    class CommandCreateSummaryPanel : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Resources.Messages.CmdCreateSummaryPanel;
            }
        }

        bool IsCommandExecutedFromTransaction()
        {
            // Dependiendo de como se ejecute el comando, el BaseElement puede ser la transaccion o la tabla de atributos
            return ((PatternInstanceElement)this.BaseElement).Type == "Transaction";
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (!IsCommandExecutedFromTransaction())
            {
                // For a non-transaction element, a null reference means no panel is linked yet, so
                // the command stays enabled.
                KBObjectReference summaryPanelReference =
                    ((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference");
                if (summaryPanelReference != null)
                {
                    status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
                    return;
                }
                status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
                return;
            }
            // Deshabilitamos en caso que ya exista un panel de resumen section
            if (((PatternInstanceElement)this.BaseElement).SelectSingleElement("entitySummary") != null)
            {
                status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
                return;
            }
            status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
        }

        /// <summary>
        /// Changes nothing unless the entity's Security property is true. In that case the entity
        /// security name goes to both the node and the panel's permission prefix, and the node is
        /// set to the standard Display activity named by UserActivityDisplay.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode resultNode = node as WebFormNode;
            KBObject entity = ((PatternInstanceElement)this.BaseElement).Instance.Parent;

            if (entity.GetPropertyValue<bool>("Security"))
            {
                string entitySecurityName = entity.GetPropertyValue<string>("EntitySecurityName");
                resultNode.EntityName = entitySecurityName;
                resultNode.TransactionName = entity.Name;
                resultNode.StandardActivityType = "Display";
                resultNode.ActivityName = entity.GetPropertyValue<string>("UserActivityDisplay");

                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
            }
        }

        public override void Exec(CommandData cmdData)
        {
            KBObject entity = ((PatternInstanceElement)this.BaseElement).Instance.Parent;
            WebPanel summaryPanel = new WebPanel(((PatternInstanceElement)this.BaseElement).Instance.Model);
            Module module = entity.Module;
            BaseDesignerNode node;

            // For example, entity "Customer" gives the base name "CustomerSummary", which is
            // replaced by a provider default name when a web panel with that name already exists
            // in the module.
            summaryPanel.Name = GenerateObjectCandidateName(entity.Name + "Summary", module);
            summaryPanel.Module = module;
            summaryPanel.SetPropertyValue("Folder", entity.GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            FormDesignerPart designerPart = summaryPanel.Parts.Get<FormDesignerPart>();
            // Selects the web panel designer's generator manager; the root node read next is the
            // node that receives the security settings and the attribute structure.
            designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            node = (BaseDesignerNode)designerPart.RootElement;

            SetSecurityPropertiesToPanel(summaryPanel, node);

            CommandHelpers.CheckResourcesVersion(((PatternInstanceElement)this.BaseElement).Instance.Model);
            SelectAttributesRenderDialog genDialog = new SelectAttributesRenderDialog(((PatternInstanceElement)this.BaseElement).Instance.Model, WebFormGenerators_Enum.Popover, "Popover");
            genDialog.WebFormGenerator = WebFormGenerators_Enum.Popover;
            genDialog.ShowDialog();
            bool createStandardAttributes;
            bool useStandardAttributes = false;

            DynamicLayoutDefinition layout = (DynamicLayoutDefinition)genDialog.SelectedLayout;

            // OK turns on creation and takes the dialog's UseStandardAttributes choice; any other
            // result leaves both flags false, so nothing below runs.
            if (genDialog.DialogResult == DialogResult.OK)
            {
                createStandardAttributes = true;
                useStandardAttributes = genDialog.UseStandardAttributes;
            }
            else
                createStandardAttributes = false;

            if (createStandardAttributes)
            {
                AddRulesToPanel(summaryPanel);

                // Fills the panel's root node from the transaction datasource using the layout
                // picked in the dialog.
                AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.Transaction, entity, true, useStandardAttributes, layout);

                PatternInstanceElement summaryPtn;
                // From a transaction, a new "entitySummary" child is created and inserted at index
                // 0, so it becomes the first child; from any other element, the base element
                // itself receives the link.
                if (IsCommandExecutedFromTransaction())
                {
                    summaryPtn = (PatternInstanceElement)((PatternInstanceElement)this.BaseElement).Children.
                        CreateChildElement("entitySummary");
                    ((PatternInstanceElement)this.BaseElement).Children.Insert(0, summaryPtn);
                }
                else
                {
                    summaryPtn = (PatternInstanceElement)this.BaseElement;
                }
                // In the transaction case, the inserted "entitySummary" child is what makes later
                // Query calls disable the command.
                summaryPtn.Attributes["summaryPanel"] = summaryPanel;

                UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
            }
        }

        /// <summary>
        /// Returns baseName unchanged unless a web panel with that qualified name already exists in
        /// the module. In that case the object type provider derives a default web panel name from
        /// baseName.
        /// </summary>
        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            if (WebPanel.Get(((PatternInstanceElement)this.BaseElement).Instance.Model, new QualifiedName(module, baseName)) != null)
            {
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(((PatternInstanceElement)this.BaseElement).Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
            }

            return baseName;
        }

        /// <summary>
        /// The parent is cast with "as", and the new parm rule replaces the panel's whole rule
        /// source.
        /// </summary>
        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction transaction = ((PatternInstanceElement)this.BaseElement).Instance.Parent as Transaction;
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
        }

        /// <summary>
        /// Builds one input parameter for each primary key attribute of the transaction's root
        /// level, in key order. For example, keys CustomerId and BranchId give
        /// "parm(In:CustomerId,In:BranchId);", and an empty key gives "parm();". The argument is
        /// typed as object but is cast to Transaction.
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("parm(");
            sb.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
            sb.Append(");");

            return sb.ToString();
        }
    }
}
