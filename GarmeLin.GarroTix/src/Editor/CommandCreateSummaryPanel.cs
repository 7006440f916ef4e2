/*
 * Creates a summary web panel for a pattern element and links it back to that element. Query
 * enables the command only while the element has no summary yet. Exec builds a WebPanel in the
 * parent object's module, named after the parent plus "Summary" or a default name if that name is
 * taken. It copies the folder, points the form part at the web panel builder generator and copies
 * security settings from the parent transaction. It then shows an attribute selection dialog, and
 * only on OK writes the parm rule, generates the attribute structure, attaches the panel to an
 * entitySummary child (from a transaction) or to the element itself, and opens it.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM; 
using SelectAttributesRenderDialog = Jalnora.SELDAZO.WebPanelBuilderGen.Commands.SelectAttributesRenderDialog;


namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel : PatternEditorCommand
	{
		
		public CommandCreateSummaryPanel(PatternInstanceElement onElement)
            : base(onElement)
        { }

        public override string Text
        {
			get {return GarmeLin.GarroTix.Resources.Messages.CmdCreateSummaryPanel;}
		}

        /// <summary>
        /// The command works on two kinds of node: a Transaction node, where the panel goes under a
        /// new entitySummary child, and any other node, where it is stored on the element's own
        /// attributes.
        /// </summary>
        private bool IsCommandExecutedFromTransaction()
        {
            return (BaseElement.Type == "Transaction");
        }
        
        public override void Query(Artech.Common.Framework.Commands.CommandData cmdData, Artech.Common.Framework.Commands.CommandStatus status)
        {
            if (IsCommandExecutedFromTransaction())
            {
                // From a transaction, the command is Enabled only while no entitySummary child
                // exists; once Exec has inserted one, the state becomes None.
                if (BaseElement.SelectSingleElement("entitySummary") == null)
                {
                    status.State = CommandState.Enabled;
                }
                else
                {
                    status.State = CommandState.None;
                }
            }
            else
            {
                // On other nodes, availability depends on the summaryPanelReference attribute: an
                // element that already holds a reference gets None.
                if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
                {
                    status.State = CommandState.Enabled;
                }
                else
                {
                    status.State = CommandState.None;
                }
            }
        }

        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode webForm = node as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode;
            // Security data is read from the pattern instance's parent object; when its security
            // flag is false, neither the node nor the panel is changed.
            if (Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.GetValue(BaseElement.Instance.Parent))
            {
                // The same group name goes to the form node's EntityName and to the panel's
                // IntegratedSecurityPermissionPrefix, so both carry one value.
                string groupName = Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(BaseElement.Instance.Parent);
                webForm.EntityName = groupName;
                webForm.TransactionName = BaseElement.Instance.Parent.Name;
                // The form is tagged as a Display activity, and its activity name is taken from
                // the parent's display user activity property.
                webForm.StandardActivityType = Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityType.Display;
                webForm.ActivityName = Jalnora.SELDAZO.Common.PropertyDefinitions.DisplayUserActivityProperty.Instance.GetValue(BaseElement.Instance.Parent);
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", groupName);
            }
        }

		public override void Exec(CommandData cmdData)
		{
            //Create Web Panel
            Artech.Genexus.Common.Objects.WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
            // The name check below uses this same module, so the collision test matches the
            // qualified name the panel will get; for a parent named Customer the candidate is
            // CustomerSummary.
            Module module = BaseElement.Instance.Parent.Module;
            summaryPanel.Name = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", module);
            summaryPanel.Module = module;
            // Folder is copied from the parent object, so the panel is placed in the same folder.
            summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));
            summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

            // Generate Panel
            var formPart = summaryPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
            // The generator manager is set before RootElement is read; that node is used for the
            // security setup and later filled by GenerateAttributesStructure.
            formPart.SetGeneratorManager(formPart.GeneratorManagers.GetGeneratorManager(Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerEntryPoint._Id));
            var node = formPart.RootElement;
            SetSecurityPropertiesToPanel(summaryPanel, node);

            Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands.CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

            Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum generator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.BootstrapStructure;
            bool isDynamicLayoutAllowed = false;
            // The dialog is built for the BootstrapStructure generator with the "Popover" argument
            // and dynamic layout turned off.
            var attributeSelector = new SelectAttributesRenderDialog(BaseElement.Instance.Model,generator,"Popover",isDynamicLayoutAllowed) 
                                { WebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.BootstrapStructure };
            attributeSelector.ShowDialog();

            // These defaults stand if the dialog is not confirmed, but the block below runs only
            // on OK; a cancel skips rules, structure, linking and opening, so no element refers to
            // the new panel.
            bool useStandardAttributes = false;
            var selectedLayout = attributeSelector.SelectedLayout;
            if (attributeSelector.DialogResult == DialogResult.OK)
            {
                useStandardAttributes = attributeSelector.UseStandardAttributes;
                selectedLayout = attributeSelector.SelectedLayout;
            }

            if (attributeSelector.DialogResult == DialogResult.OK)
            {
                // The parm rule is written before the structure is generated, and it is built from
                // the parent transaction.
                AddRulesToPanel(summaryPanel);
                //Generate structure
                Jalnora.SELDAZO.WebPanelBuilderGen.Services.InstanceNodeCreationService.GenerateAttributesStructure(node, Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Csharp, BaseElement.Instance.Parent, Jalnora.SELDAZO.WebPanelBuilderGen.Services.GridFieldsType.SortedByPKandAttrName, useStandardAttributes,selectedLayout);
                //Delegate the final creation os the element
                PatternInstanceElement target;
                // Attaching the entitySummary child here is what later makes Query return None for
                // this transaction node.
                if (IsCommandExecutedFromTransaction())
                {
                    target = BaseElement.Children.CreateChildElement("entitySummary");
                    BaseElement.Children.Insert(0, target); //Entity summary should be first element under the transaction
                }
                else { target = BaseElement; }
                // The chosen target records the panel object under its summaryPanel attribute.
                target.Attributes["summaryPanel"] = summaryPanel;

                // Opening the panel is the last step and happens only on the OK path.
                UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
            }

		}

        /// <summary>
        /// Returns baseName unless a web panel with that qualified name already exists in the
        /// module; in that case the object type provider's default web panel name derived from
        /// baseName is used.
        /// </summary>
        private string GenerateObjectCandidateName(string baseName, Module module)
        {
            if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
            {
                return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider()
                    .GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(Artech.Genexus.Common.ObjClass.WebPanel));
            }
            return baseName;
        }

        private void AddRulesToPanel(Artech.Genexus.Common.Objects.WebPanel summaryPanel)
        {            
            // The as cast yields null when the parent is not a Transaction, and that value is
            // passed on unchanged; the resulting rule text replaces the panel's whole rule source.
            Transaction trn = BaseElement.Instance.Parent as Transaction;
            summaryPanel.Rules.Source = EntitySummaryElement.CreateSummaryPanelParmRule(trn);
        }
	}
}
