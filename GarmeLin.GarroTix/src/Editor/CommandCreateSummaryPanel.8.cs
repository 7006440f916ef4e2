/*
 * Creates a web panel that summarizes the pattern instance's parent entity, and links it back to
 * the pattern element the command runs on. Query enables the command only while no summary exists
 * yet: on a Transaction element it looks for an "entitySummary" child, and on any other element
 * for a "summaryPanelReference" property. Exec builds the panel in order: name, module, folder,
 * web-component flag, designer generator and security. It then asks the user for an attribute
 * layout. Only after OK does it write the parm rule and attributes, attach the panel to the
 * element and open it.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;

using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

using Jalnora.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Resources.Messages.CmdCreateSummaryPanel; }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsCommandExecutedFromTransaction()
		{
			return BaseElement.Type == "Transaction";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// A Transaction element keeps its summary as a child node, while other elements keep
			// it as a property, so each case checks a different place for an existing summary.
			if (this.IsCommandExecutedFromTransaction())
			{
				if (BaseElement.SelectSingleElement("entitySummary") != null)
					status.State = CommandState.Disabled;

				else
					status.State = CommandState.Enabled;
			}
			else
			{
				if (((PropertiesObject)(BaseElement.Attributes)).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
					status.State = CommandState.Disabled;

				else
					status.State = CommandState.Enabled;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode panelRootNode = node as WebFormNode;

			string securityName;

			// Security values are copied only when the parent's Security property is true;
			// otherwise the root node and panel keep their defaults.
			if (((PropertiesObject)(BaseElement.Instance.Parent)).GetPropertyValue<bool>("Security") == true)
			{
				securityName = ((PropertiesObject)(BaseElement.Instance.Parent)).GetPropertyValue<string>("EntitySecurityName");

				panelRootNode.EntityName = securityName;
				panelRootNode.TransactionName = ((Entity)(BaseElement.Instance.Parent)).Name;

				// The panel is tied to the parent's display activity, so permissions are checked
				// as for viewing the entity.
				panelRootNode.StandardActivityType = "Display";

				panelRootNode.ActivityName = ((PropertiesObject)(BaseElement.Instance.Parent)).GetPropertyValue<string>("UserActivityDisplay");

				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", securityName);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);

			Module module = (Module)(BaseElement).Instance.Parent.Module;

			// For a parent named Customer the candidate is "CustomerSummary", changed only if a
			// web panel of that name already exists in the module.
			summaryPanel.Name = GenerateObjectCandidateName((BaseElement.Instance.Parent as Entity).Name + "Summary", module);

			summaryPanel.Module = module;

			summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));

			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			FormDesignerPart designerPart = summaryPanel.Parts.Get<FormDesignerPart>();

			// The root node's type depends on the generator manager, so it must be set before
			// RootElement is read and cast.
			designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));

			BaseDesignerNode rootNode = (BaseDesignerNode)designerPart.RootElement;

			// This runs before the dialog, so it is applied even if the user later cancels.
			this.SetSecurityPropertiesToPanel(summaryPanel, rootNode);

			Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

			var commandDialog = new SelectAttributesRenderDialog(BaseElement.Instance.Model, WebFormGenerators_Enum.GridGenerator, "Popover", false);

			commandDialog.WebFormGenerator = WebFormGenerators_Enum.GridGenerator;

			commandDialog.ShowDialog();

			// On cancel the method returns before any rule, attribute or link is added, and
			// nothing is opened.
			if (commandDialog.DialogResult != DialogResult.OK)
				return;

			bool useStandardAttributes = commandDialog.UseStandardAttributes;

			DynamicLayoutDefinition layoutDefinition = (DynamicLayoutDefinition)commandDialog.SelectedLayout;

			this.AddRulesToPanel(summaryPanel);

			// Fills the panel's form with the parent's attributes, using the standard-attribute
			// choice and the layout picked in the dialog.
			AttributesAdditionActionHelper.GenerateAttributesStructure(rootNode, Datasource_Enum.Attribute, BaseElement.Instance.Parent, true, useStandardAttributes, layoutDefinition);

			PatternInstanceElement summaryElement;

			if (this.IsCommandExecutedFromTransaction())
			{
				summaryElement = (PatternInstanceElement)this.BaseElement.Children.CreateChildElement("entitySummary");

				// Index 0 places the new summary node first among the element's children.
				this.BaseElement.Children.Insert(0, summaryElement);
			}
			else
				summaryElement = BaseElement;

			// Storing the panel here is what makes Query disable the command for this element
			// afterwards.
			summaryElement.Attributes["summaryPanel"] = summaryPanel;

			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			// When the name is taken, the object type provider derives a default web panel name
			// from the same base name within the model.
			if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));

			return baseName;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction transaction = this.BaseElement.Instance.Parent as Transaction;

			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string CreateSummaryPanelParmRule(Object trn)
		{
			System.Text.StringBuilder strBldr = new System.Text.StringBuilder();

			strBldr.Append("parm(");

			// Each primary key attribute becomes an input parameter. Keys CustomerId and OrderId
			// give "parm(In:CustomerId,In:OrderId);", and an empty key gives "parm();".
			strBldr.Append(string.Join(",", (((Transaction)trn).Structure).Root.PrimaryKey.ConvertAll<string>(trnAtt => "In:" + trnAtt.Name)));

			strBldr.Append(");");

			return strBldr.ToString();
		}
	}
}
