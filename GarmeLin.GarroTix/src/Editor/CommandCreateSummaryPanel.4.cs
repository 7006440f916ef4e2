/*
 * Adds an editor command that creates a summary web panel for a pattern instance's parent
 * transaction and links it back to the instance. Query hides the command once a summary exists and
 * enables it otherwise. Exec builds the panel in the parent's module with a free name, copies its
 * folder and security settings, and asks the user for attributes and a layout. Only after the
 * dialog is confirmed does it add a parm rule from the primary key, generate the form fields,
 * store the panel on the instance and open it.
 */
namespace GarmeLin.GarroTix.Editor
{
    using System.Windows.Forms;

    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Collections;
    using Artech.Common.Framework.Commands;
    using Artech.Common.Helpers.Structure;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Managers;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
    using Artech.Packages.Patterns.Custom;
    using Artech.Packages.Patterns.Objects;
    using System;
    using System.Text;

    internal class CommandCreateSummaryPanel : PatternEditorCommand
    {
        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public override string Text => Resources.Messages.CmdCreateSummaryPanel;

        /// <summary>
        /// The base element type picks one of two modes. On a "Transaction" element the panel is
        /// stored in a new "entitySummary" child; on any other element it is stored on that element
        /// itself.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return this.BaseElement.Type == "Transaction";
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Disable command if SummaryPanel exist
            if (this.IsCommandExecutedFromTransaction())
            {
                // A single "entitySummary" child means a summary already exists, so the command is
                // hidden rather than disabled.
                if (((PatternInstanceElement)this.BaseElement).SelectSingleElement("entitySummary") != null)
                {
                    status.State = CommandState.Invisible;
                }
                else
                {
                    status.State = CommandState.Enabled;
                }

                return;
            }

