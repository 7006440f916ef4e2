/*
 * Creates a web panel that summarizes the pattern instance's parent transaction and links it back
 * to the pattern instance. Query enables the command until a summary exists for the selected
 * element. Exec builds and names the panel, copies the folder and security settings from the
 * parent, and asks the user for attributes and a layout. Only when the dialog returns OK does it
 * write the parm rule, generate the attribute structure, store the panel reference and open the
 * panel in the editor.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    class CommandCreateSummaryPanel : PatternEditorCommand
    {
        public override string Text => Messages.CmdCreateSummaryPanel;
        
        /// <summary>
        /// Compares the element's Type property with "Transaction". The answer decides where the
        /// summary is recorded: in a new "entitySummary" child, or on the selected element itself.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return (string)((PatternInstanceElement)BaseElement).Type == "Transaction";
        }
        
        /// <summary>
        /// From a transaction element, an existing "entitySummary" child disables the command. From
        /// any other element, a non-null "summaryPanelReference" property disables it. In every
        /// other case the command is enabled.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (IsCommandExecutedFromTransaction())
            {
                if(((PatternInstanceElement)BaseElement).SelectSingleElement("entitySummary") != null)
                {
                    status.State = CommandState.Disabled;
                    return;
                }
            }
            else if(((PropertiesObject)((PatternInstanceElement)BaseElement).Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
            {
                status.State = CommandState.Disabled;
                return;
            }

            status.State = CommandState.Enabled;
        }
        
        /// <summary>
        /// Acts only when the parent object's "Security" property is true. The "EntitySecurityName"
        /// value becomes both the node's entity name and the panel's integrated security permission
        /// prefix. The node is bound to the "Display" activity, named by "UserActivityDisplay".
        /// </summary>
        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel,BaseDesignerNode node)
        {
            WebFormNode nodePanel = node as WebFormNode;

            if (((PropertiesObject)((PatternInstanceElement)this.BaseElement).Instance.Parent).GetPropertyValue<bool>("Security"))
            {
                String permissionPrefix = ((PropertiesObject)((PatternInstanceElement)this.BaseElement).Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
                nodePanel.EntityName = permissionPrefix;
                nodePanel.TransactionName = ((PatternInstanceElement)this.BaseElement).Instance.Parent.Name;
                nodePanel.StandardActivityType = "Display";
                nodePanel.ActivityName = ((PropertiesObject)((PatternInstanceElement)this.BaseElement).Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", permissionPrefix);
            }
        }
 

        public override void Exec(CommandData cmdData)
        {
            WebPanel summaryPanel = new WebPanel((KBModel)((PatternInstanceElement)this.BaseElement).Instance.Model);
            Module module = ((PatternInstanceElement)this.BaseElement).Instance.Parent.Module;
            // For example, a parent named "Customer" gives "CustomerSummary", or a generated
            // default name if that web panel already exists in the module.
            summaryPanel.Name = GenerateObjectCandidateName(((PatternInstanceElement)this.BaseElement).Instance.Parent.Name + "Summary", module);
            summaryPanel.Module = module;
            summaryPanel.SetPropertyValue("Folder", ((PropertiesObject)((PatternInstanceElement)BaseElement).Instance.Parent).GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");
            FormDesignerPart fpart = ((KBPartCollection<KBObject, KBObjectPart>)summaryPanel.Parts).Get<FormDesignerPart>();
            // The form part is bound to the web panel designer's generator manager before its root
            // element is read and filled in below.
            fpart.SetGeneratorManager(fpart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            BaseDesignerNode rootElement = (BaseDesignerNode)fpart.RootElement;
            SetSecurityPropertiesToPanel(summaryPanel,rootElement);
            CommandHelpers.CheckResourcesVersion((KBModel)((PatternInstanceElement)this.BaseElement).Instance.Model);

            SelectAttributesRenderDialog attributeDialog = new SelectAttributesRenderDialog((KBModel)((PatternInstanceElement)this.BaseElement).Instance.Model, default(WebFormGenerators_Enum), "Popover");
            attributeDialog.WebFormGenerator = default(WebFormGenerators_Enum);
            attributeDialog.ShowDialog();
            DynamicLayoutDefinition selectedLayout = (DynamicLayoutDefinition)attributeDialog.SelectedLayout;
            // If the dialog is cancelled, no rules, attributes or pattern reference are written
            // and the panel is not opened.
            if (attributeDialog.DialogResult == DialogResult.OK)
            {
                Boolean generateAttributes = attributeDialog.UseStandardAttributes;
                selectedLayout = (DynamicLayoutDefinition)attributeDialog.SelectedLayout;
                // Replaces the panel's whole rules source with the parm rule built from the parent
                // transaction's primary key.
                AddRulesToPanel(summaryPanel);
                AttributesAdditionActionHelper.GenerateAttributesStructure(rootElement, default(Datasource_Enum), ((PatternInstanceElement)this.BaseElement).Instance.Parent, true, generateAttributes, selectedLayout);

                PatternInstanceElement summaryElement;
                // From a transaction, a new "entitySummary" child is created and inserted at index
                // 0. From any other element, the reference is stored on the selected element
                // itself.
                if (IsCommandExecutedFromTransaction())
                {
                    summaryElement = ((PatternInstanceElement)this.BaseElement).Children.CreateChildElement("entitySummary");
                    ((PatternInstanceElement)this.BaseElement).Children.Insert(0, summaryElement);
                }
                else
                {
                    summaryElement = (PatternInstanceElement)this.BaseElement;
                }
                ((PropertiesObject)summaryElement.Attributes)["summaryPanel"] = summaryPanel;
                UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
            }
        }

        

        /// <summary>
        /// Returns baseName unchanged when no web panel with that qualified name exists in the
        /// module. Otherwise the package's object type provider picks a default web panel name
        /// derived from baseName. Only web panels are checked for a clash.
        /// </summary>
        private string GenerateObjectCandidateName(string baseName,Module module)
        {
            if (WebPanel.Get((KBModel)((PatternInstanceElement)this.BaseElement).Instance.Model, new QualifiedName(module, baseName)) != null)
                return ((IObjectTypeProvider)((AbstractPackage)Package.GetPackage).GetObjectTypeProvider())
                    .GetDefaultName((KBModel)((PatternInstanceElement)this.BaseElement).Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
            else
                return baseName;
        }

        private void AddRulesToPanel(WebPanel summaryPanel)
        {
            Transaction trn = ((PatternInstanceElement)this.BaseElement).Instance.Parent as Transaction;
            summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
        }

        /// <summary>
        /// Emits one "In:" parameter per primary key attribute of the root level, in PrimaryKey
        /// order, joined by commas. For example, keys CustomerId and CountryId give
        /// "parm(In:CustomerId,In:CountryId);".
        /// </summary>
        public static string CreateSummaryPanelParmRule(object trn)
        {
            StringBuilder parmRule = new StringBuilder();
            parmRule.Append("parm(");
            parmRule.Append(String.Join(",",((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
            parmRule.Append(");");

            return parmRule.ToString();
        }

    }
}
