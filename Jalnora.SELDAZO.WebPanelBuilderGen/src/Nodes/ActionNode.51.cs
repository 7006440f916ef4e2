/*
 * Turns an action node into form markup and into lines of generated code for its column classes
 * and visibility. GetWebForm builds the classic markup through the WebForm helpers.
 * GetAbstractWebForm sends the work to GenerateActionInGrid or GenerateActionOutsideGrid, which
 * use WebLayoutHelper and add responsive classes. In both paths the parent decides the shape: a
 * combo parent gives no markup, a GridColumnsNode parent gives a grid variable column, and any
 * other parent gives a standalone button, image or text control. Text actions, and image actions
 * inside a grid, are variables named "&" plus the "Action" id; other actions are controls named
 * from "ActionControl".
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Genexus.Common.Helpers;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

	public partial class ActionNode
	{	
		/// <summary>Gets the caption of the node used by the Object Designer tree.</summary>
		/// <value>A string with the caption of the node used by the Object Designer tree.</value>
		public override string InternalCaption
		{ 
			get
			{ 
				// When the internal name is null or empty, the caption inherited from the base
				// class is shown instead, so the tree never shows a blank label because no name
				// has been set.
				return string.IsNullOrEmpty((string)base.InternalName) ? (string)base.InternalCaption : (string)base.InternalName;
			}
		}
		
		
		/// <summary>Gets the WebForm definition of this action.</summary>
		/// <param name="webFormPart">The WebForm part being generated.</param>
		/// <returns>The WebForm code that defines this node.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder _code = new StringBuilder();
			// A combo parent is checked first, so an action inside a combo returns an empty string
			// whatever its type.
			if (this.Parent is ComboNode)
			{
				return string.Empty;
			}

			if (this.Parent is GridColumnsNode)
			{
				ActionTypeEnum _type = this.Type;

				// This dictionary is new for each call, so the keys set with the indexer below
				// cannot collide with earlier values.
				Dictionary<string, object> parms = new Dictionary<string, object>();
				switch (_type)
				{
					case ActionTypeEnum.Image:
						// ImageColumnWidth is unsigned, so this test only tells zero from a set
						// width: 0 leaves the column auto-sizing, and a width of 40 gives
						// ColAutoResize false and ColWidth 40.
						if (this.ImageColumnWidth > 0)
						{
							parms["ColAutoResize"] = false;
							parms["ColWidth"] = this.ImageColumnWidth;
						}
						parms["eventGX"] = this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebEvent_Enum.Client ? this.GetEventNameFromId("Event") : "Enter";
						parms["ReturnOnClick"] = this.ReturnOnClick;
						// A null AlternateText adds no alt entry, but an empty string is still
						// added as an empty alt.
						if (this.AlternateText != null)
						{
							parms.Add("alt", this.AlternateText);
						}
						// Image and text columns are both emitted as a grid variable named from
						// the "Action" id; they differ only in the parameters passed.
						_code.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, parms));
						break;
					case ActionTypeEnum.Text:
						parms["eventGX"] = this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebEvent_Enum.Client ? this.GetEventNameFromId("Event") : "Enter";
						// Only the text column is marked read-only here; the image column does not
						// set this key.
						parms["ColReadOnly"] = true;
						parms["ReturnOnClick"] = this.ReturnOnClick;
						_code.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, parms));
						break;
					case ActionTypeEnum.Button:
						// A button cannot be a grid column; IsValid in the properties file rejects
						// the Button type under a GridColumnsNode for the same reason.
						throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
					default:
						// Any other type leaves the builder empty, so the method returns an empty
						// string.
						break;
				}
			}
			else
			{
				string _theme;
				KBObjectReference _imgRef = null;
				Jalnora.Genexus.Common.Objects.Image _img = null;
				string _repeater = string.Empty;
				Dictionary<string, object> parms = new Dictionary<string, object>();
				ActionTypeEnum _type = this.Type;
				switch (_type)
				{
					case ActionTypeEnum.Button:
						_theme = this.Theme.ToString();
						parms.Add("title", this.Tooltip);
						_code.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), _theme, this.Caption, this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebEvent_Enum.Client ? this.GetEventNameFromId("Event") : "Enter", parms));
						break;
					case ActionTypeEnum.Image:
						_theme = this.Theme.ToString();
						_imgRef = this.Image;
						// A null image reference, or a resolved object that is not an Image,
						// leaves the repeater as an empty string; otherwise the image key's string
						// form is passed on.
						_img = _imgRef?.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						if (_img != null)
						{
							_repeater = _img.Key.ToString();
						}
						if (this.AlternateText != null)
						{
							parms.Add("alt", this.AlternateText);
						}
						_code.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), _theme, _repeater, this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebEvent_Enum.Client ? this.GetEventNameFromId("Event") : "Enter", this.Tooltip, parms));
						break;
					case ActionTypeEnum.Text:
						// Unlike the button and image branches, the text branch maps a null Theme
						// to an empty class string.
						_theme = this.Theme == null ? string.Empty : this.Theme.ToString();
						parms.Add("eventGX", this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebEvent_Enum.Client ? this.GetEventNameFromId("Event") : "Enter");
						parms.Add("ReadOnly", true);
						parms.Add("title", this.Tooltip);
						// A text action outside a grid becomes a read-only variable whose click
						// raises the chosen event, with the tooltip sent as its title.
						_code.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), _theme, null, parms));
						break;
				}
			}

			// The builder holds at most one appended definition, or nothing when no case matched.
			return _code.ToString();
		}


		/// <summary>Private Generation method.</summary>
		/// <returns>The WebForm definition as a string.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionInGrid()
		{
			// Builds the same grid column as the grid branch of GetWebForm and also sets
			// ColVisible and a space-separated responsive ColumnClass; for example, classes "a"
			// and "b" give "a b".
			List<string> responsiveClasses;
			StringBuilder _code = new StringBuilder();
			Dictionary<string, object> parms = new Dictionary<string, object>();
			ActionTypeEnum _type = this.Type;

			switch (_type)
			{
				case ActionTypeEnum.Text:
					parms["eventGX"] = this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebEvent_Enum.Client ? this.GetEventNameFromId("Event") : "Enter";
					parms["ColReadOnly"] = true;
					parms["ReturnOnClick"] = this.ReturnOnClick;
					parms["ColVisible"] = this.Visible;
					responsiveClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
					parms["ColumnClass"] = string.Join(" ", responsiveClasses.ToArray());
					// The empty string and null arguments match the ones the image branch passes,
					// so both types differ only in their parameter sets.
					_code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, parms));
					break;
				case ActionTypeEnum.Image:
					if (this.ImageColumnWidth > 0)
					{
						parms["ColAutoResize"] = false;
						parms["ColWidth"] = this.ImageColumnWidth;
					}
					parms["eventGX"] = this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebEvent_Enum.Client ? this.GetEventNameFromId("Event") : "Enter";
					parms["ReturnOnClick"] = this.ReturnOnClick;
					responsiveClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
					parms["ColumnClass"] = string.Join(" ", responsiveClasses.ToArray());
					if (this.AlternateText != null)
					{
						parms.Add("alt", this.AlternateText);
					}
					_code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, parms));
					break;
				case ActionTypeEnum.Button:
					// A button is rejected here just as in GetWebForm, so both generators fail the
					// same way for this type.
					throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
				default:
					// Other types give an empty string, while GenerateActionOutsideGrid gives null
					// in the same case.
					break;
			}

			return _code.ToString();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionOutsideGrid()
		{
			// Each known type returns straight from its case; only an unmatched type reaches the
			// null return at the end.
			ActionTypeEnum _type = this.Type;
			string _theme;
			string _tip = this.Tooltip;

			string _repeater;
			KBObjectReference _imgRef;
			Jalnora.Genexus.Common.Objects.Image _img;
			Dictionary<string, object> parms;

			switch (_type)
			{
				case ActionTypeEnum.Text:
					if (this.Theme != null)
					{
						_theme = this.Theme.ToString();
					}
					else
					{
						_theme = string.Empty;
					}
					// A space and the responsive class are appended to the theme, so with a null
					// Theme the result starts with a space followed by the responsive class.
					_theme += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
					Dictionary<string, object> col_parms = new Dictionary<string, object>();
					col_parms.Add("eventGX", this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebEvent_Enum.Client ? this.GetEventNameFromId("Event") : "Enter");
					col_parms.Add("ReadOnly", true);
					col_parms.Add("title", _tip);
					// The indexer is used here, after the Add calls, so it would overwrite a value
					// rather than throw if the key were already present.
					col_parms["labelPosition"] = "None";
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("Action"), _theme, "", null, col_parms);
				case ActionTypeEnum.Image:
					_theme = this.Theme.ToString();
					_theme += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

					_imgRef = this.Image;
					_img = _imgRef?.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					// A missing or non-Image reference gives an empty repeater, the same as in
					// GetWebForm.
					_repeater = _img != null ? _img.Key.ToString() : string.Empty;
					parms = new Dictionary<string, object>();
					// Server events are routed through the Enter event; only client events
					// use the action's own event name.
					parms.Add("eventGX", this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebEvent_Enum.Client ? this.GetEventNameFromId("Event") : "Enter");
					parms.Add("title", _tip);
					if (this.AlternateText != null)
					{
						parms.Add("alt", this.AlternateText);
					}
					// This Image helper takes no separate tooltip argument, so the tooltip travels
					// only as the "title" parameter.
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), _theme, _repeater, parms);
				case ActionTypeEnum.Button:
					_theme = this.Theme.ToString();
					_theme += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
					parms = new Dictionary<string, object>();
					parms.Add("title", _tip);
					// The button gets its theme plus the responsive button class, its caption, and
					// the same client-or-Enter event choice as the other branches.
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("ActionControl"), _theme, this.Caption, this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.WebEvent_Enum.Client ? this.GetEventNameFromId("Event") : "Enter", parms);
				default:
					break;

			}
			// Null is returned only for a type that none of the cases above matched.
			return null;
		}
		/// <summary>
		/// Generates the action as real time web code.
		/// </summary>
		/// <param name="webFormPart">The <see cref="WebFormPart" />.</param>
		/// <returns>A String with the response.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Where GetWebForm quietly returns an empty string for a combo parent, the abstract
			// generator throws, so callers must leave combo actions out before calling this
			// method.
			if (this.Parent is ComboNode)
			{
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			else if (this.Parent is GridColumnsNode)
			{
				return GenerateActionInGrid();
			}
			return GenerateActionOutsideGrid();
		}


		/// <summary>Appends an initialization line for the column header class of this action's column.</summary>
		/// <param name="sb">A <see cref="StringBuilder"/> instance where the line will be appended.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{

			// Writes one generated-code line assigning the column header class. Classes are only
			// added when the root form uses the responsive design generator; otherwise the list
			// stays empty and the line ends right after the equals sign.
			string actionName = "&" + this.GetVariableNameFromId("Action");
			string columnClasses;
			List<string> classList = new List<string>();
			// The root element must be a WebFormNode; any other root makes the cast null and this
			// member access throws.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.ResponsiveDesign)
			{
				classList = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			// Each class is prefixed with "ThemeClass:" and the classes are joined with a quoted
			// space concatenation. For example, classes c1 and c2 give: ThemeClass:c1 + !" " +
			// ThemeClass:c2.
			columnClasses = string.Join(" + !\" \" + ", classList.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(actionName + ".ColumnHeaderClass = " + columnClasses);
		}



		/// <summary>Appends an initialization line for the cell class of this action's column.</summary>
		/// <param name="sb">A <see cref="StringBuilder"/> instance where the line will be appended.</param>
		/// <param name="rowClass">An additional row class to include, if any.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// Works like AppendColumnHeaderInitialization but targets ColumnClass and adds
			// rowClass as the last class. For example, a form that does not use the responsive
			// design generator, called with rowClass "Odd", appends: &name.ColumnClass =
			// ThemeClass:Odd.
			string actionName = "&" + this.GetVariableNameFromId("Action");

			string cellClasses;
			List<string> classList = new List<string>();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.ResponsiveDesign)
			{
				classList = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			// A null or empty rowClass is skipped, so no empty "ThemeClass:" entry is produced.
			if (!string.IsNullOrEmpty(rowClass))
			{
				classList.Add(rowClass);
			}
			cellClasses = string.Join(" + !\" \" + ", classList.Select(s => "ThemeClass:" + s).ToArray());
			
			sb.AppendLine(actionName + ".ColumnClass = " + cellClasses);
		}

		/// <summary>Returns the visibility check condition code for the action</summary>
		/// <returns>The string containing the check for visibility condition</returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum type = this.Type;
			// Buttons and images are checked through their control name, and text actions through
			// their "&" variable.
			switch (type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return $"{this.GetControlNameFromId("ActionControl")}.Visible = True";
				case ActionTypeEnum.Text:
					return $"&{this.GetVariableNameFromId("Action")}.Visible = True";
			}
			// Any other type throws NotImplementedException with a message formatted with the
			// node's internal name.
			throw new NotImplementedException(string.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		/// <summary>Returns a value which indicates if the node should be displayed only if it is available</summary>
		/// <returns>True if the visibility of the action depends on a condition, false otherwise.</returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			// The checks run in order and the first match decides. A non-empty condition returns
			// true, then enabled security returns true, then an effective row selection of None
			// returns false, and only otherwise is ShowActionOnlyIfAvailable returned. Condition
			// data that is not a string counts as empty.
			string conditionValue = this.Condition?.Data as string;
			if (!string.IsNullOrEmpty(conditionValue))
			{
				return true;
			}
			if (this.HasSecurityEnabled)
			{
				return true;
			}
			if (this.EffectiveRowSelection() == RowSelection_Enum.None)
			{
				return false;
			}

			return this.ShowActionOnlyIfAvailable;
		}

		/// <summary>Private property for obtaining the control name</summary>
		internal override string ControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The name follows the same rule as the markup: text actions are variables,
				// buttons are controls, and images are variables only inside grid columns.
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						return this.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return "&" + this.GetVariableNameFromId("Action");
					case ActionTypeEnum.Image:
						if (this.Parent is GridColumnsNode)
						{
							return "&" + this.GetVariableNameFromId("Action");
						}
						return this.GetControlNameFromId("ActionControl");
				}
				// Any other type throws, with the type included in the formatted message.
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

		/// <summary>
		/// Returns the id of the variable or control to retrieve the visible status.
		/// </summary>
		internal override string VariableInternalId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// This id is the same one passed to GetVariableNameFromId("Action") throughout
				// this class, so the visibility lookup finds the same variable.
				return "Action";
			}
		}

		public override bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// An action counts as a combo action only when its direct parent is a ComboNode.
				return this.Parent is ComboNode;
			}
		}

		public Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode GetGridIfIsInRowGridAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// An action that is a grid column, directly or through a combo inside grid
				// columns, returns its nearest BaseGridNode ancestor. Any other action is looked
				// up through an enclosing FreeStyleSection, and null is returned when there is
				// none.
				if (!(this.Parent is GridColumnsNode) && !(this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
				{
					//Action inside a footer or header
					FreeStyleSectionNode _rowOrHeaderOrFooter = this.SelectSingleElement("ancestor::FreeStyleSection") as FreeStyleSectionNode;
					if (_rowOrHeaderOrFooter != null)
					{
						return _rowOrHeaderOrFooter.GetParent<BaseGridNode>();
					}
					return null;
				}
				return this.GetParent<BaseGridNode>();
			}
		}


		/// <summary>Gets the name of the table container associated with this object (in case the object represents a webcomponent/control that supports visibility)</summary>
		/// <returns>The control name.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTableContainerControlName()
		{
			// "ContainerTable" is the id declared by the ControlDef attribute on this class, which
			// names the table from the node's internal name.
			return this.GetControlNameFromId("ContainerTable");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Returns a fixed help page identifier whatever the node's state.
			return 19952;
		}



	}
}
