/*
 * Generates the web panel code for a designer node that groups action children: its variables,
 * form markup, event code, initialization and security checks. The output depends on two things:
 * whether the node sits directly under a GridColumnsNode, and whether the root WebFormNode uses
 * the Responsive or BasicII generator. Under BasicII the group becomes a combo variable with one
 * item per child action, and the generated event code dispatches on the selected item with a Do
 * Case. Under Responsive it becomes a user control holding one button per child, and its
 * visibility follows the children's buttons. Most of the per-action code comes from each child
 * ActionNode, and the group's settings are read from WebPanelDesignerSettings of the form designer
 * part.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Genexus.Common.Helpers;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common;
    using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Interfaces;
	using Jalnora.SELDAZO.Common.PropertyDefinitions;
	using Jalnora.SELDAZO.Common.Structure;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
    using LanviRa.Utils.UI.Structure;
	using System;
	using System.Linq;
	using System.Text;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.ComponentModel;
	using LanviRa.Resources;

	/// <summary>
	/// These attributes declare the variables, controls and methods the node owns under internal
	/// ids. The code below resolves those ids through GetVariableNameFromId, GetControlNameFromId
	/// and GetEventNameFromId, using ids such as Combo, Action, ActionGroupUC and Event.
	/// </summary>
	[VariableDef("Combo", VariableVisibilityType_Enum.ByValue, "{InternalName}_Combo", false)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.ByValue, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[ControlDef("ActionGroupUC", ControlType_Enum.Container, ControlVisibilityType_Enum.ByValue, "ActionGroupUC_{InternalName}", true)]
	[ControlDef("ActionGroupContents", ControlType_Enum.Container, ControlVisibilityType_Enum.ByValue, "ActionGroupContents_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UpdateVisibility", MethodType_Enum.ImplementedByNode, MethodVisibilityType_Enum.ByValue, "'UpdateVisibility_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.ByValue, "{InternalName}_Action", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Event", MethodType_Enum.Standard, MethodVisibilityType_Enum.ByValue, "'E_{InternalName}'", true)]
	[NodeDefinitionAttribute("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ClickEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.ByValue, "&{InternalName}_Combo.Click", true)]
	public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
	{
		public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		// Caption is the header of the user control, and under BasicII it is also the text of the
		// empty-keyed placeholder item in the combo. When Caption is empty, neither the
		// placeholder item nor the please-select case is generated.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return this.GetPropertyValue<string>("Caption"); }
			set { this.SetPropertyValue("Caption", value); }
		}

		// This is the message the generated event code shows when the empty placeholder value is
		// selected. It is used only when Caption is non-empty.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string PleaseSelectItemMessage
		{
			get { return this.GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { this.SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		// The value is stored through the ElementRelativePositionProperty singleton on the node's
		// Attributes, not through GetPropertyValue like the other properties.
		[NodePropertyDefinition(Definition=typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty))]
		public override Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum ElementRelativePosition {
			get
			{
				return (Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum)
					Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		// IsVisibleProperty shows Region only when the parent is an ActionsNode that is not inside
		// a grid.
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Position")]
		[System.ComponentModel.Category("Layout")]
		public Region_Enum Region
		{
			get { return this.GetPropertyValue<Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}
		
		// The choices come from GetValues. IsVisibleProperty shows Position only when the parent
		// is an ActionsNode inside a grid, the opposite case from Region.
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(@"Grid-Associated (Left)")]
		[System.ComponentModel.Category("Layout")]
		public string Position
		{
			get { return this.GetPropertyValue<string>("Position"); }
			set { this.SetPropertyValue("Position", value); }
		}

		// The Position choices are the action regions of the root form's layout object. Under
		// Responsive the choices come from ResponsiveLayoutObject, and otherwise from
		// LayoutObject. Each region name serves as both value and display text. Any other property
		// name gets an empty sequence.
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode webFormPartnode = this.FormDesignerPart.RootElement as WebFormNode;
				if (webFormPartnode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormPartnode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormPartnode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				return from s in layoutObject.AvailableActionsRegions select new ValuesItem(s, s);
			}
			return Enumerable.Empty<ValuesItem>();
		}

		// Only Caption and PleaseSelectItemMessage have defaults, both read from the designer
		// settings. Any other property name throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch ( propertyName )
			{
				case "Caption":
				{
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
					return true;
				}
				case "PleaseSelectItemMessage":
				{
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
					return true;
				}
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// The action id is the node's Name, and ShouldBeGenerated is always true.
		string IWebFormAction.Id
		{
			get
			{
				return Name;
			}
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get
			{
				return true;
			}
		}

		// This is a lazy iterator, so each enumeration creates new Variable objects. Combo is
		// always produced as a VARCHAR with ControlType 0. The bitmap Action variable is added
		// only under a GridColumnsNode, which matches the image column in GetWebForm and the
		// FromImage call in Initialize.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);
			var.Type = eDBType.VARCHAR;
			var.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(var, "Combo");
			if ( this.Parent is GridColumnsNode )
			{
				var = new Variable(varPart);
				var.Type = eDBType.BITMAP;
				yield return new FormVariable(var, "Action");
			}
		}

		// Inside a grid, the combo is emitted as an untitled, fixed-width column. Outside a grid,
		// it is a plain variable. The image that fires Event is added only when
		// ExecuteComboActionOnClick is off; when it is on, GetMethod generates ClickEvent on the
		// combo instead.
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder result = new StringBuilder();
			if ( this.Parent is GridColumnsNode )
			{
				Dictionary<string, object> columnParameters = new Dictionary<string, object>();
				columnParameters["ColTitleExpression"] = string.Empty;
				columnParameters["ColAutoResize"] = false;
				// The column width comes from ComboSelectorWidth, while the image column below
				// uses ComboSelectorImageWidth and its own tooltip.
				columnParameters["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Combo"), string.Empty, string.Empty, true, null, columnParameters));
				if ( !this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick )
				{
					Dictionary<string, object> parameters = new Dictionary<string, object>();
					parameters["ColTitleExpression"] = string.Empty;
					parameters["ColAutoResize"] = false;
					parameters["eventGX"] = this.GetEventNameFromId("Event");
					parameters["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					parameters["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					result.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, string.Empty, true, null, parameters));
				}
			}
			else
			{
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Combo"), String.Empty, null));
				if ( !this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick )
				{
					Dictionary<string, object> parameters = new Dictionary<string, object>();
					// The alt parameter is added only when the tooltip is non-empty, so an empty
					// tooltip produces no alt entry.
					if ( !string.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip) )
					{
						parameters.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}
					result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", 
						this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), this.GetEventNameFromId("Event"), 
						this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, parameters));
				}
			}
			return result.ToString();
		}

		// Inside grid columns, the output is each child's own grid markup. Elsewhere, the children
		// are wrapped in the action group user control.
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if ( this.Parent is GridColumnsNode )
			{
				return GetAbstractWebFormInGrid();
			}
			return GetAbstractWebFormOutsideGrid();
		}

		// The user control gets Caption as HeaderCaption and one row and cell per ActionNode
		// child, with a button bound to that child's Event, in child order. Children that are not
		// ActionNodes are skipped. The Begin and End calls must stay paired: BeginUserControl with
		// EndUserControl, and BeginResponsiveTableForUserControlSlot with EndTable.
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder result = new StringBuilder();
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("HeaderCaption", Caption);
			result.Append(WebLayoutHelper.BeginUserControl(this.Model, this.GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", parameters));
			result.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(this.GetControlNameFromId("ActionGroupContents"), "Contents"));
			using ( IEnumerator<ActionNode> childrenIterator = this.GetChildrenByType<ActionNode>().GetEnumerator() )
			{
				while ( childrenIterator.MoveNext() )
				{
					ActionNode child = childrenIterator.Current;
					result.Append(WebLayout.BeginTableRow());
					result.Append(WebLayout.BeginTableCell());
					result.Append(WebLayout.Button(child.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", child.Caption, child.GetEventNameFromId("Event")));
					result.Append(WebLayout.EndTableCell());
					result.Append(WebLayout.EndTableRow());
				}
			}
			result.Append(WebLayoutHelper.EndTable());
			result.Append(WebLayoutHelper.EndUserControl());
			return result.ToString();
		}

			// The children's GenerateActionInGrid output is concatenated with no wrapping
			// container around the group.
			private string GetAbstractWebFormInGrid()
			{
				StringBuilder result = new StringBuilder();
				using ( IEnumerator<ActionNode> childrenIterator = this.GetChildrenByType<ActionNode>().GetEnumerator() )
				{
					while ( childrenIterator.MoveNext() )
					{
						ActionNode child = childrenIterator.Current;
						result.Append(child.GenerateActionInGrid());
					}
				}
				return result.ToString();
			}

			// Header initialization is forwarded to the children only under Responsive; other
			// generators emit nothing.
			internal void AppendColumnHeaderInitialization(StringBuilder sb)
			{
				if ( (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive )
				{
					using ( IEnumerator<ActionNode> childrenIterator = this.GetChildrenByType<ActionNode>().GetEnumerator() )
					{
						while ( childrenIterator.MoveNext() )
						{
							childrenIterator.Current.AppendColumnHeaderInitialization(sb);
						}
					}
				}
			}

			// Under BasicII, a single ColumnClass assignment on the Combo variable covers the
			// whole group, and the children are not visited. For example, rowClass "Odd" emits
			// ColumnClass = "Odd", and a null or empty rowClass emits an empty string. Other
			// generators delegate to each child.
			internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
			{
				if ( (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BasicII )
				{
					if ( string.IsNullOrEmpty(rowClass) )
					{
						sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Combo"), ".ColumnClass = \"\""));
					}
					else
					{
						sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Combo"), ".ColumnClass = \"", rowClass, "\""));
					}
					return;
				}
				using ( IEnumerator<ActionNode> childrenIterator = this.GetChildrenByType<ActionNode>().GetEnumerator() )
				{
					while ( childrenIterator.MoveNext() )
					{
						childrenIterator.Current.AppendConditionalCellClassCode(sb, rowClass);
					}
				}
			}

		// The body is generated only under Responsive and only when no ancestor is a
		// GridColumnsNode. For children whose controls are A and B, the condition reads "If
		// A.Visible = True or B.Visible = True".
		[BaseDesignerNodeMethodImplementer("UpdateVisibility")]
		public string GenerateUpdateVisibilitySubroutineCode()
		{
			if ( (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive && !this.IsInsideParentType<GridColumnsNode>() )
			{
				StringBuilder code = new StringBuilder();
				// The group user control is visible when any child button is visible. With no
				// ActionNode children the emitted condition is False, so the group is hidden.
				code.AppendLine("If " + string.Join(" or ", 
					this.GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True").DefaultIfEmpty("False")));

				code.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = True");
				code.AppendLine("Else");
				code.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
				code.AppendLine("EndIf");

				return code.ToString();
			}
			// Null means no subroutine body, both for non-Responsive generators and for groups
			// inside a grid.
			return null;
		}

		// The checks run in this order. Ids other than Event and ClickEvent throw. Responsive
		// returns null. A parent ActionsNode that handles invocation returns null. Of the two ids,
		// only one produces code: ClickEvent when ExecuteComboActionOnClick is on, and Event when
		// it is off.
		public override string GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			string methodInternalName = method.InternalId;
			if (methodInternalName != "Event" && methodInternalName != "ClickEvent")
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
			}

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Responsive)
			{
				return null;
			}

			WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

			if (this.Parent is ActionsNode &&
				((ActionsNode)this.Parent).HandlesActionInvocation)
			{
				return null;
			}
			if ((methodInternalName == "ClickEvent") && !settings.ExecuteComboActionOnClick)
			{
				return null;
			}
			if ((methodInternalName != "ClickEvent") && settings.ExecuteComboActionOnClick)
			{
				return null;
			}

			StringBuilder result = new StringBuilder();
			// With no ActionNode children, the result is an empty string rather than null.
			if ( System.Linq.Enumerable.Any<ActionNode>(this.GetChildrenByType<ActionNode>()))
			{
				result.AppendLine("Do Case");
				// The empty-value case comes first so that selecting the placeholder shows the
				// message. It exists only when Caption is non-empty, which matches
				// AppendClearComboContentsCode adding the empty-keyed item only in that case.
				if (!string.IsNullOrEmpty(Caption))
				{
					result.AppendLine("Case &"+this.GetVariableNameFromId("Combo")+" = !''");
					result.AppendLine("msg(!'"+PleaseSelectItemMessage+"')");
				}
				foreach (ActionNode child in this.GetChildrenByType<ActionNode>())
				{
					// Each case compares the combo value with the child's InternalName. Initialize
					// uses the same key in AddItem, so the two must stay in step.
					result.AppendLine("Case &"+this.GetVariableNameFromId("Combo")+" = !'"+child.InternalName+"'");
					result.AppendLine(child.GenerateMainMethodContentForAction());
				}
				result.AppendLine("EndCase");
				// After dispatch, the combo is reset to the empty value, which is the placeholder
				// item's key when Caption is set.
				result.AppendLine("&"+this.GetVariableNameFromId("Combo")+".SetEmpty()");
			}
			return result.ToString();
		}

		// No parameters are declared for the generated methods, and user-edited parameters are not
		// kept.
		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}

		// The name comes from the Table_ComboActionNoSkipContainer control declared on the class.
		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		// The owning grid is found in three ways: the node is directly under grid columns, or it
		// is nested in another ActionGroupNode that is under grid columns, or it has any
		// FreeStyleSection ancestor. Otherwise the result is null.
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if ( this.Parent is GridColumnsNode )
				{
					return this.GetParent<BaseGridNode>();
				}
				if ( this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode )
				{
					return this.GetParent<BaseGridNode>();
				}
				FreeStyleSectionNode fromFreeStyle = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if ( null != fromFreeStyle )
				{
					return fromFreeStyle.GetParent<BaseGridNode>();
				}
				return null;
			}
		}

		// Only children whose security load code is non-null are counted. Each one appends its
		// load code and an If block that checks the activity list item at the current index, which
		// then advances by one. Example: with beforeIndex 3 and two of three children
		// contributing, the checks use items 3 and 4, afterIndex becomes 5, and the method returns
		// true. If no child contributes, the outputs are empty and the method returns false.
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder securitySDTLoad = new StringBuilder();
			StringBuilder builder = new StringBuilder();
			afterIndex = beforeIndex;
			using ( IEnumerator<ActionNode> childrenIterator = this.GetChildrenByType<ActionNode>().GetEnumerator() )
			{
				while ( childrenIterator.MoveNext() )
				{
					ActionNode child = childrenIterator.Current;
					string loadActionSDT = child.GenerateSecuritySDTLoadCode();
					if ( loadActionSDT != null )
					{
						securitySDTLoad.Append(loadActionSDT);
						builder.AppendLine(String.Format("If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex));
						child.HideAction(builder);
						builder.AppendLine("EndIf");
						afterIndex = afterIndex + 1;
					}
				}
			}
			loadSDT = securitySDTLoad.ToString();
			checkPermission = builder.ToString();
			return !(afterIndex == beforeIndex);
		}

		// For Refresh and Load, the event must match where the group is initialized. Groups inside
		// grid columns or a free-style section need Load, and all others need Refresh; a mismatch
		// throws.
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if ( event_type == Event_Type.Refresh || event_type == Event_Type.Load )
			{
				if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
				}
				if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
				}
				// When the parent ActionsNode handles initialization, or the parent ActionsNode
				// belongs to a grid, this node emits nothing.
				if ( this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				{
					return string.Empty;
				}
				if ( this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode )
				{
					return string.Empty;
				}
				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
				// Combo contents are generated only under BasicII. Other generators return an
				// empty string for Refresh and Load.
				if ( webFormNode.WebFormGenerator == WebFormGenerators_Enum.BasicII )
				{
					StringBuilder initialization = new StringBuilder();
					if ( event_type == Event_Type.Load )
					{
						// The action image is assigned only at Load and only in grid columns,
						// where the bitmap Action variable exists.
						if ( this.Parent is GridColumnsNode )
						{
							initialization.AppendLine("&" + this.GetVariableNameFromId("Action") + ".FromImage(" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
						}
					}
					// The combo is cleared and the placeholder re-added before the items are added
					// in child order, so repeated runs do not duplicate entries.
					this.AppendClearComboContentsCode(tabs, initialization);
					foreach (ActionNode child in this.Children.OfType<ActionNode>())
					{
						initialization.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'" + child.InternalName + "', !'" + child.Caption + "')");
					}
					// The flag starts true and flips to false on the first child that yields code.
					// The activity list is therefore created at most once and only when some child
					// has security code. SELDAZOIsAuthorizedActivityList is called only in that
					// case, before the buffered permission checks are appended.
					bool hasAddedActionListInitialization = true;
					int itemIndex = 1;
					StringBuilder originalCode = new StringBuilder();
					// Each child that yields code is called twice with the same index: first with
					// LoadSDT, then with CheckSecurity. The index then increments, so contributing
					// children get contiguous indexes starting at 1. For children C1 (no code), C2
					// and C3, C2 uses 1 and C3 uses 2.
					foreach ( IInitialize initialize in this.Children.OfType<IInitialize>() )
					{
						string code = initialize.Initialize(tabs, Event_Type.Refresh, "LoadSDT", itemIndex);
						if ( !String.IsNullOrEmpty(code) )
						{
							if ( hasAddedActionListInitialization )
							{
								hasAddedActionListInitialization = false;
								initialization.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + " = new SELDAZOActivityList()");
							}
							initialization.AppendLine(code);
							originalCode.AppendLine(initialize.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", itemIndex++));
						}
					}
					if ( !hasAddedActionListInitialization )
					{
						initialization.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
						initialization.Append(originalCode);
					}
					// After the security checks, an action with non-empty condition text has its
					// item removed from the combo when the condition is false.
					foreach ( ActionNode action in this.Children.OfType<ActionNode>() )
					{
						if (!string.IsNullOrEmpty(action.GetConditionText()))
						{
							initialization.AppendLine ("If not (" + action.GetConditionText () + ")");
							initialization.AppendLine ("&" + this.GetVariableNameFromId ("Combo") + ".RemoveItem(!'" + action.InternalName + "')");
							initialization.AppendLine ("EndIf");
						}
					}
					return initialization.ToString();
				}
				return string.Empty;
			}
			// For Active, code is produced only under Responsive outside grid columns. It sets the
			// header caption and makes each child button visible, so UpdateVisibility starts from
			// all buttons shown.
			if ( event_type == Event_Type.Active )
			{
				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
				if ( webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive )
				{
					StringBuilder visibility = new StringBuilder();
					if (!(this.IsInsideParentType<GridColumnsNode>()))
					{
						visibility.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");
						foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
						{
							visibility.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
						}
					}
					return visibility.ToString();
				}
				return string.Empty;
			}
			// Any other event type throws.
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}

		// The column class depends on the group's 1-based position among the ActionGroupNode
		// siblings under the same parent.
		internal string GetGridActionColumnClass()
		{
			return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(this.GetActionGroupPositionInGrid());
		}

		private int GetActionGroupPositionInGrid()
		{
			// Adding 1 to IndexOf makes the position 1-based. For example, the second action group
			// under the same parent gets position 2.
			return this.Parent.GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
		}
		
		// This applies only under BasicII. It clears the combo and, when Caption is set, adds an
		// item with an empty key showing Caption. When AddStartEndCaptionInComboActions is on,
		// that text is wrapped in the start and end caption symbols.
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			if ( (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BasicII )
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");
				if (!string.IsNullOrEmpty(Caption))
				{
					if ( this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions )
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
		
		// Under an ActionsNode exactly one of Region or Position is visible, depending on whether
		// the grandparent is a BaseGridNode. Under any other parent neither is visible. All other
		// properties are always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if ( propertyName == "Region" )
			{
				if ( this.Parent is ActionsNode )
				{
					return !(this.Parent.Parent is BaseGridNode);
				}
				return false;
			}
			else if ( propertyName == "Position" )
			{
				if ( this.Parent is ActionsNode )
				{
					return this.Parent.Parent is BaseGridNode;
				}
				return false;
			}
			return true;
		}

		// This method only adds a possible warning through the property definition and always
		// returns true, so this node never fails validation here.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}

		// Returns true when any ancestor is a GridColumnsNode or a FreeStyleSectionNode.
		// Initialize uses this to decide between Load and Refresh.
		internal bool IsInitializedInLoadEvent ()
		{
			return this.IsInsideParentType<GridColumnsNode>() ||
			this.IsInsideParentType<FreeStyleSectionNode>();
		}

		// Under Responsive, the condition reads the user control's visibility, which
		// UpdateVisibility maintains. Otherwise it tests whether the combo holds any items.
		public string GetVisibilityCheckCondition()
		{
			var webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			if ( webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive )
			{
				return this.GetControlNameFromId("ActionGroupUC") + ".Visible = True";
			}
			else
			{
				return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
			}
		}

		// Returns true if any ActionNode child has conditional visibility.
		public bool HasConditionalVisibility()
		{
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

		#region IStandardGridActionGroupColumn Members

		public override int GetHelpPageId()
		{
			return 19954;
		}

		public string GetCaption()
		{
			return this.Caption;
		}
		
		// Every child is cast lazily, so a child that does not implement the member interface
		// causes an InvalidCastException only when the sequence is enumerated.
		public IEnumerable<Jalnora.SELDAZO.Common.IStandardGridActionGroupMember> GetMemberActions()
		{
			return this.Children.Cast<Jalnora.SELDAZO.Common.IStandardGridActionGroupMember>();
		}

		#endregion
	}
}
