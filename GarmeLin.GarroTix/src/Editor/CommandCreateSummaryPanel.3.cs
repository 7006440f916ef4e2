/*
 * Adds a summary web panel to a pattern instance and links it to an element of that instance.
 * Query hides the command once a summary already exists. Exec builds a web component panel named
 * after the instance's parent object, copies the parent's module and folder, and prepares its form
 * designer. When the parent has security enabled, Exec copies its security settings onto the
 * panel. After the user picks attribute rendering in a dialog, Exec writes a parm rule from the
 * primary key, generates the attribute structure, stores the panel on an element and opens it.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Resources.Messages.CmdCreateSummaryPanel;
			}
		}

		/// <summary>
		/// The answer chooses the branch in both Query and Exec: on a transaction's element the
		/// summary lives in an "entitySummary" child; otherwise it lives on the element itself.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return ((PatternInstanceElement)base.BaseElement).Type == "Transaction";
		}

		/// <summary>
		/// On a transaction element, the command is hidden once an "entitySummary" child exists. On
		/// other elements, it is hidden once "summaryPanelReference" is set.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (this.IsCommandExecutedFromTransaction())
			{
				if (((PatternInstanceElement)base.BaseElement).SelectSingleElement("entitySummary") != null)
				{
					status.State = CommandState.Invisible;
				}
				else
				{
					status.State = CommandState.Enabled;
				}
			}
			else if (((PropertiesObject)((PatternInstanceElement)base.BaseElement).Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
			{
				status.State = CommandState.Invisible;
			}
			else
			{
				status.State = CommandState.Enabled;
			}
		}

		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;
			KBObject parent = ((PatternInstanceElement)base.BaseElement).Instance.Parent;
			// Nothing is changed unless the parent's security property is true.
			if (!((Property<bool>)SecurityTrnProperty.Instance).GetValue((IPropertyBag)parent))
			{
				return;
			}
			string text = ((Property<string>)EntitySecurityNameTrnProperty.Instance).GetValue((IPropertyBag)parent);
			webFormNode.EntityName = text;
			webFormNode.TransactionName = parent.Name;
			webFormNode.StandardActivityType = StandardActivityType.View;
			webFormNode.ActivityName = ((Property<string>)DisplayUserActivityProperty.Instance).GetValue((IPropertyBag)parent);
			// The same entity security name is used both on the form root node and as the panel's
			// permission prefix.
			summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", text);
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement baseElement = (PatternInstanceElement)base.BaseElement;
			KBObject parent = baseElement.Instance.Parent;
			WebPanel webPanel = new WebPanel(baseElement.Instance.Model);
			Module module = parent.Module;
			// For example, a parent named "Customer" gives "CustomerSummary", or a generated
			// default name if that name is taken in the module.
			webPanel.Name = this.GenerateObjectCandidateName(parent.Name + "Summary", module);
			webPanel.Module = module;
			webPanel.SetPropertyValue("Folder", parent.GetPropertyValue("Folder"));
			webPanel.SetPropertyValue("WEB_COMP", "Yes");
			FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
			// The web panel designer's generator manager is set on the form before its root node
			// is taken and filled below.
			formDesignerPart.SetGeneratorManager(formDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode baseDesignerNode = formDesignerPart.RootElement;
			this.SetSecurityPropertiesToPanel(webPanel, baseDesignerNode);
			CommandHelpers.CheckResourcesVersion(baseElement.Instance.Model);
			SelectAttributesRenderDialog selectAttributesRenderDialog = new SelectAttributesRenderDialog(baseElement.Instance.Model, WebFormGenerators_Enum.React, "Popover", false);
			selectAttributesRenderDialog.WebFormGenerator = WebFormGenerators_Enum.React;
			selectAttributesRenderDialog.ShowDialog();
			// Cancelling the dialog returns before any rules, structure or link to an element are
			// added.
			if (selectAttributesRenderDialog.DialogResult != DialogResult.OK)
			{
				return;
			}
			bool useStandardAttributes = selectAttributesRenderDialog.UseStandardAttributes;
			DynamicLayoutDefinition selectedLayout = selectAttributesRenderDialog.SelectedLayout;
			this.AddRulesToPanel(webPanel);
			InstanceNodeCreationService.GenerateAttributesStructure(baseDesignerNode, Datasource_Enum.Transaction, parent, GridFieldsType.None, useStandardAttributes, selectedLayout);
			PatternInstanceElement patternInstanceElement;
			// From a transaction, a new "entitySummary" child is created and inserted at index 0
			// so it comes first. Otherwise the current element receives the panel under the same
			// "summaryPanel" key.
			if (this.IsCommandExecutedFromTransaction())
			{
				patternInstanceElement = (PatternInstanceElement)baseElement.Children.CreateChildElement("entitySummary");
				baseElement.Children.Insert(0, patternInstanceElement);
			}
			else
			{
				patternInstanceElement = baseElement;
			}
			((PropertiesObject)patternInstanceElement.Attributes)["summaryPanel"] = webPanel;
			UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// The existence check covers only web panels with this exact qualified name in the given
		/// module. On a clash, the object type provider picks the name from the model and the base
		/// name.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Module module)
		{
			KBModel model = ((PatternInstanceElement)base.BaseElement).Instance.Model;
			if (WebPanel.Get(model, new QualifiedName(module, baseName)) != null)
			{
				return Package.GetPackage.GetObjectTypeProvider().GetDefaultName(model, baseName, KBObjectDescriptor.Get(ObjClass.WebPanel));
			}
			return baseName;
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			Transaction transaction = ((PatternInstanceElement)base.BaseElement).Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CommandCreateSummaryPanel.CreateSummaryPanelParmRule(transaction);
		}

		/// <summary>
		/// The rule takes the root level's primary key in order. For example, a key of CustomerId
		/// and CountryId gives "parm(In:CustomerId,In:CountryId);", and an empty key gives
		/// "parm();". The argument must be a Transaction, or the cast throws.
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("parm(");
			List<TransactionAttribute> primaryKey = ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey;
			stringBuilder.Append(string.Join(",", primaryKey.ConvertAll((TransactionAttribute trnAtt) => "In:" + trnAtt.Name)));
			stringBuilder.Append(");");
			return stringBuilder.ToString();
		}
	}
}
