/*
 * Models an action group node in a web panel designer and emits the generated form pieces and code
 * for the actions placed under it. Its output splits on two axes: which generator the root
 * WebFormNode uses, and whether the group sits directly in a GridColumnsNode. Under the Jalnora
 * generator the group is a combo variable; each child action is an item in it, and one event
 * dispatches on the selected value. Under the responsive generator the group is a user control
 * holding one button per child, with its visibility derived from the children. Initialize,
 * GetMethod and AppendClearComboContentsCode must agree on item values: the empty value is the
 * caption placeholder and each child's InternalName selects that child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Drawing;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Interfaces;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Parts;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Debug;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Visitor;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Helpers.Structures;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these definitions ("Combo", "Action", "ActionGroupUC", "ActionGroupContents",
	/// "Event", "ClickEvent", "UpdateVisibility", "Table_ComboActionNoSkipContainer") are the ones
	/// the members below pass to GetVariableNameFromId, GetControlNameFromId and
	/// GetEventNameFromId.
	/// </summary>
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Resource, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Resource, "{InternalName}_Combo", false)]
    [ControlDef("ActionGroupUC", ControlType_Enum.Table, ControlVisibilityType_Enum.Resource, "ActionGroupUC_{InternalName}", true)]
    [ControlDef("ActionGroupContents", ControlType_Enum.Table, ControlVisibilityType_Enum.Resource, "ActionGroupContents_{InternalName}", true)]
    [MethodDef("UpdateVisibility", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Resource, "'UpdateVisibility_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Resource, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Resource, "'E_{InternalName}'", true)]
    [NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Resource, "&{InternalName}_Combo.Click", true)]
    public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
    {
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }
        
        /// <summary>
        /// GetDefaultValue supplies this default from the ComboSelectorCaption setting. An empty
        /// Caption removes the placeholder combo item and the "please select" case from the
        /// generated event.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// GetDefaultValue supplies this default from the settings. The message is written into the
        /// event code only when Caption is non-empty, inside a !'...' literal.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<String>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }
        
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            // Unlike the other properties, this value is read from and written to Attributes
            // through the shared ElementRelativePositionProperty instance.
            get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
        }
        
        /// <summary>
        /// IsVisibleProperty shows Region only when the parent is an ActionsNode that is not under
        /// a BaseGridNode.
        /// </summary>
        [DefaultValue(Region_Enum.Left)]
        [NodePropertyDefinition]
        [Description("Position")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region",value); }
        }
        
        /// <summary>
        /// IsVisibleProperty shows Position only when the parent is an ActionsNode under a
        /// BaseGridNode. Its choices come from GetValues.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeValuesResolver]
        [Category("Layout")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position",value); }
        }

        /// <summary>
        /// Offers the action regions of the layout object for the "Position" property. The
        /// responsive generator reads the form's ResponsiveLayoutObject, and any other generator
        /// reads its LayoutObject. Any other property name gets an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject vLayoutObject = null;
                WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
                if (webForm.WebFormGenerator == WebFormGenerators_Enum.ResponsiveGenerator)
                {
                    vLayoutObject = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    vLayoutObject = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                // Each region string is used both as the stored value and as the displayed text.
                return vLayoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Serves the two properties marked with a default value resolver, taking both values from
        /// WebPanelDesignerSettings. Any other name throws, so a new property with a resolver needs
        /// its own branch here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
            }
            else if (propertyName == "PleaseSelectItemMessage")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
            }
            else
            {
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return true;
        }

		#region IWebFormAction Members

		string IWebFormAction.Id
		{
			// The action id exposed to the form is the node's Name, not its InternalName.
			get { return this.Name; }
		}
		
		bool IWebFormAction.ShouldBeGenerated
		{
			get { return true; }
		}

		#endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// The Combo variable is always produced, as a VARCHAR. The BITMAP Action variable is
        /// produced only when the parent is a GridColumnsNode, where it backs the clickable image
        /// column in GetWebForm.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            {
                Variable variable = new Variable(varPart);
                variable.Type = eDBType.VARCHAR;
                variable.SetPropertyValue("ControlType", 0);
                yield return new FormVariable(variable, "Combo");
            }
            if (Parent is GridColumnsNode)
            {
                Variable variable = new Variable(varPart);
                variable.Type = eDBType.BITMAP;
                yield return new FormVariable(variable, "Action");
            }
        }

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Builds the classic form markup. In a grid, the combo becomes a grid column sized by
        /// ComboSelectorWidth. Outside a grid, it is a plain variable.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (Parent is GridColumnsNode)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["ColTitleExpression"] = string.Empty;
				properties["ColAutoResize"] = false;
				properties["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

				sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, properties));

				// When ExecuteComboActionOnClick is set, picking an item runs the action through
				// ClickEvent (see GetMethod), so no separate image to trigger Event is emitted.
				if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					properties = new Dictionary<string, object>();
					properties["ColTitleExpression"] = string.Empty;
					properties["ColAutoResize"] = false;
					properties["eventGX"] = GetEventNameFromId("Event");
					// This second grid column shows the Action bitmap variable and fires Event
					// when clicked. Its width and title come from the image settings.
					properties["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					properties["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, properties));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

				if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> imageProperties = new Dictionary<string, object>();
					// The alt attribute is added only when a tooltip is configured. The tooltip is
					// still passed as an argument either way.
					if (!string.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						imageProperties.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}
					sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, imageProperties));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Inside grid columns the group adds no container and only concatenates its children's
		/// grid markup. Outside a grid, it wraps the children in a user control.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}
			else
			{
				return GetAbstractWebFormOutsideGrid();
			}
		}

		/// <summary>
		/// Emits a K2BT_ActionGroup user control whose HeaderCaption is the group Caption. A
		/// responsive table goes in its "Contents" slot, with one row and cell per child ActionNode
		/// holding that child's button. The Begin/End calls must stay nested: the table is closed
		/// before the user control.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb = new StringBuilder();

			{
				Dictionary<string, object> properties;
				properties = new Dictionary<string, object>();
                properties.Add("HeaderCaption", Caption);
				sb.Append(WebLayoutHelper.BeginUserControl(this.Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", properties));
			}
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));
				foreach (ActionNode child in GetChildrenByType<ActionNode>())
				{
					sb.Append(WebLayout.BeginTableRow());
					sb.Append(WebLayout.BeginTableCell());
					// The button uses the child's own control name, caption and event name, so
					// clicking it runs the child's event rather than one on the group.
					sb.Append(WebLayout.Button(child.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", child.Caption, child.GetEventNameFromId("Event")));
					sb.Append(WebLayout.EndTableCell());
					sb.Append(WebLayout.EndTableRow());
				}
				sb.Append(WebLayoutHelper.EndTable());
			}
			sb.Append(WebLayoutHelper.EndUserControl());

			return sb.ToString();
		}

		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb;
			sb = new StringBuilder();

			foreach (ActionNode child in GetChildrenByType<ActionNode>())
			{
				sb.Append(child.GenerateActionInGrid());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Only the responsive generator writes column header initialization, and it delegates it
		/// to every child action. Other generators append nothing.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveGenerator)
			{
				foreach (var child in GetChildrenByType<ActionNode>())
				{
					child.AppendColumnHeaderInitialization(sb);
				}
			}
		}
        #endregion
		
        #region CONDITIONAL VISIBILITY
		
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// With the Jalnora generator the row class goes on the single combo column. An empty
			// class is written as "" so a class set for an earlier row does not carry over. Other
			// generators apply the class to each child action's own control.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Jalnora)
			{
				if (!String.IsNullOrEmpty(rowClass))
				{
					sb.AppendLine(String.Concat("&", ((IVariableNode)this).GetVariableNameFromId("Combo"), ".ColumnClass = \"", rowClass, "\""));
				}
				else
				{
					sb.AppendLine(String.Concat("&", ((IVariableNode)this).GetVariableNameFromId("Combo"), ".ColumnClass = \"\""));
				}
			}
			else
			{
				foreach (var child in GetChildrenByType<ActionNode>())
				{
					child.AppendConditionalCellClassCode(sb, rowClass);
				}
			}
		}
		
	    #endregion

		#region Method methods

		[BaseDesignerNodeMethodImplementer("UpdateVisibility")]
		public string GenerateUpdateVisibilitySubroutineCode()
		{
			// Produced only for the responsive generator when the group is not anywhere under a
			// GridColumnsNode; in every other case the method returns null.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveGenerator && !this.IsInsideParentType<GridColumnsNode>())
			{
				StringBuilder sb = new StringBuilder();
				{
					// Shows the group's user control if any child button is visible. For two
					// children the condition is the two "<control>.Visible = True" tests joined by
					// " or ".
					var strVisibilityCondition = String.Join(" or ", GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True"));
					sb.AppendLine(String.Concat("If ",strVisibilityCondition));
					sb.AppendLine(String.Concat(this.GetControlNameFromId("ActionGroupUC"), ".Visible = True"));
					sb.AppendLine("Else");
					sb.AppendLine(String.Concat(this.GetControlNameFromId("ActionGroupUC"), ".Visible = False"));
					sb.AppendLine("EndIf");
				}
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Implementa los metodos generados por el nodo
		/// </summary>
		/// <param name="method">Definicion de metodo a determinar</param>
		/// <returns>retorna el codigo para el metodo</returns>
		public override string GetMethod(MethodDefAttribute method)
		{
			// Only Event and ClickEvent are implemented. At most one of the two gets a body,
			// depending on ExecuteComboActionOnClick: true keeps ClickEvent (fired by the combo
			// itself), false keeps Event (fired by the image). For example, with the setting
			// false, ClickEvent returns null and Event falls through to the Do Case.
			if (method.InternalId == "Event" || method.InternalId == "ClickEvent")
			{
				// Responsive buttons carry their children's own events, so the group writes no
				// event body there.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveGenerator)
				{
					return null;
				}
				WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);
				// An ActionsNode parent that handles invocation itself takes over the dispatch, so
				// nothing is written here.
				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
				{
					return null;
				}
				bool executeAction = settings.ExecuteComboActionOnClick;
				if (method.InternalId == "ClickEvent" && !executeAction)
				{
					return null;
				}
				if (method.InternalId != "ClickEvent" && executeAction)
				{
					return null;
				}

				StringBuilder sb = new StringBuilder();
				// With no child actions the result is an empty string rather than null.
				if (GetChildrenByType<ActionNode>().Any())
				{
					sb.AppendLine("Do Case");
					// The empty value matches the placeholder item that
					// AppendClearComboContentsCode adds when Caption is non-empty. Choosing it
					// shows PleaseSelectItemMessage instead of running an action.
					if (!string.IsNullOrEmpty(Caption))
					{
						sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !''");
						sb.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
					}

					foreach (ActionNode child in this.GetChildrenByType<ActionNode>())
					{
						// Each case compares the combo with the child's InternalName. This is the
						// same value Initialize uses as the item key in AddItem, so the two must
						// stay in step.
						sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !'" + child.InternalName + "'");
						sb.AppendLine(child.GenerateMainMethodContentForAction());
					}
					sb.AppendLine("EndCase");
					// Resets the combo after dispatch so it no longer holds the chosen value.
					sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".SetEmpty()");
				}
				return sb.ToString();
			}
			else
			{
				// Any other method id, including UpdateVisibility, throws here.
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
			}
		}
		
		/// <summary>
		/// Se usa porque al generar el evento borra los parametros, ya si hay un metodo que no debe borrar parametros lo sobrecargo
		/// </summary>
		/// <param name="method">Definicion de metodo a determinar</param>
		/// <returns>retorna los parametros</returns>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null; //siempre borro los parametros
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion
		
		#region Container
		
		public override string GetTableContainerControlName()
		{
			// The node's container control is the Table_ComboActionNoSkipContainer control
			// declared in the attributes.
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

        public Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode GetGridIfIsInRowGridAction
        {
            // Returns the owning grid when the group is directly in grid columns, or sits in
            // another action group that is. Otherwise it returns the grid above the nearest
            // FreeStyleSection ancestor, and null when there is neither.
            get
            {
                if (this.Parent is GridColumnsNode || (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode))
                {
                    return this.GetParent<BaseGridNode>();
                }

                FreeStyleSectionNode freeStyleGrid = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyleGrid != null)
                {
                    return freeStyleGrid.GetParent<BaseGridNode>();
                }

                return null;

            }
        }

		/// <summary>
		/// Numbers the security checks of the child actions consecutively from beforeIndex;
		/// children whose load code is null take no index. For example, with beforeIndex 3 and two
		/// children that produce load code, items 3 and 4 of ActivityList are checked, afterIndex
		/// ends at 5, and the result is true. The result is false when no child contributed.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder sb2 = new StringBuilder();
			afterIndex = beforeIndex;
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				string loadCode = action.GenerateSecuritySDTLoadCode();
				if (loadCode != null)
				{
					sb.Append(loadCode);
					sb2.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex));
					// Each child writes its own hiding code inside the "If not ... IsAuthorized"
					// block built around it.
					action.HideAction(sb2);
					sb2.AppendLine("EndIf");
					++afterIndex;
				}
			}
			loadSDT = sb.ToString();
			checkPermission = sb2.ToString();
            return (afterIndex != beforeIndex);
		}

		#endregion

		#region IInitialize Members

		/// <summary>
		/// For Start, only the responsive generator outside grid columns writes code: it sets the
		/// header caption and makes every child button visible. For Refresh and Load, it builds the
		/// Jalnora combo contents: clear, placeholder, one item per child, security loading and
		/// checks, then removal of items whose condition fails.
		/// </summary>
		public string Initialize (string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Start)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveGenerator)
				{
					StringBuilder sb = new StringBuilder();
					if (!this.IsInsideParentType<GridColumnsNode>())
					{
						sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + Caption + "\"");
						foreach (ActionNode child in GetChildrenByType<ActionNode>())
						{
							sb.AppendLine(child.GetControlNameFromId("ActionControl") + ".Visible = True");
						}
					}
					return sb.ToString();
				}
				return string.Empty;
			}
			// Any event other than Start, Refresh or Load throws.
			if (event_type != Event_Type.Refresh && event_type != Event_Type.Load)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
			}
			// Groups under grid columns or free style sections must be initialized in Load, and
			// every other group in Refresh. The event that does not match throws.
			if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
			{
				throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
			}
			if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
			{
				throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
			}
			// These parent configurations initialize the group elsewhere, so an empty string is
			// returned before any combo code is written.
			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
			{
				return string.Empty;
			}
			if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
			{
				return string.Empty;
			}
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Jalnora)
			{
				StringBuilder sb = new StringBuilder();
                // Loads the configured selector image into the Action bitmap only for Load inside
                // grid columns, where the image column exists.
                if (event_type == Event_Type.Load && Parent is GridColumnsNode)
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(Model) + ")");
                }
				// Clearing and adding the placeholder come before the child items, so the
				// placeholder is always the first entry.
				AppendClearComboContentsCode(tabs, sb);
				foreach (var child in Children.OfType<ActionNode>())
				{
					sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'" + child.InternalName + "', !'" + child.Caption + "')");
				}
				// insideIfStatement stays true until the first child returns a security condition.
				// It ensures ActivityList is created exactly once, before that first condition.
				bool insideIfStatement = true;
				int i = 1;
				StringBuilder checkAll = new StringBuilder();
				// This loop visits every IInitialize child, not only ActionNode. Each contributing
				// child is called twice with the same index, first with "LoadSDT" and then with
				// "CheckSecurity". The index i grows only after a non-empty condition: with
				// children A (no condition), B and C, B gets 1 and C gets 2.
				foreach (IInitialize child in Children.OfType<IInitialize>())
				{
					string condition = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", i);
					if (!string.IsNullOrEmpty(condition))
					{
						if (insideIfStatement)
						{
							insideIfStatement = false;
							sb.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + " = new SELDAZOActivityList()");
						}
						sb.AppendLine(condition);
						checkAll.AppendLine(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", i++));
					}
				}
				// The authorization call runs once, after all loads, and only then are the
				// collected checks appended.
				if (!insideIfStatement)
				{
					sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
                    sb.Append(checkAll);
				}
				foreach (ActionNode child in Children.OfType<ActionNode>())
				{
					// Items whose child has a condition are added unconditionally above and
					// removed here when the condition is false.
					if (!string.IsNullOrEmpty(child.GetConditionText()))
					{
						sb.AppendLine("If not (" + child.GetConditionText() + ")");
						sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".RemoveItem(!'" + child.InternalName + "')");
						sb.AppendLine("EndIf");
					}
				}
				return sb.ToString();
			}
			else
			{
				return string.Empty;
			}
		}

		#endregion

		/// <summary>
		/// The column class depends on the group's 1-based position among its parent's
		/// ActionGroupNode children. For example, the second such sibling gets position 2.
		/// </summary>
		internal string GetGridActionColumnClass()
		{
			int position = GetActionGroupPositionInGrid();
			return Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(position);
		}

		private int GetActionGroupPositionInGrid()
		{
			return Parent.GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
		}

        /// <summary>
        /// Only the Jalnora generator writes anything. The placeholder item has the empty value
        /// that GetMethod treats as "nothing selected", and it is added only when Caption is
        /// non-empty. With AddStartEndCaptionInComboActions, its text is wrapped in the start and
        /// end caption symbols.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Jalnora)
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");
                if(!string.IsNullOrEmpty(Caption))
                {
                    if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                    }
                    else
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
                    }
                }
			}
        }

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Region and Position are exclusive under an ActionsNode: Region outside a grid, Position
		/// inside one. Both are hidden for any other parent, and every other property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Region")
			{
				if (this.Parent is ActionsNode)
				{
					return !(this.Parent.Parent is BaseGridNode);
				}
				else
				{
					return false;
				}
			}

			if (propertyName == "Position")
			{
				if (this.Parent is ActionsNode)
				{
					return this.Parent.Parent is BaseGridNode;
				}
				return false;
			}
			return true;
		}

		#endregion

        #region IPropertyValidation Members

		/// <summary>
		/// Only adds a possible warning from ElementRelativePositionProperty. It always returns
		/// true, so this node never fails validation here.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}

        #endregion
		
		/// <summary>
		/// Initialize uses this to decide whether Load or Refresh is the accepted event. It checks
		/// any ancestor, not only the direct parent.
		/// </summary>
		internal bool IsInitializedInLoadEvent() //Combo Actions in Backgroundgrids must be initialized in Load
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		public string GetVisibilityCheckCondition()
		{
			// Responsive forms test the user control's visibility, while other generators test
			// whether the combo holds any items.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveGenerator)
			{
				return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
			}
			else
			{
				return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
			}
		}
		
		public bool HasConditionalVisibility()
		{
			// True when at least one child action has conditional visibility, and false when there
			// are no child actions.
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

        #region IHelpableNode Members

        public override int GetHelpPageId()
        {
            return 19954; //Action group
        }

        #endregion
		
		#region IStandardGridActionGroupColumn Members

		public string GetCaption()
		{
			return Caption;
		}

		public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
		{
			// Cast, unlike OfType, throws when the sequence is enumerated if any child does not
			// implement IStandardGridActionGroupMember, so every child is expected to implement
			// it.
			return Children.Cast<IStandardGridActionGroupMember>();
		}

		#endregion
    }
}
