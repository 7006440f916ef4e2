/*
 * Builds a new web panel that summarizes the parent transaction and links it into the pattern
 * instance. Query enables the command only while no summary exists. From a transaction element it
 * checks for an "entitySummary" child, and otherwise for a "summaryPanelReference" attribute. Exec
 * creates the panel in the parent's module with a unique name, copies folder and security
 * settings, and asks the user for a layout. It then writes a parm rule over the primary key,
 * generates the attribute layout, stores the panel in the pattern instance and opens it.
 */
using System;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Extensions;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using GarmeLin.GarroTix.Info;
using Artech.Architecture.Common.Packages;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using GarmeLin.WorkWithDevices.Core.Extensions;
using System.Linq;
using System.Windows.Forms;
using System.Text;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Command that creates and associates a summary panel.
	/// </summary>
    class CommandCreateSummaryPanel : PatternEditorCommand
    {
        public override string Text => Messages.CmdCreateSummaryPanel;

        private bool IsCommandExecutedFromTransaction()
        {
            // The element type decides where Exec stores the summary. For a transaction it is a
            // new "entitySummary" child; otherwise it is the element itself.
            return (((PatternInstanceElement)BaseElement).Type == "Transaction");
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (IsCommandExecutedFromTransaction())
            {
                // Once an "entitySummary" child exists the command is disabled, so the transaction
                // node can hold at most one summary child.
                if (((PatternInstanceElement)BaseElement).SelectSingleElement("entitySummary") == null)
                    status.State = CommandState.Enabled;
                else
                    status.State = CommandState.Disabled;
            }
			else
			{
				// For any non-transaction element, the command stays enabled only while the
				// element holds no summary panel reference.
				if (((PatternInstanceElement)BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
					status.State = CommandState.Disabled;
				else
					status.State = CommandState.Enabled;
			}
        }

        private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
        {
            WebFormNode webPanelNode;
            webPanelNode = node as WebFormNode;
            // Security settings are copied only when the parent's "Security" property is true. The
            // "EntitySecurityName" value becomes both the node's entity name and the panel's
            // permission prefix. The node's activity is set to the parent's display activity.
            if ((((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<bool>("Security")))
            {
                string prefix;
                prefix = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("EntitySecurityName");
                webPanelNode.EntityName = prefix;
                webPanelNode.TransactionName = ((Entity)BaseElement.Instance.Parent).Name;
                webPanelNode.StandardActivityType = "Display";
                webPanelNode.ActivityName = ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", prefix);
            }
        }

        public override void Exec(CommandData cmdData)
        {
            WebPanel panel = new WebPanel(BaseElement.Instance.Model);
			Module module = ((KBObject)BaseElement.Instance.Parent).Module;
			// Example: a parent named Customer gives "CustomerSummary", or a provider-generated
			// default name if that web panel already exists in the module.
			panel.Name = GenerateObjectCandidateName((((PatternInstanceElement)BaseElement).Instance).Parent.Name + "Summary",
				module);
			panel.Module = module;

			panel.SetPropertyValue("Folder", ((PropertiesObject)BaseElement.Instance.Parent).GetPropertyValue("Folder"));
            panel.SetPropertyValue("WEB_COMP", "Yes");

			FormDesignerPart formDesignerPart = panel.Parts.Get<FormDesignerPart>();
			// Selects the web panel designer's generator for the form. The root node read next is
			// the one both the security setup and the attribute generation modify.
			formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode node = (BaseDesignerNode)formDesignerPart.RootElement;
			SetSecurityPropertiesToPanel(panel, node);

			CommandHelpers.CheckResourcesVersion((BaseElement.Instance).Model);

            DynamicLayoutDefinition layoutDefinition;

            bool useStandardAttributes;
            SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(BaseElement.Instance.Model, WebFormGenerators_Enum.PopUp, "Popover");
            dialog.WebFormGenerator = WebFormGenerators_Enum.PopUp;
            // Cancelling returns before rules, attributes or the pattern link are added. In that
            // case the panel is neither attached nor opened.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                layoutDefinition = (DynamicLayoutDefinition)dialog.SelectedLayout;
                useStandardAttributes = dialog.UseStandardAttributes;
            }
            else
            {
                return;
            }

			AddRulesToPanel(panel);
			// Fills the form from the parent transaction's attributes, using the layout and the
			// standard-attribute choice taken from the dialog.
			AttributesAdditionActionHelper.GenerateAttributesStructure(node, Datasource_Enum.Transaction, (BaseElement.Instance).Parent, true, useStandardAttributes, layoutDefinition);

            PatternInstanceElement patternInstanceElement;
            if (IsCommandExecutedFromTransaction())
            {
                // The new child is inserted at index 0, so the summary comes first among the
                // transaction element's children.
                patternInstanceElement = ((PatternInstanceElement)BaseElement).Children.CreateChildElement("entitySummary");
                ((PatternInstanceElement)BaseElement).Children.Insert(0, patternInstanceElement);
            }
            else
            {
                patternInstanceElement = (PatternInstanceElement)BaseElement;
            }
            patternInstanceElement.Attributes["summaryPanel"] = panel;

			UIServices.DocumentManager.OpenDocument(panel, new OpenDocumentOptions());
        }

		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			QualifiedName name = new QualifiedName(module, baseName);
			// A default name is requested only when the base name is already taken in the module.
			// Otherwise the base name is used unchanged.
			if (WebPanel.Get(BaseElement.Instance.Model, name) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction trn = BaseElement.Instance.Parent as Transaction;

			// Assigning Source replaces any existing rule text with the generated parm rule.
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
		}

		/*
		 * parm(In:KeyAttribute1,In:KeyAttribute2);
		*/
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("parm(");
			// Only the root level's primary key is used. Example: keys CustomerId and CountryId
			// give "parm(In:CustomerId,In:CountryId);", and an empty key gives "parm();".
			builder.Append(string.Join<string>(",", ((TransactionLevel)((StructurePart)((Transaction)trn).Structure).Root).PrimaryKey.ConvertAll<string>(trnAtt => "In:" + trnAtt.Name)));
			builder.Append(");");
			return builder.ToString();
		}
    }
}
