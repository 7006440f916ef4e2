/*
 * Generates the UI and GeneXus code for a panel of actions, which are buttons and action groups.
 * The Render property picks the mode. Default emits a one-row table with left and right cells.
 * gxui emits a toolbar user control bound to SDT variables, plus the generated LoadOptions and
 * ExecuteAction code. For abstract web forms, actions are laid out as flex tables per region and
 * spliced into the layout XML, replacing placeholders and dropping empty containers; actions whose
 * position the layout lacks are reported. Lookups through LayoutSlotName tie the panel to a layout
 * slot for control mapping, default classes and action type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System;
using Artech.Udm.Framework;
using System.Xml;
using Artech.Genexus.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.AttributesColorHandling;
using Artech.Genexus.Common.Types;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.CodeParseHelper.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionsToolbar", ControlType_Enum.Label, ControlVisibilityType_Enum.ActualTime, "{InternalName}_Toolbar", false)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.GeneratedSource, "{InternalName}_ToolbarOption", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.GeneratedSource, "{InternalName}_ToolbarMenu", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.GeneratedSource, "{InternalName}_ToolbarOptions", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Label, ControlVisibilityType_Enum.ActualTime, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Label, ControlVisibilityType_Enum.ActualTime, "ActionsContainerTableLeft_{InternalName}", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.ActualTime, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Normal, MethodVisibilityType_Enum.ActualTime, "'E_LoadOptions({InternalName})'", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Label, ControlVisibilityType_Enum.ActualTime, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[NodeDefinition("Actions", false, "Actions", InternalNameVisible = false)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Cache behind ParentGridNode; it is filled either explicitly through the setter or lazily
		/// from Parent.
		/// </summary>
		private GridNode _parentGridNode { get; set; }

        /// <summary>
        /// Gets the parent grid node.
        /// </summary>
        /// <returns>The parent grid node, if any, <see langword="null"/> otherwise.</returns>
        internal GridNode ParentGridNode
		{
			get
			{
				// Caches Parent only when nothing is cached yet and Parent is a GridNode. After
				// that the cached value is returned even if Parent changes, and a value assigned
				// through the setter takes priority.
				if (_parentGridNode == null
					&& this.Parent is GridNode)
				{
					_parentGridNode = (GridNode)this.Parent;
				}

				return _parentGridNode;
			}

			set
			{
				_parentGridNode = value;
			}
		}

		/// <summary>
		/// Gets the child action nodes collection for this panel.
		/// </summary>
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return GetChildrenByType<ActionNode>();
			}
		}

		#region Appearance

		/// <summary>
		/// Selects Default table rendering or the gxui toolbar; its visibility in the property grid
		/// is decided by IsVisibleProperty.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue("Default")]
		public RenderEnum Render
		{
			get
			{
				return GetPropertyValue<RenderEnum>("Render");
			}
			set
			{
				SetPropertyValue("Render", value);
			}
		}

		#endregion
		#region Design
		/// <summary>
		/// Name of the slot (Layout section reference) where the actions should be rendered
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}
		#endregion

		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Render is shown only when the root web form is not generated as an abstract web
			// form. Any other property name routed here throws, so each new property using this
			// resolver needs its own case.
			if (propertyName == "Render")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractWebForm;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder ret = new StringBuilder();

			switch (event_type)
			{
				// Only gxui needs startup code: a Do of the LoadOptions event so the toolbar SDT
				// is built. All other event types contribute an empty string.
				case Event_Type.MainCode_Any:
					if (this.Render == RenderEnum.gxui)
					{
						ret.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
					}

					break;
				case Event_Type.MainEvent_Any:
				case Event_Type.Event_Start:
					break;
				default:
					break;
			}

			return ret.ToString();
		}

		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			Variable varTooblarOption;
			Variable varTooblarOptions;
			Variable varTooblarMenu;

			// The toolbar variables exist only for gxui. Because this is an iterator, nothing runs
			// until the caller enumerates it.
			if (this.Render != RenderEnum.gxui)
			{
				yield break;
			}

			// Assumes the owning object is a WebPanel; the new variables belong to its variable
			// collection.
			WebPanel panel = varPart.KBObject as WebPanel;

			// ToolbarOptions is the gxuiToolbar root. ToolbarOption and MenuOption are both
			// gxuiToolbarItem: one is refilled per button, the other per group menu.
			varTooblarOptions = new Variable(panel.Variables);
			DataType.ParseInto(varPart.KBObject.Model, "gxuiToolbar", varTooblarOptions);
			yield return new FormVariable(varTooblarOptions, "ToolbarOptions");

			varTooblarOption = new Variable(panel.Variables);
			DataType.ParseInto(varPart.KBObject.Model, "gxuiToolbarItem", varTooblarOption);
			yield return new FormVariable(varTooblarOption, "ToolbarOption");

			varTooblarMenu = new Variable(panel.Variables);
			DataType.ParseInto(varPart.KBObject.Model, "gxuiToolbarItem", varTooblarMenu);
			yield return new FormVariable(varTooblarMenu, "MenuOption");
		}

		/// <summary>
		/// Null when the parent does not implement IActionsWithLayoutContainer.
		/// UpdateActionsAbstractWebForm, the region visibility invocation and
		/// AddMethodsFromLayoutSource dereference it.
		/// </summary>
		private IActionsWithLayoutContainer Container
		{
			get
			{
				return this.Parent as IActionsWithLayoutContainer;
			}
		}

		/// <summary>
		/// Update the actions placed in their region
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <param name="gridLayoutDoc"></param>
		internal void UpdateActionsAbstractWebForm(WebFormPart webFormPart, XmlNode gridLayoutDoc, LayoutObject layoutObject)
		{
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			// First pass: reports every action whose Position is not among the layout's action
			// regions. ActionNode and ActionGroupNode cases are errors; any other IWebFormAction,
			// such as a grid's standard actions, only warns.
			foreach (IWebFormAction action in this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position)))
			{
				if (action is ActionNode)
				{
					CommonServices.Output.Add(new OutputError(string.Format(Messages.LayoutDoesNotSupportActionPosition, action.Position, (action as ActionNode).InternalName, "Grid-Associated (Left)"), MessageLevel.Error));
				}
				else if (action is ActionGroupNode)
				{
					CommonServices.Output.Add(new OutputError(string.Format(Messages.LayoutDoesNotSupportActionPosition, action.Position, (action as ActionGroupNode).InternalName, "Grid-Associated (Left)"), MessageLevel.Error));
				}
				else
				{
					SELDAZOOutput.Warning(string.Format(Messages.LayoutDoesNotSupportActionPosition, action.Position, action.Id, "Grid-Associated (Left)"));
				}
			}

			// Second pass, once per layout region. Non-empty markup replaces the region
			// placeholder; empty markup removes both the container and the placeholder, so no
			// empty table stays in the layout.
			foreach (string region in layoutObject.AvailableActionsRegions)
			{
				XPathExpression placeHolderExpression = ActionLayoutHelper.GetActionsPlaceHolderXpathExpressionForRegion(region);
				string abstractWebForm = this.GenerateAbstractWebFormForGridAssociatedActions(webFormPart, region, this.Container.GetControlNameForActionRegion(region), this.GetActionTableClass(region), webPanelDesignerSettings.GridAssociatedActionCellClass, layoutObject);

				if (!string.IsNullOrEmpty(abstractWebForm))
				{
					XmlDocument abstractdoc = new XmlDocument();
					abstractdoc.LoadXml(abstractWebForm);

					// Nodes from another XmlDocument cannot be inserted directly; importing
					// deep-copies them into the layout's document first.
					XmlNode importedNode = gridLayoutDoc.OwnerDocument.ImportNode(abstractdoc.DocumentElement, true);

					WebFormNode.ReplaceNode(placeHolderExpression, importedNode, gridLayoutDoc);

					XmlNode containerNode = gridLayoutDoc.SelectSingleNode(ActionLayoutHelper.GetContainerTableXpathExpressionForRegion(region).Expression);
					if (containerNode != null)
					{
						// Makes the container name unique per parent, e.g. controlName
						// "TableActionsTop" with parent "Grid1" becomes
						// "LayoutDefined_TableActionsTop_Grid1".
						string attributesTableID = string.Format("LayoutDefined_{0}_{1}", containerNode.Attributes["controlName"].Value, this.Parent.InternalName);
						containerNode.Attributes["controlName"].Value = attributesTableID;
					}
				}
				else
				{
					XmlNode containerNode = gridLayoutDoc.SelectSingleNode(ActionLayoutHelper.GetContainerTableXpathExpressionForRegion(region).Expression);
					if (containerNode != null)
					{
						containerNode.ParentNode.RemoveChild(containerNode);
					}

					XmlNode placeHolderNode = gridLayoutDoc.SelectSingleNode(placeHolderExpression.Expression);
					if (placeHolderNode != null)
					{
						placeHolderNode.ParentNode.RemoveChild(placeHolderNode);
					}
				}
			}
		}

		/// <summary>
		/// Constructs the abstract webform generation for this action panel as an Action container.
		/// </summary>
		/// <param name="webFormPart">Abstract webform part requesting the generation.</param>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// With no children the result is an empty string; otherwise it is a full-width
			// responsive table with one row holding a left cell and then a right cell.
			if (this.Children.Any())
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, (string)(this.GetControlNameFromId("ActionsContainerResponsiveTable")), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Constructs the abstract webform generation for this action panel as an Action container.
		/// </summary>
		/// <param name="webFormPart">Abstract webform part requesting the generation.</param>
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			// Filters children by their Region, so every child is treated as an IWebFormAction.
			// The left and right sides get different container classes.
			var actions = this.Children.Where((BaseDesignerNode action) => ((action as IWebFormAction).Region == region));
			string container = region == Region_Enum.Right ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";

			// A side with no actions emits no cell at all, so a panel with only right-side actions
			// produces a single-cell row.
			if (actions.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginFlexTable(this.GetControlNameFromId(tableConstant), container, FlexClassThemeStyle.AlignItems_Enum.Center, null));
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in actions.OfType<IWebFormAction>())
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		/// <summary>
		/// Determines if there are actions with a certain position is this panel.
		/// </summary>
		/// <param name="region">Actions region.</param>
		/// <returns>If there are actions with the specified position in this panel.</returns>
		public bool HasActionWithPosition(string region)
		{
			// Only direct ActionNode children count here; groups and a grid's standard actions are
			// not considered. Positions are compared as exact strings.
			if (Actions != null)
				return Actions.FirstOrDefault((ActionNode action) => action.Position == region) != null;

			return false;
		}

		/// <summary>
		/// Gets the web form actions of this panel, including the enabled standard actions.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			// Combines child actions with the parent grid's enabled standard actions. Union drops
			// duplicates, and the result is a lazy query that is re-evaluated on each enumeration.
			IEnumerable<IWebFormAction> webFormActions = Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();

			if (GetEnabledStandardActions() != null)
			{
				webFormActions = webFormActions.Union(GetEnabledStandardActions());
			}

			return webFormActions;
		}

		/// <summary>
		/// Gets the actions with a certain position in this panel.
		/// </summary>
		/// <param name="position">Actions position.</param>
		/// <returns>List of actions in the position.</returns>
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return GetAllIWebFormActions().Where(c => c.Position == position);
		}

		/// <summary>
		/// Gets the enabled default actions.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<IWebFormAction> GetEnabledStandardActions()
		{
			GridNode gridNode = this.ParentGridNode;

			// Null rather than empty when the panel is not under a grid, so callers check for null
			// before using Union.
			if (gridNode == null)
			{
				return null;
			}

			// Only export generators flagged ShouldBeGenerated are treated as enabled standard
			// actions.
			return gridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
		}

		/// <summary>
		/// Gets the orphan actions.
		/// </summary>
		/// <param name="layoutObject"></param>
		/// <returns></returns>
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			// Same test as the error-reporting pass in UpdateActionsAbstractWebForm: positions
			// that the layout offers no region for.
			return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			// Collects generated actions for one position. The Grid-Associated (Left) position
			// also receives the orphan actions, so they are still rendered somewhere.
			IEnumerable<IWebFormAction> webFormActions = this.GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

			if (position == "Grid-Associated (Left)")
			{
				webFormActions = webFormActions.Concat(GetOrphanActions(layoutObject));
			}

			// Null, not an empty table, tells UpdateActionsAbstractWebForm to remove the region's
			// placeholder and container.
			if (!webFormActions.Any())
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			// Builds one flex table row with one cell per action, styled by the given table and
			// cell classes.
			sb.Append(WebLayoutHelper.BeginFlexTable(controlName, actionTableClass, FlexClassThemeStyle.AlignItems_Enum.Center, null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			foreach (IWebFormAction action in webFormActions)
			{
				sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
				sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Constructs the web form generation for this action panel as an Action container.
		/// </summary>
		/// <param name="webFormPart">Web form part requesting the generation.</param>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			RenderEnum controlType = this.Render;

			// Default render: left-region actions go in the first cell and right-region actions in
			// a right-aligned second cell. Each child must implement IWebFormAction and
			// IWebFormGenerator, or the casts throw.
			if (controlType == RenderEnum.Default)
			{
				sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");
				sb.Append("<TD>");

				foreach (IWebFormAction wfAction in this.Children)
				{
					if (wfAction.Region == Region_Enum.Left)
						sb.Append(((IWebFormGenerator)wfAction).GetWebForm(webFormPart));
				}

				sb.Append("</TD>");
				sb.Append("<TD align=\"right\">");

				foreach (IWebFormAction wfAction in this.Children)
				{
					if (wfAction.Region == Region_Enum.Right)
						sb.Append(((IWebFormGenerator)wfAction).GetWebForm(webFormPart));
				}

				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
			}
			else if (controlType == RenderEnum.gxui)
			{
				// gxui render emits a single self-closing toolbar element; the actions themselves
				// are loaded at runtime by LoadOptions.
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}

			return sb.ToString();
		}

		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar"));
			// Binds the toolbar data to the ToolbarOptions variable. The ampersand is written as
			// &amp; because it sits inside an XML attribute.
			sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");

			return sb.ToString();
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Without ActionNode children nothing is injected, even if action groups exist.
			if (!this.GetChildrenByType<ActionNode>().Any())
			{
				return;
			}

			XmlDocument abstractDoc = new XmlDocument();
			// Only the inner XML of the generated responsive table is kept. It becomes the content
			// of every slot table, which then takes this panel's container id.
			abstractDoc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string abstractForm = abstractDoc.DocumentElement.InnerXml;

			// Finds the layout slot whose internal name equals LayoutSlotName; the cast assumes
			// the match is a LayoutDefinitionActionsNode.
			var actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) =>
			{
				return n.InternalName == LayoutSlotName;
			});

			foreach (XmlNode attributesTable in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(attributesTable, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
				attributesTable.InnerXml = abstractForm;
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!this.GetChildrenByType<ActionNode>().Any())
			{
				return;
			}

			XmlDocument abstractDoc = new XmlDocument();
			abstractDoc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			// Default HTML is a table whose cells are copied as inner XML. The gxui toolbar
			// element is the document root itself, so its outer XML is kept instead.
			string abstractForm = this.Render == RenderEnum.gxui ? abstractDoc.DocumentElement.OuterXml : abstractDoc.DocumentElement.InnerXml;

			var actionsNode = (LayoutDefinitionActionsNode)(layoutNode.Children).FirstOrDefault((BaseDesignerNode n) =>
			{
				return n.InternalName == LayoutSlotName;
			});

			foreach (XmlNode attributesTable in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
			{
				// The HTML form identifies controls by the controlName attribute, while the
				// abstract form uses id.
				WebLayoutHelper.SetProperty(attributesTable, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
				attributesTable.InnerXml = abstractForm;
			}
		}

		/// <summary>
		/// For example, region "Bottom" gives "ActionRegion_Bottom".
		/// </summary>
		internal static string GetInternalNameForActionRegion(object region)
		{
			return "ActionRegion_" + region;
		}

		/// <summary>
		/// For example, region "Bottom" gives "Bottom_VisibilityUpdate", the internal name under
		/// which AddMethodsFromLayoutSource registers the region's visibility method.
		/// </summary>
		internal static string GetRegionVisibilityUpdateMethodInternalName(object region)
		{
			return region + "_VisibilityUpdate";
		}

		internal string GenerateRegionVisibilityMethod(string region, Dictionary<string, string> controlNameMap)
		{
			// Only generated actions with conditional visibility decide whether the region's
			// container is shown.
			var actionsForThisRegion = this.GetActionsWithPosition(region).Where(a => a.HasConditionalVisibility() && a.ShouldBeGenerated);

			if (actionsForThisRegion.Any())
			{
				StringBuilder visMethod = new StringBuilder();
				// For example, two such actions with conditions A and B yield "If A or B", which
				// shows the container; otherwise it is hidden. controlNameMap must hold the
				// region's container name or the lookup throws.
				string visCondition = string.Join(" or ", actionsForThisRegion.Select(a => a.GetVisibilityCheckCondition()));
				visMethod.AppendLine("If " + visCondition);
				visMethod.AppendLine(controlNameMap[ActionLayoutHelper.GetContainerTableControlNameForRegion(region)] + ".Visible = True");
				visMethod.AppendLine("Else");
				visMethod.AppendLine(controlNameMap[ActionLayoutHelper.GetContainerTableControlNameForRegion(region)] + ".Visible = False");
				visMethod.AppendLine("EndIf");
				return visMethod.ToString();
			}
			else
			{
				// Null means the region needs no visibility method body.
				return null;
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) =>
			{
				return n.InternalName == LayoutSlotName;
			});

			// Redirects references to the slot's AttributesTable control to this panel's
			// responsive table, so layout-generated code targets the real control.
			controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		public void AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(StringBuilder sb, IEnumerable<IWebFormAction> wfActions)
		{
			LayoutObject layoutObject = this.Container.GetLayoutObject();

			if (GetEnabledStandardActions() != null)
			{
				// Standard actions are included so that their conditional visibility also triggers
				// region updates.
				wfActions = wfActions.Union(GetEnabledStandardActions());
			}

			foreach (string region in layoutObject.LayoutRegionsWithContainer)
			{
				// Calls the parent's region visibility method only for container regions that hold
				// at least one conditionally visible action at that position.
				if (wfActions.Any(a => a.Position == region && a.HasConditionalVisibility()))
				{
					sb.AppendLine("Do " + this.Parent.GetEventNameFromId(GetRegionVisibilityUpdateMethodInternalName(region)));
				}
			}
		}

		public void AppendActionContainerVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(StringBuilder sb, IEnumerable<ActionNode> updatedActions)
		{
			AppendActionGroupVisibilityUpdatesAfterActionVisibilityChange(sb, updatedActions);

			// An action inside a group is replaced by its group, because the group's position
			// decides which region it occupies.
			AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, updatedActions.Select((ActionNode a) => (a.Parent is ActionGroupNode) ? (a.Parent as IWebFormAction) : a));
		}

		private void AppendActionGroupVisibilityUpdatesAfterActionVisibilityChange(StringBuilder sb, IEnumerable<ActionNode> updatedActions)
		{
			WebFormNode rootNode = this.FormDesignerPart.RootElement as WebFormNode;
			if (rootNode != null && rootNode.WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm)
			{
				// In abstract web forms each affected group refreshes its own visibility once;
				// Distinct stops a group whose actions all changed from being updated repeatedly.
				var actionGroups = updatedActions.Where((ActionNode a) => a.Parent is ActionGroupNode).Select((ActionNode a) => a.Parent as ActionGroupNode).Distinct();
				foreach (ActionGroupNode action in actionGroups)
				{
					sb.AppendLine("Do " + action.GetEventNameFromId("UpdateVisibility"));
				}
			}
		}

		internal void AddMethodsFromLayoutSource(ICollection<MethodDefAttribute> result, string prefix, string source, Dictionary<string, string> controlMap)
		{
			LayoutObject layoutObj = this.Container.GetLayoutObject();

			// Regions without actions contribute no methods from their layout slot content.
			foreach (string region in layoutObj.AvailableActionsRegions)
			{
				if (this.GetActionsWithPosition(region).Any())
				{
					LayoutObjectEventsHelper.AddMethodsFromLayoutSource(prefix, LayoutConditionalSlotHelper.GetSlotContent(ActionLayoutHelper.GetSlotNameForRegion(region), source),
											controlMap, result);
				}
			}

			foreach (string slot in layoutObj.LayoutRegionsWithContainer)
			{
				if (this.GetActionsWithPosition(slot).Any())
				{
					// Registers the visibility method for each container region with actions. Its
					// internal name matches what GenerateRegionVisibilityMethod and the Do
					// invocations use.
					result.Add(new MethodDefAttribute(GetRegionVisibilityUpdateMethodInternalName(slot),
								MethodType_Enum.Normal,
								MethodVisibilityType_Enum.ActualTime,
								"'Update" + ActionLayoutHelper.GetControlNameSafeString(slot) + "Visibility_{InternalName}'", true));
				}
			}
		}

		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			// A null result means the action needs no authorization check.
			string securityCheck = (string)ac.GenerateSecuritySDTLoadCode();
			bool actionHasSecurityCheck = securityCheck != null;

			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

			// If the action has a security check add the check and increment the index
			if (actionHasSecurityCheck)
			{
				securityChecksb.AppendLine("//Check action security before loading");
				securityChecksb.Append(securityCheck);
				// A secured action is wrapped in an If on the activity list item at the current
				// index. For example, the first secured action uses Item(1) and hands back 2; an
				// unsecured action returns the index unchanged.
				sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
				nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
				tabs = tabs + "\t";
			}

			// The shared ToolbarOption variable gets a fresh instance before each action is filled
			// and added.
			sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), " = new()"));
			sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Id = !\"", ac.InternalName, "\""));
			sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Text = \"", ac.Caption, "\""));
			sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Type = gxuiToolbarItemTypes.Button"));

			// Only image-type actions get an icon, taken from the linked image's name.
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Icon = ", ac.Image.GetName(this.FormDesignerPart.Model), ".Link()"));
			}

			// Top-level actions are added as toolbar buttons; grouped actions go into the current
			// MenuOption's items.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOptions"), ".Buttons.Add(&", this.GetVariableNameFromId("ToolbarOption"), ")"));
			}
			else
			{
				sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("MenuOption"), ".Items.Add(&", this.GetVariableNameFromId("ToolbarOption"), ")"));
			}

			if (actionHasSecurityCheck)
			{
				sbLoadUserControlSDT.AppendLine("EndIf");
			}
		}

		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder sbLoadUserControlSDT;

			// Only gxui dispatches through the toolbar event; Default and any other render value
			// generate nothing.
			switch (this.Render)
			{
				case RenderEnum.Default:
					return null;

				case RenderEnum.gxui:
					break;

				default:
					return null;
			}

			sbLoadUserControlSDT = new StringBuilder();
			sbLoadUserControlSDT.AppendLine("Do Case");

			// In XPath, .//Action selects descendants at any depth, so grouped actions also get a
			// Case. Each compares ButtonPressedId with the same InternalName that LoadOptions sets
			// as the item Id.
			foreach (ActionNode ac in this.SelectElements<ActionNode>(".//Action"))
			{
				sbLoadUserControlSDT.AppendLine(string.Concat("Case ", this.GetControlNameFromId("ActionsToolbar"), ".ButtonPressedId = \"", ac.InternalName, "\""));
				sbLoadUserControlSDT.Append(ac.GenerateMainMethodContentForAction());
				sbLoadUserControlSDT.AppendLine();
			}

			sbLoadUserControlSDT.AppendLine("Endcase");

			return sbLoadUserControlSDT.ToString();
		}

		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			// Only Default returns null here; every other render value generates loading code.
			if (this.Render == RenderEnum.Default)
			{
				return null;
			}

			StringBuilder securityChecks = new StringBuilder();
			StringBuilder sbLoadUserControlSDT = new StringBuilder();

			sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOptions"), " = new()"));

			// The activity list index is 1-based and is threaded through every
			// addActionToLoadEvent call, so security checks and their Item(n) lookups stay
			// aligned.
			int securityCheckIndex = 1;
			int index;

			foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
			{
				addActionToLoadEvent(ac, securityChecks, sbLoadUserControlSDT, "", securityCheckIndex, true, out index);
				securityCheckIndex = index;
			}

			foreach (ActionGroupNode acGroup in this.GetChildrenByType<ActionGroupNode>())
			{
				sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("MenuOption"), " = new()"));
				sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("MenuOption"), ".Id = !\"", acGroup.InternalName, "\""));
				sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("MenuOption"), ".Text = \"", acGroup.Caption, "\""));
				sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("MenuOption"), ".Type = gxuiToolbarItemTypes.Menu"));

				foreach (ActionNode ac in acGroup.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, securityChecks, sbLoadUserControlSDT, "", securityCheckIndex, false, out index);
					securityCheckIndex = index;
				}

				// A group is added to the toolbar only if at least one of its items passed
				// authorization at runtime, so fully denied groups do not appear empty.
				sbLoadUserControlSDT.AppendLine(string.Concat("If &", this.GetVariableNameFromId("MenuOption"), ".Items.Count>0"));
				sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOptions"), ".Buttons.Add(&", this.GetVariableNameFromId("MenuOption"), ")"));

				sbLoadUserControlSDT.AppendLine("EndIf\n");
			}

			// For example, three actions with two secured leave the index at 3, so the
			// authorization call is emitted once, after all checks are queued and before the SDT
			// is loaded.
			if (securityCheckIndex > 1)
			{
				securityChecks.AppendLine(string.Concat("SELDAZOIsAuthorizedActivityList.Call(&", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), ")"));
			}

			// The result starts with the security list loads, then the authorization call, then
			// the toolbar construction.
			securityChecks.AppendLine(sbLoadUserControlSDT.ToString());

			return securityChecks.ToString();
		}

		#region IMethodsGenerator Members

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		#endregion

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public bool HandlesActionInitialization
		{
			get
			{
				// Initialization is handled here for non-Default rendering, or for any panel
				// placed under a BaseGridNode.
				return this.Render != RenderEnum.Default || (this.Parent is BaseGridNode);
			}
		}

		public bool HandlesActionInvocation
		{
			get
			{
				return this.Render != RenderEnum.Default;
			}
		}

		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			checkPermission = string.Empty;
			loadSDT = string.Empty;
			afterIndex = beforeIndex;

			// With gxui, security is generated inside LoadOptions, so this reports no code and
			// leaves the index unchanged.
			if (this.Render == RenderEnum.gxui)
			{
				return false;
			}

			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		private string GetActionTableClass(string region)
		{
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// Maps layout region names to container theme classes from the designer settings; any
			// unlisted region yields null.
			switch (region)
			{
				case "Grid-Associated (Left)":
				case "Top (Left)":
					return webPanelDesignerSettings.GridAssociatedLeftActionsContainerTheme;

				case "Grid-Associated (Right)":
				case "Top (Right)":
				case "Downloads Section":
					return webPanelDesignerSettings.GridAssociatedRightActionsContainerTheme;

				case "Bottom":
					return webPanelDesignerSettings.GridAssociatedTableActionsBottomTheme;

				case "Top":
					return webPanelDesignerSettings.GridAssociatedTableActionsTopTheme;
			}
			return null;
		}

		public bool AlwaysRendersImages
		{
			get
			{
				// The gxui toolbar always shows images and tooltips for its items.
				return this.Render == RenderEnum.gxui;
			}
		}

		public bool AlwaysRendersTooltips
		{
			get
			{
				return this.Render == RenderEnum.gxui;
			}
		}

		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			// Each GetLayoutDefined lookup returns null when there is no slot name, when the
			// parent is not a LayoutContentNode, or when no matching slot definition exists.
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return null;
			}

			BaseDesignerNode parent = Parent;
			if (parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionNode = ((LayoutContentNode)parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode c) => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionNode != null)
				{
					return layoutDefinitionNode.DefaultButtonClass;
				}
			}

			return null;
		}

		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return null;
			}

			BaseDesignerNode parent = Parent;
			if (parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionNode = ((LayoutContentNode)parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode c) => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionNode != null)
				{
					return layoutDefinitionNode.DefaultImageClass;
				}
			}

			return null;
		}

		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return null;
			}

			BaseDesignerNode parent = Parent;
			if (parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionNode = ((LayoutContentNode)parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode c) => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionNode != null)
				{
					return layoutDefinitionNode.DefaultTextClass;
				}
			}

			return null;
		}

		internal object GetDefaultActionType()
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return null;
			}

			BaseDesignerNode parent = Parent;
			if (parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionNode = ((LayoutContentNode)parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode c) => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				if (layoutDefinitionNode != null)
				{
					// The slot's default type is cast to ActionTypeEnum and returned as object, so
					// null can mean "no layout default".
					return (ActionTypeEnum)layoutDefinitionNode.DefaultType;
				}
			}

			return null;
		}

		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}
