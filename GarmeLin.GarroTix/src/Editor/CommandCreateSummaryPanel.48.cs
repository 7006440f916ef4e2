/*
 * Adds an editor command that creates a web panel summarizing the parent transaction and links it
 * to the pattern instance element. Query enables the command only while the current element has no
 * summary. Exec builds the panel and copies folder and security settings from the parent. It then
 * asks the user for attribute rendering options, writes a parm rule from the transaction's primary
 * key and generates the form. Finally it records the panel on an "entitySummary" child or on the
 * element itself and opens it; nothing is attached if the dialog is cancelled.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System;
using System.Linq;
using System.Text;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
    {
        public override string Text
        {
            get { return GarmeLin.GarroTix.Resources.Messages.CmdCreateSummaryPanel; }
        }


        public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            // On a transaction element the command is available only while no "entitySummary"
            // child exists; on any other element only while it has no "summaryPanelReference" value.
            if (IsCommandExecutedFromTransaction())
            {
                if (BaseElement.SelectSingleElement("entitySummary") != null)
                {
                    status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
                    return;
                }

                status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
            }
            else
            {
                if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
                {
                    status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
                    return;
                }

                status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
            }
        }

        /// <summary>
        /// True only on the transaction element itself; Query and Exec use it to choose between an
        /// "entitySummary" child and the element directly.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return (BaseElement.Type == "Transaction");
        }

        /// <summary>
        /// Returns without changes when the parent's "Security" property is false. Otherwise the
        /// parent's entity security name becomes both the form root's EntityName and the panel's
        /// IntegratedSecurityPermissionPrefix, and the form is marked as a "Display" activity named
        /// by the parent's UserActivityDisplay property.
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
        {
            WebFormNode activitySection = node as WebFormNode;
            string integratedSecurityPermissionPrefix = null;
            KBObject parent = BaseElement.Instance.Parent;

            if (!parent.GetPropertyValue<bool>("Security"))
            {
                return;
            }

            integratedSecurityPermissionPrefix = parent.GetPropertyValue<string>("EntitySecurityName");
            activitySection.EntityName = integratedSecurityPermissionPrefix;
            activitySection.TransactionName = parent.Name;
            activitySection.StandardActivityType = "Display";
            activitySection.ActivityName = parent.GetPropertyValue<string>("UserActivityDisplay");

            summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", integratedSecurityPermissionPrefix);
        }

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
            bool useStandardAttributes = false;
            bool mustReplaceTheme = true;
            DynamicLayoutDefinition selectedLayout = null;
            // The parent object supplies the panel's name, folder, security settings and attribute
            // structure.
            KBObject parent = BaseElement.Instance.Parent;

            WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
            Module module = (Module)parent.Module;
            // The base name is the parent name plus "Summary": a transaction Customer yields
            // CustomerSummary unless a web panel with that name already exists in the module.
            summaryPanel.Name = GenerateObjectCandidateName(parent.Name + "Summary", module);
            summaryPanel.Module = module;

            summaryPanel.SetPropertyValue("Folder", parent.GetPropertyValue("Folder"));
            // Marks the new panel as a web component.
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formSummaryPanelPart = summaryPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
            // Binds the form part to the web panel designer generator before its root node is read
            // and filled below.
            formSummaryPanelPart.SetGeneratorManager(formSummaryPanelPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)formSummaryPanelPart.RootElement;

            // Runs before the dialog, so the security properties are set even when the user
            // cancels, although the panel is then neither attached nor opened.
            SetSecurityPropertiesToPanel(summaryPanel, node);

            CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

            SelectAttributesRenderDialog form = new SelectAttributesRenderDialog(BaseElement.Instance.Model, WebFormGenerators_Enum.WebApp, "Popover");
            form.WebFormGenerator = WebFormGenerators_Enum.WebApp;

            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                useStandardAttributes = form.UseStandardAttributes;
                selectedLayout = form.SelectedLayout;
                AddRulesToPanel(summaryPanel);
                // Fills the form from the parent's attributes derived from its primary keys, using
                // the options chosen in the dialog; the theme is always replaced because
                // mustReplaceTheme is true.
                Jalnora.SELDAZO.WebPanelBuilderGen.AttributesAdditionActionHelper.GenerateAttributesStructure(node, Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.DerivedFromPrimaryKeys, parent, mustReplaceTheme, useStandardAttributes, selectedLayout);

                PatternInstanceElement PatternSummaryPanel;
                if (IsCommandExecutedFromTransaction())
                {
                    PatternSummaryPanel = BaseElement.Children.CreateChildElement("entitySummary");
                    // Inserting at index 0 makes the new child the first among the element's
                    // children; its presence is what disables the command in Query afterwards.
                    BaseElement.Children.Insert(0, PatternSummaryPanel);
                }
                else
                {
                    PatternSummaryPanel = BaseElement;
                }
                PatternSummaryPanel.Attributes["summaryPanel"] = summaryPanel;

                UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
            }
        }

        /// <summary>
        /// Returns baseName unchanged when no web panel with that qualified name exists in the
        /// module; otherwise asks the object type provider for a default web panel name built from
        /// baseName in the model.
        /// </summary>
        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
            {
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
            }
            else
            {
                return baseName;
            }
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction trn = BaseElement.Instance.Parent as Transaction;
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
        }

        /// <summary>
        /// Emits one "In:" parameter per primary key attribute, in key order and comma-joined; keys
        /// CustomerId and BranchId give "parm(In:CustomerId,In:BranchId);". The argument is typed
        /// object and cast to Transaction inside.
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder result = new StringBuilder();
            result.Append("parm(");
            result.Append(string.Join(",", ((Transaction)trn).Structure.Root.PrimaryKey.ConvertAll<string>(trnAtt => "In:" + trnAtt.Name)));
            result.Append(");");
            return result.ToString();
        }
    }
}
