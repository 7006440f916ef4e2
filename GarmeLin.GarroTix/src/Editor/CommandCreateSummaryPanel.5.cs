/*
 * Adds an editor command that creates a summary web panel for the transaction behind a pattern
 * instance element and links the panel back to that element. Query enables the command only while
 * no summary exists. For an element of type "Transaction" it looks for an "entitySummary" child;
 * for any other element it looks for a "summaryPanelReference" attribute. Exec builds the panel in
 * the parent's module and folder under a free name, applies security settings to its form root and
 * asks the user for a layout. Only on OK does it write the parm rule, generate the attribute
 * structure, attach the panel and open it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Udm.Framework;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Every use of BaseElement casts it to PatternInstanceElement, so the command expects to run
    /// on pattern instance elements.
    /// </summary>
    internal class CommandCreateSummaryPanel : PatternEditorCommand
    {
        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Messages.CmdCreateSummaryPanel;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsCommandExecutedFromTransaction()
        {
            // Splits the two places the command runs: a "Transaction" element, which gets a new
            // child, and any other element, which receives the panel itself.
            return ((PatternInstanceElement)this.BaseElement).Type == "Transaction";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Query(CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            if (IsCommandExecutedFromTransaction())
            {
                // An existing "entitySummary" child disables the command, so running it from this
                // element cannot add a second summary child.
                if (((PatternInstanceElement)this.BaseElement).SelectSingleElement("entitySummary") != null)
                    status.State = CommandState.Disabled;
                else
                    status.State = CommandState.Enabled;
            }
            else if (((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
                status.State = CommandState.Disabled;
            else
                status.State = CommandState.Enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode webFormNode = node as WebFormNode;
            // Security values are copied only when the parent's "Security" property is true;
            // otherwise the form node and panel keep their defaults.
            if (((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<bool>("Security"))
            {
                string attributeValue = ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
                webFormNode.EntityName = attributeValue;
                webFormNode.TransactionName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.Name;
                // The panel is bound to the "Display" activity, and its name comes from the
                // parent's "UserActivityDisplay" property.
                webFormNode.StandardActivityType = "Display";
                webFormNode.ActivityName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
                // The same entity security name serves as the form's entity and the panel's
                // permission prefix.
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", attributeValue);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            bool useStandardAttributes;
            WebPanel summaryPanel;
            Module module;
            BaseDesignerNode node;
            SelectAttributesRenderDialog dialog;
            DynamicLayoutDefinition layoutDefinition;
            PatternInstanceElement patternInstanceElement;
            // The panel is only built in memory here; Exec saves nothing and hands it to the
            // document manager at the end.
            summaryPanel = new WebPanel(((PatternInstanceElement)this.BaseElement).Instance.Parent.Model);
            module = ((PatternInstanceElement)this.BaseElement).Instance.Parent.Module;
            // For a parent named "Customer" the base name is "CustomerSummary"; if that web panel
            // already exists in the module, a default name is asked for instead.
            summaryPanel.Name = GenerateObjectCandidateName(((PatternInstanceElement)this.BaseElement).Instance.Parent.Name + "Summary", module);
            summaryPanel.Module = module;
            summaryPanel.SetPropertyValue("Folder", ((PatternInstanceElement)this.BaseElement).Instance.Parent.GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            FormDesignerPart formDesigner = summaryPanel.Parts.Get<FormDesignerPart>();
            // The web panel generator is chosen before RootElement is read, so the node used for
            // security and structure belongs to that generator.
            formDesigner.SetGeneratorManager(formDesigner.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            node = (BaseDesignerNode)formDesigner.RootElement;
            SetSecurityPropertiesToPanel(summaryPanel, node);

            // Load Layouts
            CommandHelpers.CheckResourcesVersion(((PatternInstanceElement)this.BaseElement).Instance.Parent.Model);
            dialog = new SelectAttributesRenderDialog(((PatternInstanceElement)this.BaseElement).Instance.Parent.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.dotNet, "Popover", false);
            dialog.WebFormGenerator = WebFormGenerators_Enum.dotNet;
            // The dialog is modal. Any result other than OK leaves the element untouched, with no
            // rules, structure or link written.
            dialog.ShowDialog();
            if (dialog.DialogResult == DialogResult.OK)
            {
                useStandardAttributes = dialog.UseStandardAttributes;
                layoutDefinition = dialog.SelectedLayout;
                // Add rules to panel for transaction
                AddRulesToPanel(summaryPanel);
                // Create structure
                AttributesAdditionActionHelper.GenerateAttributesStructure(
                                                                            node,
                                                                            Datasource_Enum.Transaction,
                                                                            ((PatternInstanceElement)this.BaseElement).Instance.Parent,
                                                                            true,
                                                                            useStandardAttributes,
                                                                            layoutDefinition
                                                                            );
                // From a transaction, a new "entitySummary" child is created and inserted at index
                // 0, ahead of existing children.
                if (IsCommandExecutedFromTransaction())
                {
                    patternInstanceElement = (PatternInstanceElement)((PatternInstanceElement)this.BaseElement).Children.CreateChildElement("entitySummary");
                    ((PatternInstanceElement)this.BaseElement).Children.Insert(0, patternInstanceElement);
                }
                else
                {
                    patternInstanceElement = ((PatternInstanceElement)this.BaseElement);
                }
                // Edit elements for create
                patternInstanceElement.Attributes["summaryPanel"] = summaryPanel;

                // Opens the new panel in the editor.
                UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
            }
        }

        #region  Private methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            // Existence is checked inside the given module, but GetDefaultName receives only the
            // model and base name.
            if (WebPanel.Get(((PatternInstanceElement)this.BaseElement).Instance.Parent.Model, new QualifiedName(module, baseName)) != null)
                return Package.GetPackage.GetObjectTypeProvider().GetDefaultName(((PatternInstanceElement)this.BaseElement).Instance.Parent.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
            return baseName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction transaction = ((PatternInstanceElement)this.BaseElement).Instance.Parent as Transaction;
            // The panel's rule source is replaced outright by the parm rule built from the
            // transaction.
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder ParmRule = new StringBuilder();
            ParmRule.Append("parm(");
            // Only the root level's primary key is used, each attribute as an input. Keys
            // CustomerId and CountryId give "parm(In:CustomerId,In:CountryId);", and an empty key
            // gives "parm();".
            ParmRule.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(new Converter<TransactionAttribute, string>(trnAtt => "In:" + trnAtt.Name))));
            ParmRule.Append(");");
            return ParmRule.ToString();
        }
        #endregion
    }
}
