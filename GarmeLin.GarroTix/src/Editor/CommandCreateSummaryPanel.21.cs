/*
 * Creates a web panel that summarises the transaction behind a pattern instance. It can be started
 * from the transaction element or from another instance element. Query enables the command only
 * while no summary is linked to that element. Exec builds and names the panel and copies folder
 * and security settings from the parent object, then shows an attribute layout dialog. Only if the
 * dialog returns OK does it write the parm rule and attribute structure, link the panel to the
 * pattern element and open it in the editor.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Pattern editor command whose behaviour depends on whether BaseElement is the transaction
    /// element or another instance element.
    /// </summary>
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
        /// Chooses between the two entry points purely by the element's Type string being exactly
        /// "Transaction".
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return this.BaseElement.Type == "Transaction";
        }

        /// <summary>
        /// Blocks creating a second summary: from a transaction the sign is an existing
        /// entitySummary child, elsewhere a non-null summaryPanelReference attribute.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (this.IsCommandExecutedFromTransaction())
            {
                if (((PatternInstanceElement)this.BaseElement).SelectSingleElement("entitySummary") != null)
                {
                    status.State = CommandState.Disabled;
                }
                else
                {
                    status.State = CommandState.Enabled;
                }
            }
            else if (((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
            {
                status.State = CommandState.Enabled;
            }
            else
            {
                status.State = CommandState.Disabled;
            }
        }

        /// <summary>
        /// Acts only when the parent object's Security property is true; otherwise the panel and
        /// node keep their defaults.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode formNode = node as WebFormNode;
            if (((Jalnora.Common.Properties.PropertiesObject)this.BaseElement.Instance.Parent).GetPropertyValue<bool>("Security") == true)
            {
                string acc = ((Jalnora.Common.Properties.PropertiesObject)this.BaseElement.Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
                // The same entity security name goes to the form node and to the panel's
                // permission prefix, so both refer to one entity.
                formNode.EntityName = acc;
                formNode.TransactionName = this.BaseElement.Instance.Parent.Name;
                formNode.StandardActivityType = "Display";
                formNode.ActivityName = ((Jalnora.Common.Properties.PropertiesObject)this.BaseElement.Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", acc);
            }
        }

        public override void Exec(CommandData cmdData)
        {
            WebPanel panel = new WebPanel(this.BaseElement.Instance.Model);
            Module module = (Jalnora.Architecture.Common.Objects.Module)this.BaseElement.Instance.Parent.Module;
            bool secondPart = false;
            bool useStandardAttributes = false;
            DynamicLayoutDefinition dynamicLayout = null;

            // For a parent named Customer the candidate is CustomerSummary, replaced by a
            // generated default only if that name is already taken in the module.
            panel.Name = GenerateObjectCandidateName(this.BaseElement.Instance.Parent.Name + "Summary", module);
            panel.Module = module;
            panel.SetPropertyValue("Folder", ((Jalnora.Common.Properties.PropertiesObject)this.BaseElement.Instance.Parent).GetPropertyValue("Folder"));
            panel.SetPropertyValue("WEB_COMP", "Yes");

            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            // Selects the web panel designer's generator manager; the root node read next is the
            // node that later receives the security settings and the attribute structure.
            part.SetGeneratorManager(part.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            BaseDesignerNode node = (BaseDesignerNode)part.RootElement;

            SetSecurityPropertiesToPanel(panel, node);

            KBModel currentModel = this.BaseElement.Instance.Model;
            CommandHelpers.CheckResourcesVersion(currentModel);

            SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(currentModel, default(WebFormGenerators_Enum), "Popover");
            dialog.WebFormGenerator = default(WebFormGenerators_Enum);
            dialog.ShowDialog();

            if (dialog.DialogResult == DialogResult.OK)
            {
                secondPart = true;
            }
            else
            {
                secondPart = false;
            }

            // On any result other than OK nothing is linked or opened, so the panel built above is
            // simply left unused.
            if (secondPart == true)
            {
                useStandardAttributes = dialog.UseStandardAttributes;
                dynamicLayout = (DynamicLayoutDefinition)dialog.SelectedLayout;
                // The parm rule replaces any existing rules source before the attribute structure
                // is generated from the parent transaction.
                AddRulesToPanel(panel);
                AttributesAdditionActionHelper.GenerateAttributesStructure(node, default(Datasource_Enum), this.BaseElement.Instance.Parent, true, useStandardAttributes, dynamicLayout);

                // set the panel as the 'entitySummary' child element of the transaction
                PatternInstanceElement panelServiceElement;
                if (this.IsCommandExecutedFromTransaction())
                {
                    // The new entitySummary child is inserted at index 0, making it the first
                    // child. It is also the element Query checks to disable the command
                    // afterwards.
                    PatternInstanceElement transactionUI =
                        (PatternInstanceElement)((PatternInstanceElement)this.BaseElement).Children.CreateChildElement("entitySummary");
                    ((PatternInstanceElement)this.BaseElement).Children.Insert(0, transactionUI);
                    panelServiceElement = transactionUI;
                }
                else
                {
                    // Outside a transaction, the element the command ran on holds the panel
                    // attribute itself.
                    panelServiceElement = ((PatternInstanceElement)this.BaseElement);
                }

                // Stores the new panel object in the chosen element's summaryPanel attribute.
                panelServiceElement.Attributes["summaryPanel"] = panel;

                UIServices.DocumentManager.OpenDocument(panel, new OpenDocumentOptions());
            }
        }
   
        /// <summary>
        /// The existence check uses a name qualified by the module, while the replacement name
        /// comes from the object type provider for the whole model and the WebPanel descriptor.
        /// </summary>
        private string GenerateObjectCandidateName(string baseName, Jalnora.Architecture.Common.Objects.Module module)
        {
            if (Jalnora.Genexus.Common.Objects.WebPanel.Get((this.BaseElement.Instance.Model), new QualifiedName(module, baseName)) != null)
            {
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(this.BaseElement.Instance.Model, baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
            }
            return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Jalnora.Genexus.Common.Objects.Transaction trn = this.BaseElement.Instance.Parent as Jalnora.Genexus.Common.Objects.Transaction;
            // Assigning Source overwrites the panel's whole rules text with the single parm rule.
            summaryPanel.Rules.Source = CommandCreateSummaryPanel.CreateSummaryPanelParmRule(trn);
        }

        /// <summary>
        /// Each primary key attribute becomes an In parameter in key order. For example, keys
        /// CustomerId and CountryId give "parm(In:CustomerId,In:CountryId);".
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("parm(");
            sb.Append(string.Join(",", ((Jalnora.Genexus.Common.Objects.Transaction)trn).Structure.Root.PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
            sb.Append(");");
            return sb.ToString();
        }
    }
}
