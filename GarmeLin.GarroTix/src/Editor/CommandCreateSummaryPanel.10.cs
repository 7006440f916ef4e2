/*
 * Creates a summary web panel for the pattern instance's parent transaction and links it back to
 * the selected pattern element. Query shows the command only while no summary link exists. For a
 * Transaction node it checks for an entitySummary child; for any other element it checks the
 * summaryPanelReference attribute. Exec names and places the panel, sets up its designer root,
 * copies security settings and asks the user for attributes and layout. It then writes a parm
 * rule, generates the attribute structure, stores the panel on the element and opens it.
 */
namespace GarmeLin.GarroTix.Editor
{
    #region Using

    using System;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Packages;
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

    #endregion

    internal class CommandCreateSummaryPanel : PatternEditorCommand
    {
        #region Public Methods

        public override string Text
        {
            get { return Messages.CmdCreateSummaryPanel; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Query and Exec both use this to choose between adding an entitySummary child and using
        /// the selected element itself.
        /// </summary>
        bool IsCommandExecutedFromTransaction()
        {
            return BaseElement.Type == "Transaction";
        }

        #endregion

        #region EditorCommand Members

        /// <summary>
        /// When a summary already exists, the command is hidden rather than disabled.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (IsCommandExecutedFromTransaction())
            {
                if (BaseElement.SelectSingleElement("entitySummary") == null)
                {
                    status.State = CommandState.Enabled;
                    return;
                }
                status.State = CommandState.Invisible;
                return;
            }
            if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
            {
                status.State = CommandState.Enabled;
                return;
            }
            status.State = CommandState.Invisible;
        }

        /// <summary>
        /// Does nothing unless the parent's Security property is true. The EntitySecurityName value
        /// goes both onto the root form node and into the panel's
        /// IntegratedSecurityPermissionPrefix, with the activity type fixed to Display.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode summaryNode = node as WebFormNode;
            if (!BaseElement.Instance.Parent.GetPropertyValue<bool>("Security"))
            {
                return;
            }

            string securityName = BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
            summaryNode.EntityName = securityName;
            summaryNode.TransactionName = BaseElement.Instance.Parent.Name;
            summaryNode.StandardActivityType = "Display";
            summaryNode.ActivityName = BaseElement.Instance.Parent.GetPropertyValue<string>("UserActivityDisplay");
            summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", securityName);
        }


        public override void Exec(CommandData cmdData)
        {
            WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);

            #region Set Name and Folder

            var module = (Module)BaseElement.Instance.Parent.Module;
            // For a parent named Customer the candidate is CustomerSummary, replaced by a
            // provider-made default name if a web panel with that name already exists in the
            // module.
            summaryPanel.Name = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", module);
            summaryPanel.Module = module;
            summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));

            #endregion

            // Makes the panel a web component.
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            #region create design structure of panel

            FormDesignerPart designerPart = summaryPanel.Parts.Get<FormDesignerPart>();
            // The web panel designer's generator manager is chosen before RootElement is read, so
            // the root node passed to the security and attribute steps comes from that designer.
            designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            BaseDesignerNode node = (BaseDesignerNode)designerPart.RootElement;

            SetSecurityPropertiesToPanel(summaryPanel, node);

            #region Add attributes and variables
            CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);
            SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(BaseElement.Instance.Model, default(WebFormGenerators_Enum), "Popover");
            dialog.WebFormGenerator = default(WebFormGenerators_Enum);
            dialog.ShowDialog();
            // Any result other than OK ends Exec here. The panel has been built in memory but is
            // neither linked to the element nor opened.
            if (dialog.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            Boolean standardMaster = dialog.UseStandardAttributes;
            DynamicLayoutDefinition layout = (DynamicLayoutDefinition)dialog.SelectedLayout;

            #region Add rules

            // The parm rule takes every primary key attribute of the parent transaction as an
            // input.
            AddRulesToPanel(summaryPanel);

            #endregion

            // Fills the root node with the parent transaction's attributes, using the user's
            // standard-attribute choice and selected layout.
            AttributesAdditionActionHelper.GenerateAttributesStructure(node, default(Datasource_Enum), BaseElement.Instance.Parent, true, standardMaster, layout);
            #endregion

            #endregion

            #region Create and set parameters to call Summary Panel

            PatternInstanceElement summaryButton;
            if (IsCommandExecutedFromTransaction())
            {
                // The new entitySummary child is inserted at index 0, so it comes first among the
                // element's children.
                summaryButton = BaseElement.Children.CreateChildElement("entitySummary");
                BaseElement.Children.Insert(0, summaryButton);
            }
            else
            {
                summaryButton = BaseElement;
            }
            summaryButton.Attributes["summaryPanel"] = summaryPanel;

            #endregion

            UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
        }

        #endregion

        /// <summary>
        /// Returns baseName unchanged when no web panel with that qualified name exists in the
        /// module. Otherwise the object type provider supplies a default name derived from
        /// baseName.
        /// </summary>
        private string GenerateObjectCandidateName(string baseName, Module module)
        {

            if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
            {
                return Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
            }
            return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction transaction = BaseElement.Instance.Parent as Transaction;
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
        }

        /// <summary>
        /// Keeps the root level's primary key order: keys CustomerId and CountryId give
        /// "parm(In:CustomerId,In:CountryId);". The argument is cast directly to Transaction.
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            System.Text.StringBuilder source = new System.Text.StringBuilder();
            source.Append("parm(");
            source.Append(string.Join(",", ((Jalnora.Genexus.Common.Parts.TransactionLevel)((Jalnora.Genexus.Common.Objects.Transaction)trn).Structure.Root).PrimaryKey.ConvertAll<string>(trnAtt => "In:" + trnAtt.Name)));
            source.Append(");");
            return source.ToString();
        }
    }
}
