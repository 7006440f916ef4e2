/*
 * Turns its child action nodes into a drop-down action selector on a generated web panel,
 * optionally paired with an image that triggers the chosen action. The class attributes declare
 * the variables, controls and events this node owns; the methods below look them up by id
 * ("Combo", "Action", "Event", ...) when emitting variables, markup, event code and initialization
 * code. Placement drives most branches: under a GridColumnsNode the combo and trigger become grid
 * columns and a bitmap Action variable is added, while elsewhere they are a standalone variable
 * and image. The designer setting ExecuteComboActionOnClick decides whether the combo's own click
 * event or the separate image event runs the action, and markup and method generation both branch
 * on it. At load or refresh the generated code clears and refills the combo, runs the children's
 * security checks and removes items that are not authorized or whose condition fails.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;

using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each definition is the id later passed to GetVariableNameFromId,
	/// GetControlNameFromId or GetEventNameFromId, and the generated names are built from the
	/// node's InternalName.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("ActionControl", ControlType_Enum.Literal, ControlVisibilityType_Enum.FormVariable, "{InternalName}", forGridNodes:true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.FormVariable, "Table_ComboActionsContainer_{InternalName}", forGridNodes: true)]
    [VariableDef("Action", VariableVisibilityType_Enum.FormVariable, "{InternalName}_Action", forGridNodes: true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.FormVariable, "{InternalName}_Combo")]
    [MethodDef("ClickEvent", MethodType_Enum.Literal, MethodVisibilityType_Enum.Public, "&{InternalName}_Combo.Click", forGridNodes: true)]
    [MethodDef("Event", MethodType_Enum.Literal, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", forGridNodes: true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.FormVariable, "Table_ComboActionsNoSkipContainer_{InternalName}", forGridNodes: true)]
    public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues

    {
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }
		
		/// <summary>
		/// Its default comes from GetDefaultValue (ComboSelectorCaption in the designer settings).
		/// A non-empty caption becomes the combo's first item, with an empty key, and turns on the
		/// "please select" case in GetMethod.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}
		
		/// <summary>
		/// This text is emitted only by GetMethod, and only when Caption is non-empty. It is shown
		/// when the combo still holds the empty-key caption item.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the parent is an ActionsNode that is not inside a
		/// grid.
		/// </summary>
		[Category("Layout")]
		[Description("Position")]
		[NodePropertyDefinition()]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The choices come from GetValues. IsVisibleProperty shows this only for an ActionsNode
		/// parent inside a grid, which is the case where Region is hidden.
		/// </summary>
		[Category("Layout")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeValuesResolver()]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		
		/// <summary>
		/// Defaults to true and is hidden by IsVisibleProperty when the parent is an ActionsNode or
		/// a GridColumnsNode.
		/// </summary>
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// For "Position", lists the action regions of the layout object used by the root web form:
		/// the responsive layout when the generator is SelfResizing, the classic layout otherwise.
		/// Each region string is both the value and the display text. Every other property name
		/// gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.SelfResizing)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
				}

				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
				
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Only PleaseSelectItemMessage and Caption have defaults, both read from the designer
		/// settings. Any other property name throws with the property name and this node's path, so
		/// value is assigned only on the paths that return true.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "PleaseSelectItemMessage")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
				return true;
			}
			else if (propertyName == "Caption")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
				return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// This is a lazy iterator, so Parent is checked when the caller enumerates it. The Combo
		/// variable is always produced. The bitmap Action variable is produced only inside grid
		/// columns, where the image column needs a variable to hold the picture.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable variable = new Variable(variablesPart);
			variable.Type = eDBType.VARCHAR;
			variable.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(variable, "Combo");

			//Inside a grid the action is triggered from an image column.
			if(Parent is GridColumnsNode){
				variable = new Variable(variablesPart);
				variable.Type = eDBType.BITMAP;
				yield return new FormVariable(variable, "Action");
			}
		}

		/// <summary>
		/// Inside grid columns this emits the combo as a column of width ComboSelectorWidth with an
		/// empty title. Outside a grid it emits a plain variable. In both cases a trigger bound to
		/// the "Event" event is added unless the setting makes the combo click run the action.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
        {
			StringBuilder sb = new StringBuilder();

			if (Parent is GridColumnsNode){
				Dictionary<string, object> propertyDictionary = new Dictionary<string, object>();
				propertyDictionary["ColTitleExpression"] = string.Empty;
				propertyDictionary["ColAutoResize"] = false;
				propertyDictionary["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				sb.Append(WebForm.GridVariable((string)this.GetVariableNameFromId("Combo"), "", "", true, null, propertyDictionary));

				// When ExecuteComboActionOnClick is true, the combo's ClickEvent performs the
				// action, so no separate trigger column is emitted.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					propertyDictionary = new Dictionary<string, object>();
					propertyDictionary["ColTitleExpression"] = string.Empty;
					propertyDictionary["ColAutoResize"] = false;
					propertyDictionary["eventGX"] = GetEventNameFromId("Event");
					propertyDictionary["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					propertyDictionary["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(WebForm.GridVariable((string)this.GetVariableNameFromId("Action"), null, string.Empty, true, null, propertyDictionary));
				}

			} else {

				sb.Append(WebForm.Variable((string)this.GetVariableNameFromId("Combo"), "", null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> eventAndCustomDictionary = new Dictionary<string, object>();
					// The alt entry is added only for a non-empty tooltip. The tooltip is still
					// passed separately to WebForm.Image.
					if (!string.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip)){
						eventAndCustomDictionary.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}

					//if not inside a grid, the action needs a image control before it because actions doesnt support caption or title.
					sb.Append(WebForm.Image((string)this.GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), (string)this.GetEventNameFromId("Event"), (string)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, eventAndCustomDictionary));
				}

			}

			return sb.ToString();
        }


		/// <summary>
		/// The layout-based counterpart of GetWebForm, using the same inside-grid and outside-grid
		/// split.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}
			else
			{
				return GetAbstractWebFormOutsideGrid();
			}
		}

		/// <summary>
		/// Builds a one-row table named from the Table_ComboActionContainer control. The combo,
		/// with its label hidden, goes in the first cell, and the image trigger goes in a second
		/// cell only when the action does not run on combo click.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
        {
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			Dictionary<string, object> propertyDictionary = new Dictionary<string, object>();
			propertyDictionary["labelPosition"] = "None";

			StringBuilder sb = new StringBuilder();

			// This is now necessary as all controls now have a wrapping table.
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"),"Table_ComboActionsContainer"));
			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, propertyDictionary));
			sb.Append(WebLayoutHelper.EndTableCell());

			if (!settings.ExecuteComboActionOnClick)
			{
				Dictionary<string, object> eventProperties = new Dictionary<string, object>();
				eventProperties["eventGX"] = GetEventNameFromId("Event");
				eventProperties["title"] = settings.ComboSelectorImageTooltip;

				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", settings.ComboSelectorImage.ToString(), eventProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
        }

		/// <summary>
		/// Emits the combo as a grid column of fixed width ComboSelectorWidth. When the action does
		/// not run on click, it adds a second column for the Action bitmap, bound to the "Event"
		/// event and titled with the tooltip.
		/// </summary>
		private string GetAbstractWebFormInGrid()
        {
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> propertyDictionary = new Dictionary<string, object>();
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			propertyDictionary["ColAutoResize"] = false;
			propertyDictionary["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
			sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, propertyDictionary));

			if (!settings.ExecuteComboActionOnClick)
			{
				propertyDictionary = new Dictionary<string, object>();
				propertyDictionary["ColTitleExpression"] = string.Empty;
				propertyDictionary["ColAutoResize"] = false;
				propertyDictionary["eventGX"] = GetEventNameFromId("Event");
				propertyDictionary["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				propertyDictionary["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, propertyDictionary));
			}

			return sb.ToString();
        }

		/// <summary>
		/// Only the "Event" and "ClickEvent" ids are accepted; anything else throws. It returns
		/// null when an ActionsNode parent handles invocation itself, or when the id does not match
		/// the mode. For example, with ExecuteComboActionOnClick true, "Event" yields null and
		/// "ClickEvent" yields the Do Case body. With no ActionNode children, the result is an
		/// empty string.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodId = method.InternalId;
			if (methodId != "Event" && methodId != "ClickEvent")
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
			}

			WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
				return null;

			if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
				return null;

			if (method.InternalId != "ClickEvent" && settings.ExecuteComboActionOnClick)
				return null;

			StringBuilder sb = new StringBuilder();
			// Each child ActionNode becomes one Case that compares the combo value with the
			// child's InternalName, the same key Initialize uses in AddItem. Without this match
			// the selected item would run nothing.
			if (this.GetChildrenByType<ActionNode>().Count() > 0)
			{
				sb.Append("Do Case");
				if (!string.IsNullOrEmpty(this.Caption))
				{
					// Matches the empty-key caption item added by AppendClearComboContentsCode, so
					// choosing the caption shows the message instead of running an action.
					sb.AppendFormat("\r\nCase &{0} = !''", this.GetVariableNameFromId("Combo"));
					sb.AppendFormat("\r\n\tmsg(!'{0}')", this.PleaseSelectItemMessage);
				}

				foreach (ActionNode child in this.GetChildrenByType<ActionNode>())
				{
					sb.AppendLine();
					sb.AppendFormat("Case &{0} = !'{1}'", this.GetVariableNameFromId("Combo"), child.InternalName);
					sb.AppendLine();
					sb.Append((child as BaseStandaloneAction).GenerateMainMethodContentForAction());
				}
				sb.Append("\r\nEndCase");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Neither generated event takes parameters, so null is returned for every method
		/// definition.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Finds the grid whose rows carry this combo. That is the case when the combo sits
        /// directly in grid columns, inside another ComboNode that sits in grid columns, or below a
        /// FreeStyleSection ancestor (found by an XPath-style ancestor query). Otherwise it returns
        /// null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (this.Parent is GridColumnsNode)
                    return this.GetParent<BaseGridNode>();

                if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
                    return this.GetParent<BaseGridNode>();

                FreeStyleSectionNode freestyleGridNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freestyleGridNode != null)
                {
                    return freestyleGridNode.GetParent<BaseGridNode>();
                }

                return null;
            }
        }
        
        /// <summary>
        /// Each child ActionNode that yields security load code gets the next activity-list index,
        /// starting at beforeIndex. The permission code for that action checks that item and
        /// removes the action's key from the combo if it is not authorized. Example: beforeIndex 3
        /// with two such actions checks Item(3) and Item(4), sets afterIndex to 5 and returns true.
        /// With none, both strings are empty and it returns false.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
			StringBuilder sb = new StringBuilder();
			StringBuilder sbPermission = new StringBuilder();
			afterIndex = beforeIndex;
			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				string actionCheckCode = action.GenerateSecuritySDTLoadCode(tabs);
				if (actionCheckCode != null)
				{
					sb.Append(actionCheckCode);
					sbPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					sbPermission.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), action.InternalName, tabs);
					sbPermission.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex++;
				}
			}

			loadSDT = sb.ToString();
			checkPermission = sbPermission.ToString();

			return afterIndex != beforeIndex;
        }

		/// <summary>
		/// Only Load and Refresh generate code. Initialize returns an empty string, and any other
		/// event type throws. The event must match IsInitializedInLoadEvent: combos in grid columns
		/// or free-style sections must be filled in Load, and all others in Refresh. A mismatch
		/// throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if ((event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent()))
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
				}
				else if ((event_type == Event_Type.Load && !this.IsInitializedInLoadEvent()))
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
				}

				// An ActionsNode that handles initialization itself, or an ActionsNode inside a
				// grid, takes over filling the combo, so nothing is emitted here.
				if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
				{
					return string.Empty;
				}
				else if(Parent is ActionsNode && Parent.Parent is BaseGridNode)
				{
					// If it is inside a Grid the list in generated in the GridItemLoad and GridItemRefresh so I need to return empty string here
					return string.Empty;
				}

				StringBuilder sb = new StringBuilder();
				// On Load inside grid columns, the Action variable is first set to the configured
				// trigger image, so each row shows it.
				if (event_type == Event_Type.Load && Parent is GridColumnsNode)
				{
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})\r\n", this.GetVariableNameFromId("Action"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
				}

				// Clearing first keeps a repeated load or refresh from duplicating items. The
				// caption item, if any, is added with an empty key before the actions.
				this.AppendClearComboContentsCode(tabs, sb);

				// Each child's key is its InternalName, which GetMethod's Case branches and the
				// RemoveItem calls below rely on. Its text is its Caption.
				foreach (ActionNode child in this.Children)
				{
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", this.GetVariableNameFromId("Combo"), child.InternalName, child.Caption, tabs);
				}

				// Children are asked for "LoadSDT" code with index count. Only those that return
				// code share that index with their "CheckSecurity" call, after which count
				// increments. Example: if only the first and third of three children return code,
				// they get indices 1 and 2. The activity list is created once, before the first
				// load code.
				bool initSecValues = true;
				int count = 1;
				StringBuilder actionCalls = new StringBuilder();

				foreach (IInitialize action in this.Children)
				{
					string initializeCode = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", count);
					if (!string.IsNullOrEmpty(initializeCode))
					{
						if (initSecValues)
						{
							initSecValues = false;
							sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
						}

						sb.Append(initializeCode);

						actionCalls.Append(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", count++));
					}
				}

				// This runs only if at least one child produced load code. The authorization call
				// must follow all load code and precede the per-action checks that read its
				// results.
				if(!initSecValues)
				{
					sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(actionCalls);
				}

				// Condition removals come after the security removals. Each child with non-empty
				// condition text gets an "If not (condition)" block that removes its key from the
				// combo.
				foreach (ActionNode child in this.Children)
				{
					if (child.Condition != null && !string.IsNullOrEmpty(child.Condition.Data))
					{
						sb.AppendFormat("\r\n{1}If not ({0})", child.Condition.Data, tabs);
						sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), child.InternalName, tabs);
						sb.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}

				return sb.ToString();
						

			}
			else if (event_type == Event_Type.Initialize)
            {
				return string.Empty;
            }

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));

		}

		/// <summary>
		/// Emits Clear, then, when Caption is non-empty, an empty-key caption item, wrapped in the
		/// start and end caption symbols if AddStartEndCaptionInComboActions is set. Example:
		/// caption "Actions", setting off, combo variable X_Combo gives "&amp;X_Combo.AddItem(!'',
		/// 'Actions')". The caption text is inserted between single quotes as it stands.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

			if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions && !string.IsNullOrEmpty(this.Caption))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
			}
			else if (!string.IsNullOrEmpty(this.Caption))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
			}
		}

		/// <summary>
		/// An empty or null rowClass assigns an empty string literal to the combo's ColumnClass;
		/// otherwise rowClass is inserted between double quotes.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (string.IsNullOrEmpty(rowClass))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			}
			else
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
			}
		}

		/// <summary>
		/// Position and Region are mutually exclusive: Position shows only for an ActionsNode
		/// parent inside a grid, and Region only for one outside a grid. NoSkip is hidden under an
		/// ActionsNode or a GridColumnsNode. Every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{

			switch (propertyName)
			{
				case "Position":
					return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;

				case "Region":
					return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
				case "NoSkip":
					return !(this.Parent is ActionsNode) && !(this.Parent is GridColumnsNode);
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true if it initialize in Method/Event load
		/// </summary>
		/// <returns></returns>
		internal bool IsInitializedInLoadEvent()
		{
			// Initialize relies on this to reject a Load or Refresh request that does not match
			// the node's placement.
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Yields an expression that is true while the combo holds at least one item, for example
		/// "&amp;X_Combo.Count &gt; 0" for a combo variable named X_Combo.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True when any child ActionNode reports conditional visibility; false when there are no
		/// ActionNode children.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

        public override int GetHelpPageId()
        {
            return 19954;
        }
    }

}
