/*
 * Creates a web panel that summarizes the pattern instance's parent transaction, then links it
 * back to the pattern instance. Query enables the command only while no summary exists yet. Exec
 * first builds the panel: a free name, the parent's folder, a web component setting, security data
 * and a designer root. It then shows a layout dialog. Only when the user confirms does it add the
 * parm rule, generate attributes from the transaction, store the panel on the instance and open
 * it.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Text;
using System.Windows.Forms;
using RES = GarmeLin.GarroTix.Resources.Messages;

namespace GarmeLin.GarroTix.Editor
{
    class CommandCreateSummaryPanel : PatternEditorCommand
    {
        public override string Text => RES.CmdCreateSummaryPanel;

        /// <summary>
        /// Query and Exec both branch on this: a transaction element gets a new entitySummary
        /// child, and any other element holds the panel itself.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return this.BaseElement.Type == "Transaction";
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Outside a transaction element, a set summaryPanelReference means the summary already
            // exists, so the command is disabled.
            if (!IsCommandExecutedFromTransaction())
            {
                if (this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
                {
                    status.State = CommandState.Disabled;
                    return;
                }
                status.State = CommandState.Enabled;
                return;
            }
            // On a transaction element, an existing entitySummary child disables the command.
            if (this.BaseElement.SelectSingleElement("entitySummary") != null) { status.State = CommandState.Disabled; return; }
            status.State = CommandState.Enabled;
        }

        /// <summary>
        /// Does nothing when the parent's Security property is false. Otherwise it sets the entity,
        /// transaction and Display activity on the designer root, and reuses the entity security
        /// name as the panel's permission prefix.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            string EntitySecurityName;

            if (BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
            {
                WebFormNode root = node as WebFormNode;
                EntitySecurityName = BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
                root.EntityName = EntitySecurityName;
                root.TransactionName = BaseElement.Instance.Parent.Name;
                root.StandardActivityType = "Display";
                root.ActivityName = BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", EntitySecurityName);
            }
        }

        public override void Exec(CommandData cmdData)
        {
            bool isTransaction = false;
            bool deleteNode = false;
            DynamicLayoutDefinition selectedLayout = null;

            WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);

            Module module = BaseElement.Instance.Parent.Module;

            // The parent name plus Summary, for example Customer gives CustomerSummary, is kept
            // unless a web panel with that name already exists in the module.
            summaryPanel.Name = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", module);
            summaryPanel.Module = module;
            summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            FormDesignerPart designerPart = summaryPanel.Parts.Get<FormDesignerPart>();
            designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            BaseDesignerNode rootNode = (BaseDesignerNode)designerPart.RootElement;

            SetSecurityPropertiesToPanel(summaryPanel, rootNode);

            CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

            SelectAttributesRenderDialog entityTypeSelection = new SelectAttributesRenderDialog(BaseElement.Instance.Model, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.AllInOne, "Popover");
            entityTypeSelection.WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.AllInOne;
            // If the dialog is cancelled, isTransaction stays false, so the panel is not used
            // further and the instance is left unchanged.
            if (entityTypeSelection.ShowDialog() == DialogResult.OK)
            {
                selectedLayout = entityTypeSelection.SelectedLayout;
                // UseStandardAttributes is passed to GenerateAttributesStructure as its deleteNode
                // argument.
                deleteNode = entityTypeSelection.UseStandardAttributes;
                isTransaction = true;
            }
            else 
            {
                isTransaction = false;
            }
            if (isTransaction)
            {
                AddRulesToPanel(summaryPanel);

                AttributesAdditionActionHelper.GenerateAttributesStructure(rootNode, Datasource_Enum.Transaction, BaseElement.Instance.Parent, true, deleteNode, selectedLayout);

                PatternInstanceElement summaryInstance;
                if (IsCommandExecutedFromTransaction())
                {
                    // The new child is inserted at position 0, so it comes before any existing
                    // children.
                    summaryInstance = BaseElement.Children.CreateChildElement("entitySummary");
                    BaseElement.Children.Insert(0, summaryInstance);
                }
                else
                {
                    summaryInstance = BaseElement;
                }
                summaryInstance.Attributes["summaryPanel"] = summaryPanel;

                UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
            }
        }

        /// <summary>
        /// If a web panel named baseName exists in the module, the object type provider's default
        /// name for baseName is returned instead.
        /// </summary>
        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            if (WebPanel.Get(this.BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
            {
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(this.BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
            }
            return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction trn = this.BaseElement.Instance.Parent as Transaction;
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
        }

        /// <summary>
        /// Emits one In: parameter per primary-key attribute of the root level. For example, keys
        /// CustomerId and CountryId give parm(In:CustomerId,In:CountryId);, and an empty key gives
        /// parm();. The argument must be a Transaction, or the cast throws.
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder sbSource = new StringBuilder();
            sbSource.Append("parm(");
            sbSource.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
            sbSource.Append(");");
            return sbSource.ToString();
        }
    }
}
