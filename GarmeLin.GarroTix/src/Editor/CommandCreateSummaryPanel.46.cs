/*
 * Creates a new web panel that summarizes the transaction owning the current pattern instance, and
 * links that panel into the instance. Query enables the command only while no summary is recorded:
 * on a Transaction node, no "entitySummary" child may exist; on any other node,
 * "summaryPanelReference" must be empty. Exec builds and names the panel, copies settings and
 * security from the parent, and asks the user for attribute rendering options. After OK, it writes
 * a parm rule from the primary key, generates the attribute structure, stores the panel on a
 * pattern element and opens it in the editor.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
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
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    //Patterns Command: CreateSummaryPanel

    internal class CommandCreateSummaryPanel : PatternEditorCommand
    {
        public override string Text => Messages.CmdCreateSummaryPanel;

        bool IsCommandExecutedFromTransaction()
        {
            // The string match decides which node the command runs from, and both Query and Exec
            // branch on it.
            return BaseElement.Type == "Transaction";
        }        

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (IsCommandExecutedFromTransaction())
            {
                // One summary per transaction node: an existing entitySummary child turns the
                // command off.
                if (((PatternInstanceElement)this.BaseElement).SelectSingleElement("entitySummary") == null)
                    status.State = CommandState.Enabled;
                else
                    status.State = CommandState.Disabled;
                return;
            }

            // On non-transaction nodes, any stored panel reference disables the command.
            KBObjectReference reference = BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference");
            if (reference == null)
                status.State = CommandState.Enabled;
            else
                status.State = CommandState.Disabled;
        }

        /// <summary>
        /// Acts only when the parent's Security property is true. It then copies the entity
        /// security name, the transaction name, the Display activity type and the display activity
        /// name onto the root form node, and sets the same permission prefix on the panel.
        /// </summary>
        void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode webFormNode;
            webFormNode = node as WebFormNode;
            if (this.BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
            {
                string permissionPrefix = this.BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
                webFormNode.EntityName = permissionPrefix;
                webFormNode.TransactionName = this.BaseElement.Instance.Parent.Name;
                webFormNode.StandardActivityType = "Display";
                webFormNode.ActivityName = this.BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", permissionPrefix);
            }
        }

        public override void Exec(CommandData cmdData)
        {
            WebPanel summaryPanel = new WebPanel((KBModel)this.BaseElement.Instance.Model);
            Module module = (Module)this.BaseElement.Instance.Parent.Module;
            // For example, a parent named "Customer" gives "CustomerSummary", unless a web panel
            // with that name already exists in the module.
            summaryPanel.Name = GenerateObjectCandidateName(this.BaseElement.Instance.Parent.Name + "Summary", module);
            summaryPanel.Module = module;
            summaryPanel.SetPropertyValue("Folder", this.BaseElement.Instance.Parent.GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");
            FormDesignerPart designerPart = summaryPanel.Parts.Get<FormDesignerPart>();
            designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            BaseDesignerNode rootNode = (BaseDesignerNode)designerPart.RootElement;
            SetSecurityPropertiesToPanel(summaryPanel, rootNode);
            CommandHelpers.CheckResourcesVersion((KBModel)this.BaseElement.Instance.Model);

            SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog((KBModel)this.BaseElement.Instance.Model, WebFormGenerators_Enum.Bootstrap3, ParallelUIElementPattern_Enum.Popover.ToString());
            dialog.WebFormGenerator = WebFormGenerators_Enum.Bootstrap3;
            dialog.ShowDialog();
            bool useStandardAttributes = false;
            DynamicLayoutDefinition selectedLayout = (DynamicLayoutDefinition)dialog.SelectedLayout;
            // On cancel the command returns after the panel object is created and its security is
            // set, but before any rules, attributes or element link are added.
            if (dialog.DialogResult != DialogResult.OK)
            {
                // User clicked cancel, so just exit this command.
                return;
            }
            useStandardAttributes = dialog.UseStandardAttributes;
            // The layout read before the result check is replaced here, so only the value taken
            // after OK is used.
            selectedLayout = (DynamicLayoutDefinition)dialog.SelectedLayout;

            // The rule text depends only on the parent transaction's primary key.
            AddRulesToPanel(summaryPanel);
            // Builds the form's attribute layout on the root node from the transaction, using the
            // choices made in the dialog.
            AttributesAdditionActionHelper.GenerateAttributesStructure(rootNode, Datasource_Enum.Transaction, this.BaseElement.Instance.Parent, true, useStandardAttributes, selectedLayout);

            PatternInstanceElement summaryElement;
            if (IsCommandExecutedFromTransaction())
            {
                // The new entitySummary child is placed at index 0, so it becomes the first child
                // of the transaction node.
                summaryElement = this.BaseElement.Children.CreateChildElement("entitySummary");
                this.BaseElement.Children.Insert(0, summaryElement);
            }
            else
            {
                summaryElement = (PatternInstanceElement)this.BaseElement;
            }
            summaryElement.Attributes["summaryPanel"] = summaryPanel;
            UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
        }
        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            // Only the module-qualified name is checked. If it is taken, the object type provider
            // supplies a default web panel name derived from baseName.
            if (WebPanel.Get(this.BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
            {
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(this.BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
            }
            return baseName;
        }
        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction transaction = this.BaseElement.Instance.Parent as Transaction;

            ((SourcePart)summaryPanel.Rules).Source = CreateSummaryPanelParmRule(transaction);

        }

        /// <summary>
        /// trn must be a Transaction, or the casts throw. Example: a primary key of CustomerId and
        /// CountryId yields "parm(In:CustomerId,In:CountryId);".
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("parm(");
            sb.Append(string.Join(",", ((Jalnora.Genexus.Common.Parts.TransactionLevel)((Jalnora.Genexus.Common.Parts.StructurePart)((Jalnora.Genexus.Common.Objects.Transaction)trn).Structure).Root).PrimaryKey.ConvertAll((trnAtt) => "In:" + trnAtt.Name)));
            sb.Append(");");

            return sb.ToString();
        }
    }
}
