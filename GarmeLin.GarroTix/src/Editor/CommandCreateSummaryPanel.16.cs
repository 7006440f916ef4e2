/*
 * Creates a web panel that summarizes a pattern instance's parent transaction, and links that
 * panel to the instance. Query enables the command only while no summary exists yet: for a
 * Transaction element, when there is no "entitySummary" child, and otherwise when there is no
 * "summaryPanelReference" attribute. Exec sets up the panel's name, module, folder, web component
 * flag, designer generator and security, then shows a dialog for choosing attributes and a layout.
 * Only if the user confirms does it write a parm rule from the primary key, generate the
 * attributes, store the panel on an element and open it.
 */
using System;
using System.Linq;
using System.Text;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandHelpers;
using System.Windows.Forms;
using GarmeLin.GarroTix.CustomRules.EntityServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Packages;
using Artech.Common;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
	class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdCreateSummaryPanel;
			}
		}

		/// <summary>
		/// True when the element the command runs on has type "Transaction". This choice decides
		/// both how Query tests for an existing summary and where Exec stores the new panel.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return ((PatternInstanceElement)BaseElement).Type == "Transaction" ? true : false;
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Disabling on an existing summary stops a second panel being created for the same
			// element.
			if (IsCommandExecutedFromTransaction() && ((PatternInstanceElement)BaseElement).SelectSingleElement("entitySummary") != null)
				status.State = CommandState.Disabled;
			else if (!IsCommandExecutedFromTransaction() && ((PatternInstanceElement)BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
				status.State = CommandState.Disabled;
			else
				status.State = CommandState.Enabled;

			return;
		}

		/// <summary>
		/// Copies security settings from the instance's parent only when its "Security" property is
		/// true; otherwise neither the panel nor the node is changed.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			// Read with "as", so panelNode is null if the root node is not a WebFormNode.
			WebFormNode panelNode = node as WebFormNode;
			if (((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent.GetPropertyValue<bool>("Security"))
			{
				string securityName = ((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent.GetPropertyValue<string>("EntitySecurityName");
				panelNode.EntityName = securityName;
				panelNode.TransactionName = ((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent.Name;
				// The panel is tied to the Display standard activity, under the parent's
				// "UserActivityDisplay" name.
				panelNode.StandardActivityType = "Display";
				panelNode.ActivityName = ((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent.GetPropertyValue<string>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", securityName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			bool addReference = false;

			// The panel is built in the instance's model, but in this method it only reaches the
			// document manager if the dialog returns OK.
			WebPanel summaryPanel = new WebPanel(((KBObject)((PatternInstanceElement)BaseElement).Instance).Model);
			Module moduleInstance = ((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent.Module;
			// For example, parent "Customer" gives "CustomerSummary"; if that name is taken in the
			// module, GenerateObjectCandidateName asks for a default name instead.
			summaryPanel.Name = GenerateObjectCandidateName(((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent.Name + "Summary", moduleInstance);
			summaryPanel.Module = moduleInstance;
			summaryPanel.SetPropertyValue("Folder", ((PatternInstanceElement)BaseElement).Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			FormDesignerPart designerPart = summaryPanel.Parts.Get<FormDesignerPart>();
			// The generator manager is set on the designer part before its root node is taken.
			// That node then feeds both the security step and the attribute generation.
			designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode panelNode = (BaseDesignerNode)designerPart.RootElement;
			SetSecurityPropertiesToPanel(summaryPanel, panelNode);

			CommandHelpers.CheckResourcesVersion(((KBObject)((PatternInstanceElement)BaseElement).Instance).Model);

			SelectAttributesRenderDialog selectAttrisRenderDialog = new SelectAttributesRenderDialog(((KBObject)((PatternInstanceElement)BaseElement).Instance).Model,
																									WebFormGenerators_Enum.MinimalistConsole,
																									"Popover");
			selectAttrisRenderDialog.WebFormGenerator = WebFormGenerators_Enum.MinimalistConsole;
			// ShowDialog blocks until the dialog closes; its choices are used only when
			// DialogResult is OK.
			selectAttrisRenderDialog.ShowDialog();
			bool useStandardAttributes = false;
			// On OK this value is read again below; on any other result it is never used.
			DynamicLayoutDefinition layoutDefinition = selectAttrisRenderDialog.SelectedLayout;

			if (selectAttrisRenderDialog.DialogResult == DialogResult.OK)
			{
				addReference = true;
				useStandardAttributes = selectAttrisRenderDialog.UseStandardAttributes;
				layoutDefinition = selectAttrisRenderDialog.SelectedLayout;
			}
			else
			{
				addReference = false;
			}

			if (addReference)
			{
				// Writes the parm rule first, then builds the attribute structure from the parent
				// transaction using the chosen standard-attribute flag and layout.
				AddRulesToPanel(summaryPanel);
				AttributesAdditionActionHelper.GenerateAttributesStructure(panelNode,
																		   Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction,
																		   ((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent,
																		   true,
																		   useStandardAttributes,
																		   layoutDefinition);
				PatternInstanceElement newPatternInstanceElement;
				// From a transaction, a new "entitySummary" child is created and inserted at
				// position 0. Otherwise the element the command ran on receives the panel itself.
				if (IsCommandExecutedFromTransaction())
				{
					newPatternInstanceElement =
						(PatternInstanceElement)((PatternInstanceElementChildren)((PatternInstanceElement)BaseElement).Children).CreateChildElement("entitySummary");

					((PatternInstanceElementChildren)((PatternInstanceElement)BaseElement).Children).Insert(0, newPatternInstanceElement);
				}
				else
				{
					newPatternInstanceElement = (PatternInstanceElement)BaseElement;
				}
				newPatternInstanceElement.Attributes["summaryPanel"] = summaryPanel;
				UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
			}
		}

		/// <summary>
		/// Returns baseName unchanged when no web panel with that name exists in the module.
		/// Otherwise it returns the package's default WebPanel name, seeded with baseName.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			if (WebPanel.Get(((KBObject)((PatternInstanceElement)BaseElement).Instance).Model, new QualifiedName(module, baseName)) != null)
			{
				return ((AbstractPackage)Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage).GetObjectTypeProvider().GetDefaultName(((KBObject)((PatternInstanceElement)BaseElement).Instance).Model,
																											  baseName, Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Jalnora.Genexus.Common.Objects.Transaction trn = ((KBObject)((PatternInstanceElement)BaseElement).Instance).Parent as Jalnora.Genexus.Common.Objects.Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
		}

		/// <summary>
		/// Casts the argument to Transaction and turns each primary key attribute of the root
		/// level, in order, into an "In:" parameter. For example, keys CustomerId and CountryId
		/// give "parm(In:CustomerId,In:CountryId);".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder parmRule = new StringBuilder();
			parmRule.Append("parm(");
			parmRule.Append(String.Join(",", ((((Jalnora.Genexus.Common.Parts.TransactionLevel)((Jalnora.Genexus.Common.Parts.StructurePart)((Jalnora.Genexus.Common.Objects.Transaction)trn).Structure).Root).PrimaryKey).ConvertAll<string>(delegate (Jalnora.Genexus.Common.Parts.TransactionAttribute trnAtt) { return "In:" + trnAtt.Name; }))));
			parmRule.Append(");");
			return parmRule.ToString();
		}
	}
}
