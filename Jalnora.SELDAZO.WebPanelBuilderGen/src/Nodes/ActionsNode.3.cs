/*
 * Builds the designer output for a container of actions in a web panel: table markup, an abstract
 * responsive or flex-table web form, or a gxui toolbar fed from a structured variable. The Render
 * property picks the path, and gxui adds three toolbar variables, a LoadOptions event that the
 * main method calls to fill them (with optional authorization checks), and an ExecuteAction event
 * that branches on the pressed button id. For grid or layout-hosted actions, the node merges its
 * own child actions with the parent grid's enabled export generators and groups them by Position.
 * It splices each region's fragment into the layout XML, or removes the region's placeholder and
 * container when the region is empty. Region visibility events and layout-defined class defaults
 * come from the same Position and LayoutSlotName lookups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;

using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.Hidden, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.None, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.None, "{InternalName}_ToolbarOption", true)]
	[NodeDefinition("Actions", false, "Actions", InternalNameVisible = false)]
	[MethodDef("ExecuteAction", MethodType_Enum.User, MethodVisibilityType_Enum.Hidden, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_LoadOptions({InternalName})'", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.None, "{InternalName}_ToolbarMenu", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Panel, ControlVisibilityType_Enum.Hidden, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Panel, ControlVisibilityType_Enum.Hidden, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Panel, ControlVisibilityType_Enum.Hidden, "{InternalName}_Toolbar", false)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Parent grid cache: either assigned through ParentGridNode's setter or filled on first
		/// read when Parent is a GridNode.
		/// </summary>
		private GridNode _parentGridNode;

		/// <summary>
		/// Gets whether the actions node will generate a runtime toolbar.
		/// </summary>
		public bool AlwaysRendersImages
		{
			// True only for the gxui render, the same test used by AlwaysRendersTooltips below.
			get { return this.Render == RenderEnum.gxui; }
		}

		/// <summary>
		/// Gets whether the actions node will generate a runtime toolbar.
		/// </summary>
		public bool AlwaysRendersTooltips
		{
			get { return this.Render == RenderEnum.gxui; }
		}

		internal GridNode ParentGridNode
		{
			get
			{
				// An explicitly set value is never overwritten. When nothing is set and Parent is
				// not a GridNode, this stays null, and GetEnabledStandardActions then returns
				// null.
				if (_parentGridNode == null && this.Parent is GridNode)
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
		/// Gets the enumerable of child actions.
		/// </summary>
		public IEnumerable<ActionNode> Actions
		{
			// Only children of type ActionNode are yielded, so HasActionWithPosition sees these
			// and not the grid's standard actions.
			get { return base.GetChildrenByType<ActionNode>(); }
		}

		[BaseDesignerNodeVisibleResolver("")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("Default")]
		public RenderEnum Render
		{
			// Stored in the property bag under "Render". Default drives the table markup and gxui
			// drives the toolbar control and its generated events.
			get { return base.GetPropertyValue<RenderEnum>("Render"); }
			set { base.SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Holds the name of the LayoutDefinitionActionsNode this node fills; each transformation
		/// and class-default lookup below matches a layout child whose InternalName equals this
		/// value.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return base.GetPropertyValue<string>("LayoutSlotName"); }
			set { base.SetPropertyValue("LayoutSlotName", value); }
		}

		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Only "Render" has a resolver here; any other property name throws, so a new property
			// marked for visibility resolution needs its own case.
			switch (propertyName)
			{
				case "Render":
					// Render is hidden on Jalnora-generated web forms, where the runtime toolbar
					// choice does not apply.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Jalnora;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <inheritdoc/>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// Returns an empty string for every event except the main method under gxui, which
			// gets a Do of the LoadOptions event so the toolbar data is filled before the form
			// shows.
			StringBuilder source = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.MainMethod:
					if (this.Render == RenderEnum.gxui)
					{
						source.AppendLine("Do " + base.GetEventNameFromId("LoadOptions"));
					}
					break;
				case Event_Type.Event_Start:
				case Event_Type.Event_End:
					break;
				default:
					break;
			}

			return source.ToString();
		}

		/// <inheritdoc/>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			// Yields nothing for other renders. The three variables match the ToolbarOptions,
			// ToolbarOption and MenuOption VariableDef ids: one gxuiToolbar holding the buttons
			// and two gxuiToolbarItem values used as a single button and as a menu.
			if (this.Render == RenderEnum.gxui)
			{
				// Relies on the part's KBObject being a WebPanel; any other object gives null here
				// and the next line throws.
				WebPanel webPanel = varPart.KBObject as WebPanel;

				Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbar", variable);
				yield return new FormVariable(variable, "ToolbarOptions");

				variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "ToolbarOption");

				variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "MenuOption");
			}
		}

		/// <summary>
		/// Null when the parent does not implement IActionsWithLayoutContainer; the layout methods
		/// below require a parent that does.
		/// </summary>
		private IActionsWithLayoutContainer Container
		{
			get
			{
				return this.Parent as IActionsWithLayoutContainer;
			}
		}

		/// <summary>
		/// For each region the layout offers, builds a flex table of that region's actions and puts
		/// it in place of the region placeholder in gridLayoutDoc. It then renames the region's
		/// container table, or removes both the container and the placeholder when the region has
		/// nothing to show.
		/// </summary>
		internal void UpdateActionsAbstractWebForm(WebFormPart webFormPart, XmlNode gridLayoutDoc, LayoutObject layoutObject)
		{
			WebPanelDesignerSettings settings = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// Actions placed in a region that the layout does not provide are reported.
			var nonGridAssociatedActions = GetAllIWebFormActions().Where(a => !layoutObject.AvailableActionsRegions.Contains(a.Position));
			// ActionNode and ActionGroupNode entries are reported as errors and any other action
			// kind, such as a grid export generator, as a warning. The message names
			// "Grid-Associated (Left)" because GenerateAbstractWebFormForGridAssociatedActions
			// appends these orphans to that region.
			foreach (var action in nonGridAssociatedActions)
			{
				if (action is ActionNode)
				{
					Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.LayoutDoesNotSupportActionPosition, action.Position, (action as ActionNode).InternalName, "Grid-Associated (Left)"), Jalnora.Common.Diagnostics.MessageLevel.Error));
				}
				else if (action is ActionGroupNode)
				{
					Jalnora.Architecture.Common.Services.CommonServices.Output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.LayoutDoesNotSupportActionPosition, action.Position, (action as ActionGroupNode).InternalName, "Grid-Associated (Left)"), Jalnora.Common.Diagnostics.MessageLevel.Error));
				}
				else
				{
					SELDAZOOutput.Warning(string.Format(Messages.LayoutDoesNotSupportActionPosition, action.Position, action.Id, "Grid-Associated (Left)"));
				}
			}

			foreach (var region in layoutObject.AvailableActionsRegions)
			{
				XPathExpression placeHolderXpath = ActionLayoutHelper.GetActionsPlaceHolderXpathExpressionForRegion(region);
				// The table class comes from GetActionTableClass and is null for region names it
				// does not list; the cell class is the same setting for every region.
				string htmlFormLine = GenerateAbstractWebFormForGridAssociatedActions(webFormPart, region, Container.GetControlNameForActionRegion(region), GetActionTableClass(region), settings.GridAssociatedActionCellClass, layoutObject);

				if (!string.IsNullOrEmpty(htmlFormLine))
				{
					// The fragment is parsed in its own document and then imported, since a node
					// can only be inserted into the document that owns it.
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(htmlFormLine);
					XmlNode layoutNode = gridLayoutDoc.OwnerDocument.ImportNode(doc.DocumentElement, true);
					WebFormNode.ReplaceNode(placeHolderXpath, layoutNode, gridLayoutDoc);

					XmlNode containerTable = gridLayoutDoc.SelectSingleNode(ActionLayoutHelper.GetContainerTableXpathExpressionForRegion(region).Expression);
					if (containerTable != null)
					{
						// Example: a container table named "TableTop" under a parent named "Grid1"
						// becomes "LayoutDefined_TableTop_Grid1". The container table must carry a
						// controlName attribute.
						string controlName = string.Format("LayoutDefined_{0}_{1}", containerTable.Attributes["controlName"].Value, base.Parent.InternalName);
						containerTable.Attributes["controlName"].Value = controlName;
					}
				}
				else
				{
					// No actions in this region: the container table and the place holder are removed
					XmlNode containerTable = gridLayoutDoc.SelectSingleNode(ActionLayoutHelper.GetContainerTableXpathExpressionForRegion(region).Expression);
					if (containerTable != null)
					{
						containerTable.ParentNode.RemoveChild(containerTable);
					}

					// Runs after the container is removed, so if the placeholder sat inside it
					// this query finds nothing and no removal happens.
					XmlNode placeHolder = gridLayoutDoc.SelectSingleNode(placeHolderXpath.Expression);
					if (placeHolder != null)
					{
						placeHolder.ParentNode.RemoveChild(placeHolder);
					}
				}
			}
		}

		/// <inheritdoc/>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Returns an empty string when there are no children; ApplyTransformation checks for
			// children for that reason.
			StringBuilder sb = new StringBuilder();
			if (base.Children.Any())
			{
				// One responsive table with a single row: a left cell and then a right cell, each
				// present only when its region has actions.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, (string)this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				this.AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				this.AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
			return sb.ToString();
		}

		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			// Groups by the Region value (Left or Right), unlike the grid-associated path, which
			// groups by the Position string.
			var allActions = base.Children.Where(action => (action as IWebFormAction).Region == region);
			// Right gets the right container class and any other region gets the left one.
			string tableClass = region == Region_Enum.Right ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";

			if (allActions.Count() > 0) // action container will not have any tags
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginFlexTable((string)this.GetControlNameFromId(tableConstant), tableClass, FlexClassThemeStyle.AlignItems_Enum.Center, null));
				sb.Append(WebLayoutHelper.BeginTableRow());

				// Output actions
				foreach (IWebFormAction action in allActions.OfType<IWebFormAction>())
				{
					// Each action gets its own cell inside the single flex row, in child order.
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		/// <inheritdoc/>
		public bool HasActionWithPosition(string region)
		{
			// Checks only ActionNode children by Position; standard actions from the parent grid
			// do not count here, while GetActionsWithPosition includes them.
			if (Actions != null)
			{
				return Actions.FirstOrDefault(action => action.Position == region) != null;
			}
			return false;
		}

		/// <inheritdoc/>
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			// Child actions come first; Union appends the enabled standard actions and drops any
			// that compare equal to one already present.
			var actions = base.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();

			// Null outside a grid, so only the node's own children are returned then.
			if (GetEnabledStandardActions() != null)
			{
				actions = actions.Union(GetEnabledStandardActions());
			}

			return actions;
		}

		/// <inheritdoc/>
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return GetAllIWebFormActions().Where(c => c.Position == position);
		}

		/// <inheritdoc/>
		public IEnumerable<IWebFormAction> GetEnabledStandardActions()
		{
			// Read through the property so the lazy parent lookup runs.
			GridNode parentGridNode = this.ParentGridNode;
			if (parentGridNode == null)
			{
				return null;
			}

			var generators = parentGridNode.ExportGenerators;

			// Lazy filter over the grid's export generators, keeping those with ShouldBeGenerated
			// set; each one is exposed as an IWebFormAction.
			return generators.List.Where(x => x.ShouldBeGenerated);
		}

		/// <inheritdoc/>
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			// An orphan is any action, child or standard, whose Position is not among the layout's
			// available regions, the same test used for the messages in
			// UpdateActionsAbstractWebForm.
			var orphanActions = GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
			return orphanActions;
		}

		/// <inheritdoc/>
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			// Only actions flagged ShouldBeGenerated for this position; orphans appended below are
			// not filtered on that flag.
			IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);
			if (position == "Grid-Associated (Left)")
			{
				// Add the orphan actions into the left-associated region (as all orphan actions are displayed to the left at the end of the list)
				actions = actions.Concat(GetOrphanActions(layoutObject));
			}

			// Returns null instead of an empty table so the caller's IsNullOrEmpty check drops the
			// region placeholder.
			if (actions.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginFlexTable(controlName, actionTableClass, FlexClassThemeStyle.AlignItems_Enum.Center, null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				return sb.ToString();
			}
			else
			{
				// If there are no global actions, no HTML form will be generated
				return null;
			}
		}

		/// <summary>
		/// Returns the webform of the actions node based on the render selected.
		/// </summary>
		/// <param name="webFormPart">The webform Part of the web panel.</param>
		/// <returns>The string representation of the webform.</returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Default gives a full-width table with left actions in the first cell and right
			// actions in a right-aligned second cell, gxui gives a single toolbar element, and any
			// other render gives an empty string.
			StringBuilder sb = new StringBuilder();
			RenderEnum render = this.Render;

			if (render == RenderEnum.Default)
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");
				sb.Append("<TD>");
				// Every child is cast to IWebFormAction as the loop runs.
				foreach (IWebFormAction action in base.Children)
				{
					if (action.Region == Region_Enum.Left)
					{
						sb.Append(action.GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");

				sb.Append("<TD align=\"right\">");
				foreach (IWebFormAction action in base.Children)
				{
					if (action.Region == Region_Enum.Right)
					{
						sb.Append(action.GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			else if (render == RenderEnum.gxui)
			{
				// The toolbar renders from the ToolbarOptions variable that LoadOptions fills.
				sb.AppendFormat("<gxgxui.Toolbar {0} />", this.getGxUIToolbarPropertiesString());
			}

			return sb.ToString();
		}

		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder gxuiProps = new StringBuilder();
			// This control name is also the one GenerateExecuteActionCode tests with
			// ButtonPressedId.
			gxuiProps.Append(string.Format("ControlName=\"{0}\" ", (string)this.GetControlNameFromId("ActionsToolbar")));
			// The "&amp;" becomes "&" once the markup is parsed as XML, giving the GeneXus
			// variable reference. For example, a variable named "A_ToolbarOptions" yields
			// Data="&A_ToolbarOptions".
			gxuiProps.AppendFormat("Data=\"&amp;{0}\" ", (string)this.GetVariableNameFromId("ToolbarOptions"));
			gxuiProps.Append("Width=\"100%\" ");
			return gxuiProps.ToString();
		}

		/// <summary>
		/// Fills the layout's actions slot with the abstract webform of the actions.
		/// </summary>
		/// <param name="xml">The layout xml to fill.</param>
		/// <param name="layoutNode">The layout node reference.</param>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Runs only when children exist, because GetAbstractWebForm returns an
			// empty string otherwise and LoadXml would throw on it.
			if (base.Children.Any())
			{
				// The abstract form's root is the responsive table. Only its inner markup is
				// copied into each matching layout node, which takes the responsive table's
				// control name as its id.
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetAbstractWebForm(base.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string innerXml = doc.DocumentElement.InnerXml;

				// A slot named LayoutSlotName must exist among the layout children, otherwise the
				// cast yields null and the query below fails.
				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				// Every node matched by the slot's expression gets the same id and content.
				foreach (System.Xml.XmlNode item in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(item, "id", (string)this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					item.InnerXml = innerXml;
				}
			}
		}

		/// <inheritdoc/>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Checks only for ActionNode children and uses the GetWebForm markup; as above, the
			// root element is dropped and its inner markup is copied.
			if (base.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetWebForm(base.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string innerXml = doc.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				foreach (System.Xml.XmlNode item in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
				{
					// This form sets controlName, while ApplyTransformation sets id on the
					// abstract form.
					WebLayoutHelper.SetProperty(item, "controlName", (string)this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					item.InnerXml = innerXml;
				}
			}
		}

		/// <inheritdoc/>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Maps the slot's AttributesTable control name to this node's responsive table name,
			// so references to the layout's table resolve to this node's control.
			LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		/// <inheritdoc/>
		public void AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(StringBuilder sb, IEnumerable<IWebFormAction> wfActions)
		{
			// For each layout region that has a container, emits a Do of the parent's region
			// visibility event when any given action there, or any enabled standard action, has
			// conditional visibility.
			var layoutObject = this.Container.GetLayoutObject();
			if (GetEnabledStandardActions() != null)
			{
				wfActions = wfActions.Union(GetEnabledStandardActions());
			}

			foreach (string region in layoutObject.LayoutRegionsWithContainer)
			{
				if (wfActions.Any(a => a.Position == region && a.HasConditionalVisibility()))
				{
					// The event is looked up on the parent under "<region>_VisibilityUpdate"; for
					// example "Top" gives "Top_VisibilityUpdate", the id that
					// AddMethodsFromLayoutSource registers.
					sb.AppendLine("Do " + base.Parent.GetEventNameFromId(GetRegionVisibilityUpdateMethodInternalName(region)));
				}
			}
		}

		public void AppendActionContainerVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(StringBuilder sb, IEnumerable<ActionNode> updatedActions)
		{
			// Group updates go first; then each grouped action is replaced by its group, so the
			// region check uses the group's Position and visibility.
			AppendActionGroupVisibilityUpdatesAfterActionVisibilityChange(sb, updatedActions);
			this.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, updatedActions.Select(a => a.Parent is ActionGroupNode ? a.Parent as IWebFormAction : a));
		}

		private void AppendActionGroupVisibilityUpdatesAfterActionVisibilityChange(StringBuilder sb, IEnumerable<ActionNode> updatedActions)
		{
			// Generation is only supported if current web form is an Jalnora web form
			WebFormNode rootWebFormNode = base.FormDesignerPart.RootElement as WebFormNode;
			// Outside Jalnora-generated forms no group updates are written.
			if (rootWebFormNode != null && rootWebFormNode.WebFormGenerator == WebFormGenerators_Enum.Jalnora)
			{
				// Distinct makes each group appear once even when several of its actions changed.
				foreach (var actionGroup in updatedActions.Where(a => a.Parent is ActionGroupNode).Select(a => a.Parent as ActionGroupNode).Distinct())
				{
					sb.AppendLine("Do " + actionGroup.GetEventNameFromId("UpdateVisibility"));
				}
			}
		}

		internal static string GetInternalNameForActionRegion(object region)
		{
			// Example: "Top" gives "ActionRegion_Top"; the region must be a string, as the cast
			// throws otherwise.
			return "ActionRegion_" + (string)region;
		}

		internal static string GetRegionVisibilityUpdateMethodInternalName(object region)
		{
			// Example: "Top" gives "Top_VisibilityUpdate", the name shared by the registered event
			// and the Do calls above.
			return (string)region + "_VisibilityUpdate";
		}

		internal string GenerateRegionVisibilityMethod(string region, Dictionary<string, string> controlNameMap)
		{
			// Only generated actions with conditional visibility count; with none, null is
			// returned and no method body is produced.
			IEnumerable<IWebFormAction> actions = this.GetActionsWithPosition(region).Where(a => a.HasConditionalVisibility() && a.ShouldBeGenerated);
			if (actions.Any())
			{
				StringBuilder helperMethodBody = new StringBuilder();
				// Example: actions whose conditions are A and B give "If A or B", then the region
				// container shown, "Else", hidden, and "EndIf".
				string checkAllActionsCondition = String.Join(" or ", actions.Select(a => a.GetVisibilityCheckCondition()));

				helperMethodBody.AppendLine("If " + checkAllActionsCondition);
				// controlNameMap must contain the region's container table name, or the lookup
				// throws KeyNotFoundException.
				helperMethodBody.AppendLine(controlNameMap[ActionLayoutHelper.GetContainerTableControlNameForRegion(region)] + ".Visible = True");
				helperMethodBody.AppendLine("Else");
				helperMethodBody.AppendLine(controlNameMap[ActionLayoutHelper.GetContainerTableControlNameForRegion(region)] + ".Visible = False");
				helperMethodBody.AppendLine("EndIf");
				return helperMethodBody.ToString();
			}

			return null;
		}

		internal void AddMethodsFromLayoutSource(ICollection<MethodDefAttribute> result, string prefix, string source, Dictionary<string, string> controlMap)
		{
			// For each available region with at least one action at that position, the region's
			// slot content is cut out of the layout source and its event definitions are added to
			// result.
			foreach (string region in Container.GetLayoutObject().AvailableActionsRegions)
			{
				if (GetActionsWithPosition(region).Any())
				{
					LayoutObjectEventsHelper.AddMethodsFromLayoutSource(prefix, LayoutConditionalSlotHelper.GetSlotContent(ActionLayoutHelper.GetSlotNameForRegion(region), source), controlMap, result);
				}
			}

			foreach (string region in Container.GetLayoutObject().LayoutRegionsWithContainer)
			{
				if (GetActionsWithPosition(region).Any())
				{
					// Adds one hidden event per region-with-container that has actions; its name
					// matches GetRegionVisibilityUpdateMethodInternalName.
					result.Add(new MethodDefAttribute(GetRegionVisibilityUpdateMethodInternalName(region), MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Update" + ActionLayoutHelper.GetControlNameSafeString(region) + "Visibility_{InternalName}'", true));
				}
			}
		}

		#region Methods to generate Actions Events

		/// <summary>
		/// Security load code goes to securityChecksb and toolbar item code to
		/// sbLoadUserControlSDT, which is wrapped in an IsAuthorized check when the action is
		/// secured. The returned index advances by one per secured action, so the nth secured
		/// action checks the nth ActivityList entry.
		/// </summary>
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string securitySDTLoadCode = ac.GenerateSecuritySDTLoadCode();
			bool hasSecurityCheck = securitySDTLoadCode != null;
			// Stays at the incoming index when the action has no security check.
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

			if (hasSecurityCheck)
			{
				securityChecksb.AppendLine("//Check action security before loading");
				securityChecksb.Append(securitySDTLoadCode);
				// Example: the first secured action checks Item(1) and returns 2 for the next one.
				sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", (string)(base.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
				nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
				tabs = tabs + "\t";
			}

			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + " = new()");
			// The item Id is the action's InternalName, the value GenerateExecuteActionCode
			// compares with ButtonPressedId.
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");

			// Only image-type actions set an icon, taken from the image's link.
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(base.FormDesignerPart.Model) + ".Link()");
			}

			// Top-level actions become toolbar buttons; grouped actions are added to the current
			// MenuOption's items.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
			}
			else
			{
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
			}

			if (hasSecurityCheck)
			{
				sbLoadUserControlSDT.AppendLine("EndIf"); // End Security checks
			}
		}

		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			RenderEnum render = this.Render;

			if (render == RenderEnum.gxui)
			{
				// One Case per Action element found by the ".//Action" selector; each compares the
				// pressed button id with the internal name used as the item Id in LoadOptions.
				StringBuilder buttonClickEvent = new StringBuilder();
				buttonClickEvent.AppendLine("Do Case");
				foreach (ActionNode child in base.SelectElements<ActionNode>(".//Action"))
				{
					buttonClickEvent.AppendLine("Case " + (string)this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + child.InternalName + "\"");
					buttonClickEvent.Append(child.GenerateMainMethodContentForAction());
					buttonClickEvent.AppendLine();
				}
				buttonClickEvent.AppendLine("Endcase");
				return buttonClickEvent.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			// Runs for any render other than Default, while Initialize only calls it under gxui.
			if (this.Render != RenderEnum.Default)
			{
				StringBuilder sbLoadUserControlSDT = new StringBuilder();
				StringBuilder loadOptionsBody = new StringBuilder();
				loadOptionsBody.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");
				// One-based ActivityList index, passed out and back in through every
				// addActionToLoadEvent call so the numbering spans both loops.
				int nextSecurityActivityIndexBefore = 1;

				foreach (ActionNode action in base.GetChildrenByType<ActionNode>())
				{
					// The arguments are passed in this order so that security code collects in
					// sbLoadUserControlSDT and item code in loadOptionsBody.
					this.addActionToLoadEvent(action, sbLoadUserControlSDT, loadOptionsBody, string.Empty, nextSecurityActivityIndexBefore, true, out nextSecurityActivityIndexBefore);
				}

				// Groups are handled after top-level actions, so their menus follow the plain
				// buttons.
				foreach (ActionGroupNode actionGroup in base.GetChildrenByType<ActionGroupNode>())
				{
					loadOptionsBody.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()");
					loadOptionsBody.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Id = !\"" + actionGroup.InternalName + "\"");
					loadOptionsBody.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Text = \"" + actionGroup.Caption + "\"");
					loadOptionsBody.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

					foreach (ActionNode action in actionGroup.GetChildrenByType<ActionNode>())
					{
						this.addActionToLoadEvent(action, sbLoadUserControlSDT, loadOptionsBody, string.Empty, nextSecurityActivityIndexBefore, false, out nextSecurityActivityIndexBefore);
					}

					// A menu is added to the toolbar only if at least one of its items was added
					// at run time.
					loadOptionsBody.AppendLine("If &" + this.GetVariableNameFromId("MenuOption") + ".Items.Count>0");
					loadOptionsBody.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
					loadOptionsBody.AppendLine("EndIf\n");
				}

				// When any action was secured, the authorization call goes after all security load
				// code and before the item code, so IsAuthorized is set before it is checked.
				if (nextSecurityActivityIndexBefore > 1)
				{
					sbLoadUserControlSDT.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + (string)(base.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList") + ")");
				}

				// Final order: security load code, the optional authorization call, then the
				// toolbar and menu building.
				sbLoadUserControlSDT.AppendLine(loadOptionsBody.ToString());
				return sbLoadUserControlSDT.ToString();
			}

			return null;
		}
		#endregion Methods to generate Actions Events
		#region Implementation of IMethodsGenerator

		/// <summary>
		/// Null means the generated event gets no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			//Do not add the event parameters
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		/// <inheritdoc/>
		public bool HandlesActionInitialization
		{
			// True for any non-Default render, or when hosted directly in a grid node.
			get { return this.Render != RenderEnum.Default || this.Parent is BaseGridNode; }
		}

		/// <inheritdoc/>
		public bool HandlesActionInvocation
		{
			get { return this.Render != RenderEnum.Default; }
		}

		/// <inheritdoc/>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// Under gxui no security code is returned and the index is unchanged, because
			// LoadOptions writes its own checks.
			if (this.Render == RenderEnum.gxui)
			{
				// gxUI actions are generated as a variable of the corresponding type containing all actions declared.
				loadSDT = string.Empty;
				checkPermission = string.Empty;
				afterIndex = beforeIndex;
                return false;
			}

			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		private string GetActionTableClass(string region)
		{
			WebPanelDesignerSettings actionsNode = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// Region names not listed return null. "Top (Left)" shares the left container theme,
			// and "Downloads Section" and "Top (Right)" share the right one.
			switch (region)
			{
				case "Top":
					return actionsNode.GridAssociatedTableActionsTopTheme;

				case "Bottom":
					return actionsNode.GridAssociatedTableActionsBottomTheme;

				case "Top (Left)":
				case "Grid-Associated (Left)":
					return actionsNode.GridAssociatedLeftActionsContainerTheme;

				case "Grid-Associated (Right)":
				case "Downloads Section":
				case "Top (Right)":
					return actionsNode.GridAssociatedRightActionsContainerTheme;
			}
			return null;
		}

		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			// Needs a LayoutContentNode parent and a non-empty LayoutSlotName; it returns the
			// first matching layout actions node's default button class, or null. The two methods
			// below use the same lookup.
			LayoutContentNode layoutDefinition = this.Parent as LayoutContentNode;
			if ((layoutDefinition != null) && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = layoutDefinition.GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultButtonClass;
				}
			}

			return null;
		}

		internal ClassType GetLayoutDefinedImageClassValue()
		{
			// Same slot lookup as above, returning the default image class or null.
			LayoutContentNode layoutDefinition = this.Parent as LayoutContentNode;
			if ((layoutDefinition != null) && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = layoutDefinition.GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultImageClass;
				}
			}

			return null;
		}

		internal ClassType GetLayoutDefinedTextClassValue()
		{
			// Same slot lookup, returning the default text class or null.
			LayoutContentNode layoutDefinition = this.Parent as LayoutContentNode;
			if ((layoutDefinition != null) && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = layoutDefinition.GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultTextClass;
				}
			}

			return null;
		}

		internal object GetDefaultActionType()
		{
			LayoutContentNode layoutDefinition = this.Parent as LayoutContentNode;
			if ((layoutDefinition != null) && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = layoutDefinition.GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				// The nullable is boxed on return, so a missing slot and a slot with no
				// DefaultType both come back as null.
				ActionTypeEnum? actionType = (layoutDefinitionActionsNode == null ? default(ActionTypeEnum?) : layoutDefinitionActionsNode.DefaultType);
				return actionType;
			}

			return null;
		}

		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}
