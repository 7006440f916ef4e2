/*
 * Adds an editor command that creates a web panel summarizing the pattern instance's parent
 * transaction and links it to the current element. Query enables the command only while no summary
 * exists yet. From a "Transaction" element, that means no "entitySummary" child. From any other
 * element, it means no "summaryPanelReference" value. Exec builds the panel, copies security
 * settings, asks the user for a layout, writes a parm rule from the primary key and generates the
 * attribute structure. It then stores the panel on the element and opens it in the editor.
 */
#region Using directives

using System;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using GarmeLin.GarroTix.Resources;

#endregion

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandCreateSummaryPanel : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdCreateSummaryPanel; }
        }

        /// <summary>
        /// The type comparison is exact, so any other element type takes the reference-property
        /// branch in Query and the "use this element" branch in Exec.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return this.BaseElement.Type == "Transaction";
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (IsCommandExecutedFromTransaction())
            {
                // An existing "entitySummary" child means Exec already ran here, so a second
                // summary is blocked.
                if (this.BaseElement.SelectSingleElement("entitySummary") != null)
                {
                    status.State = CommandState.Disabled;
                    return;
                }
                status.State = CommandState.Normal;
                return;
            }

            // A non-null reference means this element already points at a summary panel.
            if (this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
            {
                status.State = CommandState.Disabled;
                return;
            }
            status.State = CommandState.Normal;
        }

        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode form = node as WebFormNode;
            // Security fields are copied only when the parent's Security property is true;
            // otherwise the form keeps its defaults and no permission prefix is set.
            if (this.BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
            {
                string userLevel = this.BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
                form.EntityName = userLevel;
                form.TransactionName = this.BaseElement.Instance.Parent.Name;
                form.StandardActivityType = "Display";
                form.ActivityName = this.BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");

                // The entity security name is also used as the panel's permission prefix, so form
                // security and integrated security share one name.
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix",
                                              userLevel);  // For integrated security support
            }
        }

        public override void Exec(CommandData cmdData)
        {
            WebPanel summaryPanel = new WebPanel(this.BaseElement.Instance.Model);
            Module module = this.BaseElement.Instance.Parent.Module;
            // For a parent named "Customer" the candidate is "CustomerSummary"; if that name is
            // already taken in the module, a default name is requested instead.
            summaryPanel.Name = GenerateObjectCandidateName(this.BaseElement.Instance.Parent.Name + "Summary", module);
            summaryPanel.Module = module;
            summaryPanel.SetPropertyValue("Folder", this.BaseElement.Instance.Parent.GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            FormDesignerPart designerPart = summaryPanel.Parts.Get<FormDesignerPart>();
            designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            // The root node is read after the generator manager is set, and security and attribute
            // generation both write into this node.
            BaseDesignerNode node = (BaseDesignerNode)designerPart.RootElement;

            //Set security properties
            SetSecurityPropertiesToPanel(summaryPanel, node);

            CommandHelpers.CheckResourcesVersion(this.BaseElement.Instance.Model);

            DynamicLayoutDefinition layout = null;
            bool useStandardAttributes = false;
            SelectAttributesRenderDialog tempDialog = new SelectAttributesRenderDialog(this.BaseElement.Instance.Model, default(WebFormGenerators_Enum), "Popover");
            tempDialog.WebFormGenerator = default(WebFormGenerators_Enum);
            // Cancelling returns before any rules are written or the panel is linked to the
            // element, so nothing is stored on the pattern instance.
            if (tempDialog.ShowDialog() == DialogResult.OK)
            {
                useStandardAttributes = tempDialog.UseStandardAttributes;
                layout = tempDialog.SelectedLayout;
            }
            else
                return;

            // The parm rule is written before the attribute structure is generated.
            AddRulesToPanel(summaryPanel);

            AttributesAdditionActionHelper.GenerateAttributesStructure(node,
                                                               default(Datasource_Enum),
                                                               this.BaseElement.Instance.Parent,
                                                               true, // addLevels
                                                               useStandardAttributes,
                                                               layout);

            PatternInstanceElement summaryElement;
            if (IsCommandExecutedFromTransaction())
            {
                summaryElement = this.BaseElement.Children.CreateChildElement("entitySummary");
                // Inserting at index 0 places the new summary first among the element's children.
                this.BaseElement.Children.Insert(0, summaryElement);
            }
            else
            {
                summaryElement = this.BaseElement;
            }
            // Assigning the panel under "summaryPanel" is what links it to the pattern element.
            summaryElement.Attributes["summaryPanel"] = summaryPanel;

            UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
        }

        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            // The provider is asked for a default name only when the base name already exists, and
            // the name it returns is not checked again here.
            if (WebPanel.Get(this.BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(this.BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));

            return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction trn = this.BaseElement.Instance.Parent as Transaction;
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
        }

        public static string CreateSummaryPanelParmRule(Object trn)
        {
            StringBuilder parmRule = new StringBuilder();
            parmRule.Append("parm(");
            // Each primary key attribute becomes an "In:" parameter in key order. A key of
            // CustomerId and CountryId gives "parm(In:CustomerId,In:CountryId);", and an empty key
            // gives "parm();".
            parmRule.Append(String.Join(",", ((Transaction)trn).Structure.Root.PrimaryKey.ConvertAll<string>(trnAtt => "In:" + trnAtt.Name)));
            parmRule.Append(");");
            return parmRule.ToString();
        }
    }
}
