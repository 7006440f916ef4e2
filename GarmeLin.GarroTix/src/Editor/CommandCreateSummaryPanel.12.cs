/*
 * Adds an editor command that creates a summary web panel for the pattern instance's parent
 * transaction and links it to the instance. Query offers the command only while no summary is
 * recorded. Exec builds and names the panel, copies the folder, applies security settings and then
 * asks the user for a layout. Only when the dialog returns OK does it add a parm rule, generate
 * the attribute layout, store the panel on an element and open it in the editor. On cancel the
 * panel is still built in memory, but nothing links it or opens it.
 */
#region

using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using UDM = Jalnora.SELDAZO.ObjectDesigner.UDM;

#endregion

namespace GarmeLin.GarroTix.Editor
{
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
        /// The comparison is exact and case-sensitive. It splits the command into the
        /// Transaction-element path and the path for every other element.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return (this.BaseElement.Type == "Transaction");
        }

        /// <summary>
        /// Once a summary exists, the command is disabled, so it is not offered a second time.
        /// Transaction elements are checked for an "entitySummary" child, which Exec inserts. Other
        /// elements are checked for a "summaryPanelReference" attribute.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (IsCommandExecutedFromTransaction())
            {
                if (BaseElement.SelectSingleElement("entitySummary") == null)
                {
                    status.State = CommandState.Enabled;
                }
                else
                {
                    status.State = CommandState.Disabled;
                }
            }
            else
            {
                if (((PatternInstanceElement)BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
                {
                    status.State = CommandState.Enabled;
                }
                else
                {
                    status.State = CommandState.Disabled;
                }
            }

        }

        /// <summary>
        /// Sets the security properties to the summary panel
        /// </summary>
        /// <param name="summaryPanel">Summary panel</param>
        /// <param name="node">Panel Node</param>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, UDM.BaseDesignerNode node)
        {
            string permissionRule;

            WebFormNode webFormNode = node as WebFormNode;

            // When the parent transaction's Security property is false, neither the panel nor the
            // node is changed.
            if (BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
            {
                // The same EntitySecurityName value becomes both the node's entity name and the
                // panel's permission prefix, so the two stay aligned.
                permissionRule = BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
                webFormNode.EntityName = permissionRule;
                webFormNode.TransactionName = BaseElement.Instance.Parent.Name;
                webFormNode.StandardActivityType = "Display";
                webFormNode.ActivityName = BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", permissionRule);
            }
        }

        public override void Exec(CommandData cmdData)
        {

            bool createWebComponent = false;
            bool useStandardAttributes = false;
            PatternInstanceElement childSummaryChild;

            WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
            Module module = (Module)BaseElement.Instance.Parent.Module;
            // For example, a parent named "Customer" gives "CustomerSummary", unless a web panel
            // with that name already exists in the module.
            summaryPanel.Name = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", module);
            summaryPanel.Module = module;
            summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            FormDesignerPart formPart = summaryPanel.Parts.Get<FormDesignerPart>();
            // The form part is bound to the web panel designer's generator before its root node is
            // taken and filled.
            formPart.SetGeneratorManager(formPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));

            UDM.BaseDesignerNode node = (UDM.BaseDesignerNode)formPart.RootElement;
            // Security settings are applied before the dialog is shown, so they are set even when
            // the user cancels.
            SetSecurityPropertiesToPanel(summaryPanel, node);

            CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

            SelectAttributesRenderDialog dlg = new SelectAttributesRenderDialog(BaseElement.Instance.Model, WebFormGenerators_Enum.SDPanelGeneratorId, "Popover");
            dlg.WebFormGenerator = WebFormGenerators_Enum.SDPanelGeneratorId;
            dlg.ShowDialog();
            // The layout is read before the result is checked and read again on OK. On cancel it
            // goes unused.
            var layout = dlg.SelectedLayout;

            if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                createWebComponent = true;
                useStandardAttributes = dlg.UseStandardAttributes;
                layout = dlg.SelectedLayout;
            }
            else
            {
                createWebComponent = false;
            }

            if (createWebComponent)
            {
                AddRulesToPanel(summaryPanel);
                // The node is filled from the parent transaction's attributes, using the layout
                // and standard-attribute choice from the dialog.
                AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.Transaction, BaseElement.Instance.Parent, true, useStandardAttributes, layout);

                if (IsCommandExecutedFromTransaction())
                {
                    childSummaryChild = (PatternInstanceElement)BaseElement.Children.CreateChildElement("entitySummary");
                    // The new child is placed first among the children, and it is the element
                    // Query later looks for.
                    BaseElement.Children.Insert(0, childSummaryChild);
                }
                else
                {
                    // Outside a transaction, the current element itself receives the panel
                    // reference.
                    childSummaryChild = (PatternInstanceElement)BaseElement;
                }

                childSummaryChild.Attributes["summaryPanel"] = summaryPanel;
                UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
            }
        }

        /// <summary>
        /// Only web panels with the same name in the same module count as a clash. In that case the
        /// object type provider supplies a default name derived from the base name.
        /// </summary>
        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            // check name is being used.
            if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
            {
                return Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
            }

            return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction trn = this.BaseElement.Instance.Parent as Transaction;
            // The rules source is replaced entirely, not appended to.
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);

        }

        /// <summary>
        /// Builds one In parameter per primary-key attribute of the root level, in key order. For
        /// example, a key of CustomerId and CompanyId gives "parm(In:CustomerId,In:CompanyId);".
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("parm(");
            sb.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll<string>(
                                       delegate(TransactionAttribute trnAtt) { return "In:" + trnAtt.Name; }
                                       )));
            sb.Append(");");
            return sb.ToString();
        }
    }
}
