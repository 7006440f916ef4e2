/*
 * Builds a combo-box action selector for the web panel designer: the combo lists the node's child
 * ActionNode items, and choosing one runs that action's code. GetVariables, GetWebForm and
 * GetAbstractWebForm emit the combo variable and its markup. Initialize fills the combo with
 * items, and GetMethod emits the event that dispatches on the chosen value. Output depends on two
 * things: whether the parent is a GridColumnsNode, and the ExecuteComboActionOnClick setting. When
 * that setting is false, a separate action image with its own event is added; when true, the
 * combo's click event runs the action. Security and per-action conditions remove items from the
 * combo after it is filled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Events;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Common.Helpers.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Storage;
using Artech.Common.Model;
using Artech.Architecture.Common.Storage;
using Jalnora.SELDAZO.Common.Editor;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Language;
using Artech.Common.Framework.RunInfo;
using Artech.Common.Framework.Selection;
using Artech.Genexus.Common.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Interop.UI;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.ToolWindows;
using Artech.Architecture.Common.Collections;
using System.Linq;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Language;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Error.UI.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes declare the ids that GetVariableNameFromId, GetControlNameFromId and
	/// GetEventNameFromId receive below, each with a name pattern built on {InternalName}. For
	/// example, the "Combo" variable id has the pattern "{InternalName}_Combo".
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible=false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeGen, "&{InternalName}_Combo.Click", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Generated, "{InternalName}_Combo", false)]
    [ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "{InternalName}", true)]
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "Table_ComboActionsContainer_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Generated, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Generated, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeGen, "'E_{InternalName}'", true)]
    public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues {
        public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart) { }

        /// <summary>
        /// When non-empty, the caption becomes a placeholder item with the empty value. GetMethod
        /// then adds a case that shows PleaseSelectItemMessage when that placeholder is still
        /// selected.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition()]
        public string Caption {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Caption and this property are the only names GetDefaultValue answers; both defaults come
        /// from WebPanelDesignerSettings.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// IsVisibleProperty hides this property when the parent is an ActionsNode or a
        /// GridColumnsNode.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public override bool NoSkip {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows Region only for a combo under an ActionsNode that does not sit
        /// in a grid. Position covers the grid case, so the two properties are never visible
        /// together.
        /// </summary>
        [Description("Position")]
        [NodePropertyDefinition()]
        [Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        public Region_Enum Region {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// The allowed values are not a fixed enum; GetValues reads them from the form's layout
        /// object.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeValuesResolver]
        public string Position {
            get {
                return GetPropertyValue<string>("Position");
            }
            set {
                SetPropertyValue("Position", value);
            }
        }

		/// <summary>
		/// Only "Position" has a value list. It takes each region name from the layout object's
		/// AvailableActionsRegions and uses it as both the stored value and the display text. Any
		/// other property name gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName) {
		    if (propertyName == "Position") {
			    LayoutObject layoutObject = null;
			    WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
				// A Native generator reads the responsive layout object; every other generator
				// reads the standard one.
				if (webForm.WebFormGenerator == WebFormGenerators_Enum.Native) {//Native
				    layoutObject = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else {
					layoutObject = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
		    }
            return Enumerable.Empty<ValuesItem>();
		}
		
        /// <summary>
        /// Never returns false. Each known name yields a settings value, and any other name throws
        /// a WebPanelDesignerException that names the property and the node path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
                    return true;
                case "PleaseSelectItemMessage":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                    return true;
            }

            throw new WebPanelDesignerException( string.Format( Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path ) );
        }

        #region Method generator

        /// <summary>
        /// The combo variable is always yielded, as VARCHAR with ControlType set to 0. The bitmap
        /// "Action" variable exists only inside grid columns, where Initialize loads the selector
        /// image into it on Load.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart) 
        {
            Variable variable = new Variable(variablesPart) { Type = eDBType.VARCHAR };
            variable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(variable, "Combo");

            if (this.Parent is GridColumnsNode)
            {
                variable = new Variable(variablesPart) { Type = eDBType.BITMAP };
                yield return new FormVariable(variable, "Action");
            }
        }

        #region IWebFormGenerator members
        #region IWebFormAction members
        /// <summary>
        /// Emits classic web form markup. Inside grid columns, the combo and the optional action
        /// image each become a grid column with an empty title and no auto-resize. Elsewhere they
        /// become a plain variable and an image control.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder finalResult = new StringBuilder();

            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> properties;

            if (this.Parent is GridColumnsNode)
            {
                properties = new Dictionary<string, object>();
                properties["ColTitleExpression"] = string.Empty;
                properties["ColAutoResize"] = false;
                properties["ColWidth"] = settings.ComboSelectorWidth;
                finalResult.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, properties));

                // The image column exists only when the action runs through the separate 'E_'
                // event, not on the combo's own click. Its width and tooltip come from the
                // selector-image settings.
                if (!settings.ExecuteComboActionOnClick)
                {
                    properties = new Dictionary<string, object>();
                    properties["ColTitleExpression"] = string.Empty;
                    properties["ColAutoResize"] = false;
                    properties["eventGX"] = GetEventNameFromId("Event");
                    properties["ColWidth"] = settings.ComboSelectorImageWidth;
                    properties["title"] = settings.ComboSelectorImageTooltip;
                    finalResult.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, properties));
                }
            }
            else
            {
                finalResult.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));
                if (!settings.ExecuteComboActionOnClick)
                {
                    var attributes = new Dictionary<string, object>();
                    // The alt attribute is added only for a non-empty tooltip. The tooltip text is
                    // still passed as its own argument either way.
                    if (!string.IsNullOrEmpty(settings.ComboSelectorImageTooltip))
                    {
                        attributes.Add("alt", settings.ComboSelectorImageTooltip);
                    }
                    finalResult.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", settings.ComboSelectorImage.ToString(), GetEventNameFromId("Event"), settings.ComboSelectorImageTooltip, attributes));
                }
            }
            return finalResult.ToString();
        }
        #endregion
        #endregion

		#region Grid and table containers generator
        /// <summary>
        /// Emits the abstract (responsive) layout form and branches on the same parent test as
        /// GetWebForm.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart) {
            if (this.Parent is GridColumnsNode) {
                return GetAbstractWebFormInGrid();
            }
            return GetAbstractWebFormOutsideGrid();
        }

        /// <summary>
        /// Wraps the combo in a one-row table. The combo cell hides its label, and a second cell
        /// holding the action image is added only when the action does not run on click.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            WebPanelDesignerSettings comboSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties["labelPosition"] = "None";

            StringBuilder result = new StringBuilder();
            result.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            result.Append(WebLayoutHelper.BeginTableRow());
            result.Append(WebLayoutHelper.BeginTableCell());
            result.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, properties));
            result.Append(WebLayoutHelper.EndTableCell());
            if (!comboSettings.ExecuteComboActionOnClick)
            {
                // A fresh dictionary is used so the image does not inherit the combo's
                // labelPosition entry.
                properties = new Dictionary<string, object>();
                properties["eventGX"] = GetEventNameFromId("Event");
                properties["title"] = comboSettings.ComboSelectorImageTooltip;

                result.Append(WebLayoutHelper.BeginTableCell());
                result.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", comboSettings.ComboSelectorImage.ToString(), properties));
                result.Append(WebLayoutHelper.EndTableCell());
            }
            result.Append(WebLayoutHelper.EndTableRow());
            result.Append(WebLayoutHelper.EndTable());
            return result.ToString();
        }

        /// <summary>
        /// Inside a grid there is no container table. The combo and the optional image are emitted
        /// as consecutive grid columns, and the image column carries the 'E_' event.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder result = new StringBuilder();
            WebPanelDesignerSettings comboSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> properties;

            result.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Combo"), null, "", null, null));
            if (!comboSettings.ExecuteComboActionOnClick)
            {
				properties = new Dictionary<string, object>();
                properties["ColTitleExpression"] = string.Empty;
                properties["ColAutoResize"] = false;
                properties["eventGX"] = GetEventNameFromId("Event");
                properties["ColWidth"] = comboSettings.ComboSelectorImageWidth;
                properties["title"] = comboSettings.ComboSelectorImageTooltip;
                result.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, properties));
            }
            return result.ToString();
        }
        #endregion

        #region Method generator
		
		/// <summary>
		/// Handles both method ids, but at most one produces code. "ClickEvent" is generated only
		/// when ExecuteComboActionOnClick is true, and "Event" only when it is false; the other
		/// returns null. Any other id throws.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method) {
			string eventType = method.InternalId;

            switch (eventType) {
                case "Event":
                case "ClickEvent":
                    WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);
                    // A parent ActionsNode that handles action invocation takes over, so no method
                    // is generated here.
                    if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
                    {
                        return null;
                    }
                    if (eventType == "ClickEvent" && !settings.ExecuteComboActionOnClick)
                    {
                        return null;
                    }
                    if (eventType == "Event" && settings.ExecuteComboActionOnClick)
                    {
                        return null;
                    }

                    StringBuilder sb = new StringBuilder();
                    // With no ActionNode children the result is an empty string, not null. With
                    // combo variable V, caption set, and children A and B, the output is "Do
                    // Case", "Case &V = !''" with msg(!'<message>'), then "Case &V = !'A'"
                    // followed by A's content, the same for B, then "EndCase".
                    if (this.GetChildrenByType<ActionNode>().Count() > 0)
                    {
                        sb.Append("Do Case");
                        if (!string.IsNullOrEmpty(Caption))
                        {
                            // The empty value matches the placeholder item that
                            // AppendClearComboContentsCode adds when Caption is non-empty.
                            sb.AppendFormat("\r\nCase &{0} = !''", this.GetVariableNameFromId("Combo"));
                            sb.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
                        }
                        foreach (ActionNode actionNode in this.GetChildrenByType<ActionNode>())
                        {
                            sb.AppendLine();
                            // Each case compares the combo value with the action's InternalName.
                            // That is the same value Initialize stores for the item in AddItem.
                            sb.AppendFormat("Case &{0} = !'{1}'", this.GetVariableNameFromId("Combo"), actionNode.InternalName);
                            sb.AppendLine();
                            sb.Append( actionNode.GenerateMainMethodContentForAction() );
                        }
                        sb.Append("\r\nEndCase");
                    }

                    return sb.ToString();
			}
			throw new WebPanelDesignerException( string.Format( Messages.PELRETECMethodDefinitionNotImplemented, Name, this.Path ) );
		}

        /// <summary>
        /// This generator contributes no method parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Names the no-skip container table. The abstract layout uses a different id,
        /// Table_ComboActionContainer, for its own container.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }


        /// <summary>
        /// Returns the enclosing grid in three cases: the node is directly in grid columns, the
        /// node is nested in a ComboNode that is in grid columns, or the node has a
        /// FreeStyleSection ancestor. Otherwise it returns null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if(this.Parent is GridColumnsNode)
                {
                    return this.GetParent<BaseGridNode>();
                }
                if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
                {
                    return this.GetParent<BaseGridNode>();
                }
                // The XPath-style query looks for the nearest FreeStyleSection ancestor; null
                // means there is none.
                FreeStyleSectionNode freeStyleNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyleNode == null)
                {
                    return null;
                }
                return freeStyleNode.GetParent<BaseGridNode>();
            }
        }

        /// <summary>
        /// Each child action that returns load code gets an If block. The block removes that
        /// action's combo item when the activity list entry at the current index is not authorized.
        /// The index starts at beforeIndex and rises once per contributing child. Example:
        /// beforeIndex 3 with two contributing children checks entries 3 and 4, sets afterIndex to
        /// 5 and returns true. With no contributing children it returns false.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder loadSDTSb = new StringBuilder();
            StringBuilder checkPermissionSb = new StringBuilder();
            afterIndex = beforeIndex;

            foreach (ActionNode child in this.GetChildrenByType<ActionNode>())
            {
                string code = child.GenerateSecuritySDTLoadCode(tabs);
                if (code != null)
                {
                    loadSDTSb.Append(code);
                    checkPermissionSb.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
                    checkPermissionSb.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), child.InternalName, tabs);
                    checkPermissionSb.AppendFormat("\r\n{0}EndIf", tabs);
                    afterIndex++;
                }
            }
            loadSDT = loadSDTSb.ToString();
            checkPermission = checkPermissionSb.ToString();
            return afterIndex != beforeIndex;
        }
        #endregion

        /// <summary>
        /// Load and Refresh share one path. Start produces nothing, and any other event type
        /// throws.
        /// </summary>
        public string Initialize(String tabs, Event_Type event_type, string partId, int? index) {
			switch (event_type) {
				case Event_Type.Load:
				case Event_Type.Refresh:
                    // A combo inside grid columns or a free-style section must be initialized in
                    // Load; any other combo must be initialized in Refresh. A call for the wrong
                    // event throws instead of generating code.
                    if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                    {
                        throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
                    }
                    if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                    {
                        throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
                    }
                    // Produces nothing when the parent ActionsNode handles initialization, or when
                    // the parent ActionsNode sits in a grid.
                    if ((this.Parent is ActionsNode) && ((ActionsNode) this.Parent).HandlesActionInitialization)
                    {
                        return string.Empty;
                    }
                    if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode)) {
                        return string.Empty;
                    }
					StringBuilder sb = new StringBuilder();
                    // The image is loaded only on Load inside grid columns. That is the only place
                    // GetVariables declares the "Action" variable.
                    if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
                    {
                        sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", this.GetVariableNameFromId("Action"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.FormDesignerPart.Model), tabs);
                    }
					// Clearing first means each run rebuilds the list from scratch instead of
					// appending to the items from the previous run.
					AppendClearComboContentsCode(tabs, sb);
					// Adds one item per child. The item value is the child's InternalName, which
					// GetMethod and the RemoveItem calls match on; the displayed text is the
					// child's Caption.
					foreach (ActionNode item in this.Children) {
						sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", this.GetVariableNameFromId("Combo"), item.InternalName, item.Caption, tabs);
                    }

                    // Each child is asked for "LoadSDT" code with a running index. The activity
                    // list is created just before the first code that comes back. The same index
                    // is then passed for "CheckSecurity" and incremented afterwards, so both parts
                    // agree. Example: children A (code), B (none) and C (code) give A index 1 and
                    // C index 2.
                    bool isAuthorizedNodeIsEmpty = true;
                    int itemIndex = 1;
                    StringBuilder checkSecuritySb = new StringBuilder();
                    foreach (IInitialize child in this.Children)
                    {
                        string code = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", itemIndex);
                        if (!string.IsNullOrEmpty(code))
                        {
                            if (isAuthorizedNodeIsEmpty)
                            {
                                isAuthorizedNodeIsEmpty = false;
                                sb.AppendFormat("\r\n{1}&{0} = new K2BActivityList()", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId( "ActivityList") , tabs);
                            }
                            sb.Append(code);
                            checkSecuritySb.Append(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", itemIndex++));
                        }
                    }
                    // The authorization call and the checks that follow are emitted only if at
                    // least one child added load code. The checks come after the call because they
                    // read its results.
                    if (!isAuthorizedNodeIsEmpty)
                    {
                        sb.AppendFormat("\r\n{1}K2BIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
                        sb.Append(checkSecuritySb);
                    }
                    // Condition-based removal runs after the security removal. An item stays only
                    // if it is authorized and its condition holds.
                    foreach (ActionNode actionNode in this.Children)
                    {
                        if (actionNode.Condition != null && !string.IsNullOrEmpty(actionNode.Condition.Data))
                        {
                            sb.AppendFormat("\r\n{1}If not ({0})", actionNode.Condition.Data, tabs);
                            sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), actionNode.InternalName, tabs);
                            sb.AppendFormat("\r\n{0}EndIf", tabs);
                        }
                    }
					
					return sb.ToString();
				case Event_Type.Start:
					return string.Empty;
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
		}

        /// <summary>
        /// Each generated line gets its own line ending through AppendLine.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb) 
        {
            sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");
            if (!string.IsNullOrEmpty(Caption))
            {
				if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions) {
					// The placeholder item always has the empty value, and the Do Case in
					// GetMethod tests for that value. The caption is placed inside quotes with any
					// quote character in it doubled, so the literal stays whole.
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + Caption.Replace("'", "''") + "' + K2BSymbols.ComboActionEndCaption)");
				}
				else {
	                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption.Replace("'", "''") + "')");
				}
            }
        }

        /// <summary>
        /// An empty or null rowClass resets the column class to an empty string. Any other value is
        /// written between double quotes exactly as given.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass) 
        {
            if (!string.IsNullOrEmpty(rowClass))
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
            }
            else
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
            }
        }
        #endregion // Method generator

		
        #region INodeIsVisibleProperty Members
        /// <summary>
        /// NoSkip shows only when the parent is neither an ActionsNode nor a GridColumnsNode.
        /// Region shows for an ActionsNode outside a grid, and Position for an ActionsNode inside
        /// one. Every other property is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "NoSkip")
            {
                if (this.Parent is ActionsNode)
				{
					return false;
				}
                return !(this.Parent is GridColumnsNode);
            }
			if (propertyName == "Region") {
				if (this.Parent is ActionsNode) {
					return !(this.Parent.Parent is BaseGridNode);
                }
				return false;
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

        /// <summary>
        /// Initialize uses this result to pick between Load and Refresh.
        /// </summary>
        internal bool IsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }
        #endregion

        #region ActionControls interface implementation
        /// <summary>
        /// The generated condition is true while the combo holds at least one item, counted after
        /// security and condition removals.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
        }

        /// <summary>
        /// True when any child ActionNode has conditional visibility; false when there are no
        /// children.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            return this.GetChildrenByType<ActionNode>().Any(new Func<ActionNode, bool>(a => a.HasConditionalVisibility()));
        }
        #endregion


		 #region IHelpNode Members
		 /// <summary>
		 /// Returns a fixed help page identifier.
		 /// </summary>
		 public override int GetHelpPageId() {
			return 19954;
		}
		 #endregion


    }
}