            // In the non-transaction mode the existing link is read from the
            // "summaryPanelReference" attribute; a null value leaves the command enabled.
            if (((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
            {
                status.State = CommandState.Invisible;
            }
            else
            {
                status.State = CommandState.Enabled;
            }
        }

        /// <summary>
        /// Fills the root form node with the security settings of the parent transaction and sets
        /// the panel's permission prefix to the entity security name.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            string entitySecurityName;
            WebFormNode webFormNode;

            webFormNode = node as WebFormNode;

            // When the parent's "Security" property is false, this returns before touching the
            // node or the panel, so neither gets any security values.
            if (!((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<bool>("Security"))
            {
                return;
            }

            entitySecurityName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<string>("EntitySecurityName");

            webFormNode.EntityName = entitySecurityName;

            webFormNode.TransactionName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.Name;

            // The activity type is always "Display", paired with the parent's
            // "UserActivityDisplay" activity name.
            webFormNode.StandardActivityType = "Display";

            webFormNode.ActivityName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");

            summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
        }

        public override void Exec(CommandData cmdData)
        {
            WebPanel summaryPanel;
            Jalnora.Architecture.Common.Objects.Module trnModule;
            BaseDesignerNode generateNode;
            SelectAttributesRenderDialog selectDialog;
            bool grid, useExistingLayout;
            DynamicLayoutDefinition selectedLayout;
            PatternInstanceElement referenceElement;

            summaryPanel = new WebPanel(((PatternInstanceElement)this.BaseElement).Instance.Model);
            trnModule = ((PatternInstanceElement)this.BaseElement).Instance.Parent.Module;
            // For a parent named "Customer" the candidate is "CustomerSummary". If that name is
            // already taken, GenerateObjectCandidateName returns a provider default name instead.
            summaryPanel.Name = this.GenerateObjectCandidateName(((PatternInstanceElement)this.BaseElement).Instance.Parent.Name + "Summary", trnModule);
            summaryPanel.Module = trnModule;
            summaryPanel.SetPropertyValue("Folder", ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            FormDesignerPart webPanelPart = ((Jalnora.Architecture.Common.Objects.KBObject)summaryPanel).Parts.Get<FormDesignerPart>();
            // The generator manager is chosen on the form part first, and the root element read
            // after it is the node that later steps fill.
            webPanelPart.SetGeneratorManager(webPanelPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            generateNode = (BaseDesignerNode)webPanelPart.RootElement;

            // Security settings are applied before the dialog, so they are on the node even if the
            // user cancels.
            this.SetSecurityPropertiesToPanel(summaryPanel, generateNode);

            CommandHelpers.CheckResourcesVersion(((PatternInstanceElement)this.BaseElement).Instance.Model);

            selectDialog = new SelectAttributesRenderDialog(((PatternInstanceElement)this.BaseElement).Instance.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WorkWithWeb, "Popover", false);
            selectDialog.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WorkWithWeb;
            selectDialog.ShowDialog();

            // grid becomes true only on an OK result. The layout is read again inside that branch,
            // and the standard-attributes choice is taken only then.
            grid = false;
            useExistingLayout = false;
            selectedLayout = (DynamicLayoutDefinition)selectDialog.SelectedLayout;

            if (selectDialog.DialogResult == DialogResult.OK)
            {
                grid = true;
                useExistingLayout = selectDialog.UseStandardAttributes;
                selectedLayout = (DynamicLayoutDefinition)selectDialog.SelectedLayout;
            }

            // On cancel the panel was never attached to the instance or opened, so the command
            // leaves no link behind.
            if (!grid)
            {
                return;
            }

            this.AddRulesToPanel(summaryPanel);
            // Generates the form fields from the parent transaction's structure, using the layout
            // and the standard-attributes choice from the dialog.
            AttributesAdditionActionHelper.GenerateAttributesStructure(generateNode, Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction, ((PatternInstanceElement)this.BaseElement).Instance.Parent, true, useExistingLayout, selectedLayout);

            if (this.IsCommandExecutedFromTransaction())
            {
                // The new "entitySummary" child is inserted at position 0 so it becomes the first
                // child. Query then finds it and hides the command.
                referenceElement = (PatternInstanceElement)((PatternInstanceElement)this.BaseElement).Children.CreateChildElement("entitySummary");
                ((BaseCollection<PatternInstanceElement>)((PatternInstanceElement)this.BaseElement).Children).Insert(0, referenceElement);
            }
            else
            {
                referenceElement = (PatternInstanceElement)this.BaseElement;
            }

            referenceElement.Attributes["summaryPanel"] = summaryPanel;

            UIServices.DocumentManager.OpenDocument((KBObject)summaryPanel, new OpenDocumentOptions());
        }

        /// <summary>
        /// Returns the base name unless a web panel with that qualified name already exists in the
        /// module. In that case it asks the object type provider for a default web panel name built
        /// from the base name.
        /// </summary>
        private string GenerateObjectCandidateName(string baseName, Jalnora.Architecture.Common.Objects.Module module)
        {
            if (Jalnora.Genexus.Common.Objects.WebPanel.Get(((PatternInstanceElement)this.BaseElement).Instance.Model, new QualifiedName(module, baseName)) != null)
            {
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(((PatternInstanceElement)this.BaseElement).Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
            }

            return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction businessComponent = ((PatternInstanceElement)this.BaseElement).Instance.Parent as Transaction;

            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(businessComponent);
        }

        /// <summary>
        /// Builds the parm rule from the root level's primary key in key order. A key CustomerId,
        /// CountryId gives "parm(In:CustomerId,In:CountryId);", and an empty key gives "parm();".
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder parmSource = new StringBuilder();

            parmSource.Append("parm(");
            parmSource.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(delegate (TransactionAttribute trnAtt) { return "In:" + ((LeafItem<Jalnora.Genexus.Common.Objects.Attribute>)trnAtt).Name; })));
            parmSource.Append(");");

            return parmSource.ToString();
        }
    }
}
