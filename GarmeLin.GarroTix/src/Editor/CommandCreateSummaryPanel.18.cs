/*
 * Creates a web panel that summarizes a transaction and links it to the pattern instance being
 * edited. Query enables the command only while no summary exists yet: from a transaction node it
 * looks for an "entitySummary" child, and from any other element it looks for a
 * "summaryPanelReference" attribute. Exec creates the panel, names it and copies the module and
 * folder, then applies security settings to the designer root and shows an attribute-selection
 * dialog. Only when the dialog returns OK are the parm rule, the generated layout and the link on
 * the pattern element written, and the panel opened.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandCreateSummaryPanel : PatternEditorCommand
    {
        public override string Text
        {
            get { return Resources.Messages.CmdCreateSummaryPanel; }
        }

        /// <summary>
        /// Tells the two element kinds apart by type string: a "Transaction" node gets a new child
        /// element for the summary, while any other element holds the panel itself.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return this.BaseElement.Type == "Transaction";
        }

        public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            if (this.IsCommandExecutedFromTransaction())
            {
                // Once the child exists the command stays disabled, so the same transaction node
                // cannot get a second summary.
                if (this.BaseElement.SelectSingleElement("entitySummary") != null)
                    status.State = CommandState.Disabled;
                else
                    status.State = CommandState.Enabled;
            }
            else if (this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
                status.State = CommandState.Disabled;
            else
                status.State = CommandState.Enabled;
        }

        /// <summary>
        /// Acts only when the parent object has Security set. It copies the entity security name
        /// into both the form node and the panel's permission prefix, and marks the form as a
        /// "Display" activity named from the parent's UserActivityDisplay property.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
        {
            Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode webFormNode = node as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode;
            if (this.BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
            {
                String entitySecurityName = this.BaseElement.Instance.Parent.GetPropertyValue<String>("EntitySecurityName");
                webFormNode.EntityName = entitySecurityName;
                webFormNode.TransactionName = this.BaseElement.Instance.Parent.Name;
                webFormNode.StandardActivityType = "Display";
                webFormNode.ActivityName = this.BaseElement.Instance.Parent.GetPropertyValue<String>("UserActivityDisplay");
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
            }
        }

        public override void Exec(CommandData cmdData)
        {
            WebPanel summaryPanel = new WebPanel(this.BaseElement.Instance.Model);

            var m = this.BaseElement.Instance.Parent.Module;
            // Appends "Summary" to the parent's name, so a parent named "Customer" gives
            // "CustomerSummary" unless a web panel with that name already exists in the module.
            summaryPanel.Name = GenerateObjectCandidateName(this.BaseElement.Instance.Parent.Name + "Summary", m);
            summaryPanel.Module = m;
            summaryPanel.SetPropertyValue("Folder", this.BaseElement.Instance.Parent.GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            var formDesigner = summaryPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
            // Selects the web panel builder generator before the root element is read and cast to
            // a designer node on the next line.
            formDesigner.SetGeneratorManager(formDesigner.GeneratorManagers.GetGeneratorManager(Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerEntryPoint._Id));
            Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode) formDesigner.RootElement;

            SetSecurityPropertiesToPanel(summaryPanel, node);

            CommandHelpers.CheckResourcesVersion(this.BaseElement.Instance.Model);

            SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(this.BaseElement.Instance.Model,
                Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Web, "Popover");
            dialog.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Web;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The rule is set before the layout is generated, and both happen only after the
                // dialog is confirmed.
                AddRulesToPanel(summaryPanel);

                Jalnora.SELDAZO.WebPanelBuilderGen.AttributesAdditionActionHelper.GenerateAttributesStructure(
                    node,
                    Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction, this.BaseElement.Instance.Parent, true, dialog.UseStandardAttributes,
                    dialog.SelectedLayout);

                PatternInstanceElement summaryElement;
                if (this.IsCommandExecutedFromTransaction())
                {
                    // Inserting at index 0 makes the new child the first one, and its presence is
                    // what Query checks to disable the command afterwards.
                    summaryElement = this.BaseElement.Children.CreateChildElement("entitySummary");
                    this.BaseElement.Children.Insert(0, summaryElement);
                }
                else
                {
                    summaryElement = this.BaseElement;
                }
                // Stores the panel under "summaryPanel" on whichever element was chosen above.
                summaryElement.Attributes["summaryPanel"] = summaryPanel;

                UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
            }
        }

        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            // The object type provider is asked for a default name based on baseName only when
            // that name is already taken. Otherwise baseName is returned unchanged.
            if (WebPanel.Get(this.BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(this.BaseElement.Instance.Model, baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
            else
                return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            var transactionElement = this.BaseElement.Instance.Parent as Transaction;
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transactionElement);
        }

        /// <summary>
        /// Declares every primary-key attribute of the transaction as an input, in key order. For
        /// example, keys CustomerId and BranchId give "parm(In:CustomerId,In:BranchId);". The
        /// argument is cast to Transaction, so any other object type throws.
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("parm(");
            sb.Append(string.Join(",", ((Jalnora.Genexus.Common.Parts.StructurePart)((Jalnora.Genexus.Common.Objects.Transaction)trn).Structure).Root.PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
            sb.Append(");");

            return sb.ToString();
        }
    }
}
