/*
 * Builds a web panel that summarizes the transaction owning the pattern instance and links it to
 * that instance. Query enables the command only while no summary is recorded. Exec names the panel
 * after the parent object and copies its folder and security settings. It then asks the user for
 * an attribute layout. Only on OK does it write the parm rule, generate the attribute structure,
 * store the panel on the element and open it in the editor.
 */
using System;
using System.Linq;
using System.Text;

using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Storage;
using Artech.Common.Extensions;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

using Artech.Udm.Framework;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.UI.Framework;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdCreateSummaryPanel; }
		}

		/// <summary>
		/// An element typed "Transaction" means the command runs on the transaction-level node,
		/// where the summary goes into a child element rather than onto BaseElement itself.
		/// </summary>
		private bool IsCommandExecutedFromTransaction()
		{
			return BaseElement.Type == "Transaction";
		}

		/// <summary>
		/// From the transaction node, an existing "entitySummary" child disables the command. From
		/// any other node, a non-null "summaryPanelReference" property disables it.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				if (((PatternInstanceElement)BaseElement).SelectSingleElement("entitySummary") != null)
				{
					status.State = CommandState.Disabled;
				}
				else
				{
					status.State = CommandState.Enabled;
				}
			}
			else
			{
				if (((PatternInstanceElement)BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
				{
					status.State = CommandState.Enabled;
				}
				else
				{
					status.State = CommandState.Disabled;
				}
			}
		}
		/// <summary>
		/// The form node and panel are changed only when the parent's "Security" property is true.
		/// The parent's entity security name is used both as the node's entity name and as the
		/// panel's permission prefix, with the fixed activity type "Display".
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode wnode = node as WebFormNode;

			if (BaseElement.Instance.Parent.GetPropertyValue<bool>("Security") == true)
			{
				string prefixPermissionName = BaseElement.Instance.Parent.GetPropertyValue<string>("EntitySecurityName");
				wnode.EntityName = prefixPermissionName;
				wnode.TransactionName = BaseElement.Instance.Parent.Name;
				wnode.StandardActivityType = "Display";
				wnode.ActivityName = BaseElement.Instance.Parent.GetPropertyValue<String>("UserActivityDisplay");
				summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", prefixPermissionName);
			}
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = new WebPanel(BaseElement.Instance.Model);
			Module module = BaseElement.Instance.Parent.Module;
			// For example, a parent named Customer gives "CustomerSummary", unless a web panel
			// with that name already exists in the module.
			summaryPanel.Name = GenerateObjectCandidateName(BaseElement.Instance.Parent.Name + "Summary", module);
			summaryPanel.Module = module;
			summaryPanel.SetPropertyValue("Folder", BaseElement.Instance.Parent.GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart f = ((KBPartCollection<KBObject, KBObjectPart>)summaryPanel.Parts).Get<FormDesignerPart>();

			// The generator manager is set before RootElement is read, so security properties and
			// generated attributes go to that designer's root node.
			f.SetGeneratorManager(f.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode node = f.RootElement;

			SetSecurityPropertiesToPanel(summaryPanel, node);
			CommandHelpers.CheckResourcesVersion(BaseElement.Instance.Model);

			SelectAttributesRenderDialog attsRenderDlg = new SelectAttributesRenderDialog(BaseElement.Instance.Model, WebFormGenerators_Enum.HTMLGenerator, "Popover");
			attsRenderDlg.WebFormGenerator = WebFormGenerators_Enum.HTMLGenerator;  //Don't ask for selecting the web form generator
			attsRenderDlg.ShowDialog();

			// If the dialog is cancelled, no rules are written, no element is changed and no
			// document is opened.
			if (attsRenderDlg.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				bool useStandardAttributes = attsRenderDlg.UseStandardAttributes;
				DynamicLayoutDefinition layout = (DynamicLayoutDefinition)attsRenderDlg.SelectedLayout;
				AddRulesToPanel(summaryPanel);

				AttributesAdditionActionHelper.GenerateAttributesStructure(node,
					Datasource_Enum.NONE,
					BaseElement.Instance.Parent,
					true,
					useStandardAttributes,
					layout);

				PatternInstanceElement element;
				if (IsCommandExecutedFromTransaction())
				{
					// The new child is inserted at index 0, so it comes first among the children.
					// Its presence makes Query disable the command from then on.
					element = (PatternInstanceElement)this.BaseElement.Children.CreateChildElement("entitySummary");
					this.BaseElement.Children.Insert(0, element);
				}
				else
				{
					element = (PatternInstanceElement)this.BaseElement;
				}
				element.Attributes["summaryPanel"] = summaryPanel;

				UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
			}
		}

		/// <summary>
		/// If no web panel with this name exists in the module, baseName is returned unchanged.
		/// Otherwise the web panel object type provider supplies a default name derived from
		/// baseName.
		/// </summary>
		private string GenerateObjectCandidateName(string baseName, Jalnora.Architecture.Common.Objects.Module module)
		{
			if (WebPanel.Get(BaseElement.Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(BaseElement.Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
			}
			else
			{
				return baseName;
			}
		}

		private void AddRulesToPanel(WebPanel summaryPanel)
		{
			// The parent is expected to be a Transaction, since CreateSummaryPanelParmRule casts
			// its argument to one.
			Transaction transaction = BaseElement.Instance.Parent as Transaction;
			
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(transaction);
		}

		/// <summary>
		/// Each root-level primary key attribute becomes "In:" plus its name, and these are joined
		/// with commas. For example, keys CustomerId and OrderId give
		/// "parm(In:CustomerId,In:OrderId);". An empty key gives "parm();".
		/// </summary>
		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("parm(");
			sb.Append(String.Join(",", ((Transaction)trn).Structure.Root.PrimaryKey.ConvertAll<string>(delegate(TransactionAttribute trnAtt) { return "In:" + trnAtt.Name; })));
			sb.Append(");");
			return sb.ToString();
		}
	}
}
