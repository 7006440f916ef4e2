/*
 * Declares the node that groups actions. Its attributes register the LoadOptions and ExecuteAction
 * methods, three toolbar variables and four controls whose names are built from InternalName, and
 * the generator code looks these up by id. It exposes the Render and LayoutSlotName properties and
 * the list of actions, which is the child actions plus an optional export action. It produces
 * classic table HTML or a gxui toolbar tag. The layout transformations parse that markup as XML
 * and place it into the slot nodes found by XPath.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.Common.Nodes;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Artech.Common.Collections.Enumerators;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Engine.Commands;
using Jalnora.SELDAZO.Common.Commands;
using Artech.Genexus.Common.Parts;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.ContainerNodes;
using Artech.Architecture.Common.Navigation;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.UserControl;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("LoadOptions", MethodType_Enum.Load, MethodVisibilityType_Enum.Public, "'E_LoadOptions({InternalName})'", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.Action, MethodVisibilityType_Enum.Public, "{InternalName}_Toolbar.ButtonPressed", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarMenu", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOption", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.HTML, ControlVisibilityType_Enum.Protected, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.HTML, ControlVisibilityType_Enum.Protected, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.Protected, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.HTML, ControlVisibilityType_Enum.Protected, "{InternalName}_Toolbar", false)]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
	public partial class ActionsNode : BaseDesignerNode,
		IWebFormGenerator,
		IAbstractWebFormGenerator,
		IVariablesGenerator,
		IMethodsGenerator,
		IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Write-only. The grid assigned here is used by ExportAction in preference to a GridNode
		// parent.
		internal GridNode DummyActionsGridNode { set { _dummyActionsGridNode = value; } }
		

		// Only ActionNode children are included; combos and the export action are not.
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return this.GetChildrenByType<ActionNode>();
			}
		}
	

		#region INodeIsVisibleProperty Members

		// Only "Render" is resolved here. It is visible when the root WebFormNode's
		// WebFormGenerator is not the enum's default value. Any other property name throws, with
		// the name and node path in the message.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
				return (webForm.WebFormGenerator != default(WebFormGenerators_Enum));
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		#endregion

		// An empty value, which is the default, makes every layout-defined class lookup return
		// null.
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		#region IWebFormGenerator Members


		// GetStandardActions is an iterator and returns a sequence that may be empty, so the
		// children are united with it. Union drops items that compare as equal.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			if (GetStandardActions() != null)
				return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(GetStandardActions());
			else
				return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
		}

		// Matches Position by exact string equality over children plus the export action.
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return GetAllIWebFormActions().Where(c => (c as IWebFormAction).Position == position);
		}

		// Yields at most one item, the export action, re-evaluated on each enumeration.
		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if (this.ExportAction() != null)
			{
				yield return this.ExportAction();
			}
		}

		// An orphan is an action whose Position is not among the layout object's available action
		// regions.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains((c as IWebFormAction).Position));
		}

		// For "Grid-Associated (Left)", orphan actions are appended so actions whose position the
		// layout lacks still render there. Each action gets its own cell with cellClass. Returns
		// null when nothing matches, so the caller can omit the table.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> actionsWithPosition = GetActionsWithPosition(position);

			if (position == "Grid-Associated (Left)")
				actionsWithPosition = actionsWithPosition.Concat(GetOrphanActions(layoutObject));

			if (actionsWithPosition.Any())
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in actionsWithPosition)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				return sb.ToString();
			}

			return null;
		}


		// "Default" emits classic table HTML; gxui emits a toolbar control instead.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Default")]
		[Category("Appearance")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { this.SetPropertyValue("Render", value); }
		}

		// Default render gives one row: left actions in the first cell and right actions in a
		// right-aligned second cell. Gxui gives a single self-closing toolbar tag. Any other value
		// returns an empty string. Every child is treated as an IWebFormAction.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder format = new StringBuilder();

			if (Render == RenderEnum.Default)
			{
				format.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				format.Append("<TR>");
				format.Append("<TD>");
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Left)
						format.Append(action.GetWebForm(webFormPart));
				}
				format.Append("</TD>");
				format.Append("<TD align=\"right\">");
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Right)
						format.Append(action.GetWebForm(webFormPart));
				}
				format.Append("</TD>");
				format.Append("</TR>");
				format.Append(WebForm.EndTable());
			}
			else if (Render == RenderEnum.gxui)
			{
				format.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}
			return format.ToString();

		}

		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar"));
			// The ampersand is escaped as &amp; because the output is parsed as XML by
			// ApplyTransformationToHtmlForm.
			sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");
			return sb.ToString();
		}
		#endregion

		#region IDynamicLayoutContentNode Members

		// Does nothing when there are no actions. The abstract form is parsed and its root's inner
		// XML replaces the content of every node matched by the slot's table XPath, and each match
		// takes the responsive table name as its id. A slot named LayoutSlotName must exist in
		// layoutNode.
		public void ApplyTransformation(XmlNode xml, LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			if (Actions.Any())
			{
				XmlDocument webformDocument = new XmlDocument();
				webformDocument.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string webformHtml = webformDocument.DocumentElement.InnerXml;
				var actionsLayoutNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutNodes.LayoutDefinitionActionsNode;
				System.Collections.IEnumerator enumen = xml.SelectNodes(actionsLayoutNode.AttributesTableXpathSearchExpression).GetEnumerator();
				while (enumen.MoveNext())
				{
					XmlNode crntNode = (XmlNode)enumen.Current;
					WebLayoutHelper.SetProperty(crntNode, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					crntNode.InnerXml = webformHtml;
				}
			}
		}

		// Gxui keeps the whole toolbar element (outer XML) because the toolbar tag itself is the
		// root. The default render keeps only the table's inner XML. Each matched node gets the
		// responsive table name as its controlName.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			if (Actions.Any())
			{
				XmlDocument webformDocument = new XmlDocument();
				webformDocument.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string webformHtml = Render == RenderEnum.gxui ? webformDocument.DocumentElement.OuterXml : webformDocument.DocumentElement.InnerXml;
				var actionsLayoutNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutNodes.LayoutDefinitionActionsNode;
				System.Collections.IEnumerator enumen = htmlForm.SelectNodes(actionsLayoutNode.AttributesTableHTMLXpathSearchExpression).GetEnumerator();
				while (enumen.MoveNext())
				{
					XmlNode crntNode = (XmlNode)enumen.Current;
					WebLayoutHelper.SetProperty(crntNode, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					crntNode.InnerXml = webformHtml;
				}
			}
		}

		// Maps the slot's AttributesTable control name to this node's responsive table name.
		// Unlike the transformations, this runs even when there are no actions.
		public void AddControlsToTransformationMap(LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var actionsLayoutNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutNodes.LayoutDefinitionActionsNode;
			controlNameMap[actionsLayoutNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}
		#endregion
	}
}
