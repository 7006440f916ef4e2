/*
 * Builds the text of the main routine for a standalone action in a generated web panel:
 * GenerateMainMethodContentForAction appends lines of the target language (If/Else/EndIf, Do, msg)
 * to a StringBuilder and returns the result. The shape of that text depends on
 * NeedSetRowPositionSubrutine, on whether the node sits inside a BaseGridNode, on the effective
 * row selection and on the Confirm type. Variable and routine names come from
 * GetParameterizedProperty or GetMethodCall on the enclosing form, the grid or this node. The
 * class attributes declare events, subroutines, a menu item control and an action variable, each
 * named from an {InternalName} template. The IMethodsGenerator members return fixed values.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]

	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'")]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]

	[ControlDef("ActionControl", ControlType_Enum.MenuItem, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]

	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]

	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator
	{
		#region Main Subroutine

		/// <summary>
		/// Emits lines that each begin with "\r\n", so the result starts with a line break, and it
		/// is empty when no branch appends anything.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder output = new StringBuilder();

			// Takes the first ascendant returned for WorkWithNode and casts it to WebFormNode. The
			// later GetParameterizedProperty calls are made on it through INodeWithParameterized,
			// so the action is expected to sit under such a form.
			WebFormNode rootForm = this.GetAscendantsOfType(typeof(WorkWithNode)).FirstOrDefault() as WebFormNode;

			//if visible=true var cannot work in OnLoad event, so it will set a flag
			if (NeedSetRowPositionSubrutine)
			{
				output.Append(String.Format("\r\nIf &{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("Reload")));
				output.Append(String.Format("\r\n\t{0}.Visible=True", (rootForm as INodeWithParameterized).GetParameterizedProperty("TableConditionalConfirm")));
				output.Append(String.Format("\r\n\t&{0} = False", (rootForm as INodeWithParameterized).GetParameterizedProperty("Reload")));
				output.Append("\r\nEndIf");
			}

			// Row-related code is generated only when a BaseGridNode encloses the action.
			// Otherwise the simpler branch further down handles it.
			if (IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();

				#region variables declaration

				bool InsideGridColumnsNode = false;
				BaseGridNode.GridType_Enum gridType = grid.GridType;

				BaseGridNode gridOfTheActivity = grid;
				BaseGridNode.GridType_Enum gridOfTheActivityType = gridType;
				#endregion



				// The local InsideGridColumnsNode copies the property of the same name. Both
				// gridOfTheActivity and grid come from GetParent<BaseGridNode>, so the post-event
				// reset targets the enclosing grid.
				if (this.InsideGridColumnsNode)
				{
					InsideGridColumnsNode = true;
					gridOfTheActivity = this.GetParent<BaseGridNode>();
					gridOfTheActivityType = gridType;
				}

				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					output.Append(String.Format("\r\nIf &{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("ConfirmationRequired")));
				}

                if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
					// Grids of type WithoutBaseTable are reset by clearing their Reload variable.
					// Every other grid type gets a ResetMultirowIterator call instead.
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						output.Append(String.Format("\r\n\t&{0} = False", grid.GetParameterizedProperty("Reload")));
					else
						output.Append(String.Format("\r\n{0}", grid.GetMethodCall("ResetMultirowIterator")));

					// With no selected rows, the generated code shows ErrorNoSelectLineMessage.
					// The message is placed unescaped between double quotes in msg(...).
					output.Append(String.Format("\r\n\tIf &{0} = 0", grid.GetParameterizedProperty("SelectedRows")));
					output.Append(String.Format("\r\n\t\tmsg(\"{0}\")", ErrorNoSelectLineMessage));

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						output.Append(String.Format("\r\n\tElse"));
						output.Append(String.Format("\r\n\t\tIf &{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("ConfirmationRequired")));
					}
					else
                    {
						output.Append(String.Format("\r\n\tElse"));						
                    }

					// The builder is handed to DoUserEvent so the user's event code lands inside
					// the Else branch for selected rows.
					DoUserEvent(output);
					if (NeedSetRowPositionSubrutine)
					{
						// Sets Reload so the flagged block emitted at the top of the routine shows
						// TableConditionalConfirm on the next pass.
						output.Append(String.Format("\r\n\t\t&{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("Reload")));
					}					

					if (InsideGridColumnsNode)
					{
						if (gridOfTheActivityType == BaseGridNode.GridType_Enum.WithoutBaseTable)
							output.Append(String.Format("\r\n\t\t&{0} = False", gridOfTheActivity.GetParameterizedProperty("Reload")));
						else
							output.Append(String.Format("\r\n\t\t{0}", gridOfTheActivity.GetMethodCall("ResetMultirowIterator")));
					}

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						output.Append(String.Format("\r\n\t\t{0}.Visible=True", (rootForm as INodeWithParameterized).GetParameterizedProperty("TableConditionalConfirm")));
						output.Append(String.Format("\r\n\tEndIf"));
					}
					else
					{
						output.Append(String.Format("\r\n\tEndIf"));
					}
				}
				else
                {									
					// For a row selection other than Single, the grid is reset and the selection
					// is checked the same way. The event then runs only after the RequiredConfirm
					// subroutine and a ConfirmationRequired check.
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						output.Append(String.Format("\r\n\t&{0} = False", grid.GetParameterizedProperty("Reload")));
					else
						output.Append(String.Format("\r\n{0}", grid.GetMethodCall("ResetMultirowIterator")));

					output.Append(String.Format("\r\n\tIf &{0} = 0", grid.GetParameterizedProperty("SelectedRows")));
					output.Append(String.Format("\r\n\t\tmsg(\"{0}\")", ErrorNoSelectLineMessage));

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						output.Append(String.Format("\r\n\tElse"));
						output.Append(String.Format("\r\n\t\tIf &{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("ConfirmationRequired")));
					}
					else
                    {
						output.Append(String.Format("\r\n\tElse"));						
                    }

					// The subroutine name here comes from this node's own RequiredConfirm
					// parameterized property, not from the form.
					output.Append(String.Format("\r\n\t\tDo {0}", (this as INodeWithParameterized).GetParameterizedProperty("RequiredConfirm")));
					output.Append(String.Format("\r\n\t\tIf &{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("ConfirmationRequired")));

					DoUserEvent(output);

					if (NeedSetRowPositionSubrutine)
					{
						output.Append(String.Format("\r\n\t\t\t&{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("Reload")));
					}
					
					output.Append(String.Format("\r\n\t\tEndIf"));

					if (InsideGridColumnsNode)
					{
						// For actions inside grid columns, FillRowSelectionCode receives the grid
						// and RowSelectionScope and appends to the same builder. The grid reset
						// follows it.
						FillRowSelectionCode(output, gridOfTheActivity, this.RowSelectionScope);

						if (gridOfTheActivityType == BaseGridNode.GridType_Enum.WithoutBaseTable)
							output.Append(String.Format("\r\n\t\t\t&{0} = False", gridOfTheActivity.GetParameterizedProperty("Reload")));
						else
							output.Append(String.Format("\r\n\t\t\t{0}", gridOfTheActivity.GetMethodCall("ResetMultirowIterator")));
					}

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						output.Append(String.Format("\r\n\t\t\t{0}.Visible=True", (rootForm as INodeWithParameterized).GetParameterizedProperty("TableConditionalConfirm")));

						output.Append(String.Format("\r\n\t\tEndIf"));
					}
					else
                    {
						// The non-conditional path closes at one tab level, while the conditional
						// path closes at two.
						output.Append(String.Format("\r\n\tEndIf"));
					}
				}
			}
			else
			{
				// Outside a grid with the flag set, only the event and the Reload assignment are
				// emitted. The inner test repeats the outer condition, so Reload is always set
				// here.
				if (NeedSetRowPositionSubrutine)
				{
					DoUserEvent(output);
					if (NeedSetRowPositionSubrutine)
					{
						output.Append(String.Format("\r\n\t&{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("Reload")));
					}
					
				}
				else
				{
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						output.Append(String.Format("\r\n\tIf &{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("ConfirmationRequired")));
					}

					DoUserEvent(output);
					if (NeedSetRowPositionSubrutine)
					{
						output.Append(String.Format("\r\n\t\t&{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("Reload")));
					}
					

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						output.Append(String.Format("\r\n\tElse"));
						output.Append(String.Format("\r\n\t\tIf &{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("ConfirmationRequired")));
					}
					else
					{
						output.Append(String.Format("\r\n\tElse"));
					}
					// The subroutine name is built from Name. For a Name of "Delete" this emits
					// "Do Delete_RequiredConfirm".
					output.Append(String.Format("\r\n\tDo {0}", Name + "_RequiredConfirm"));
					output.Append(String.Format("\r\n\tIf &{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("ConfirmationRequired")));

					DoUserEvent(output);

					
					// This sits in the branch taken when NeedSetRowPositionSubrutine was false, so
					// it emits only if that property reads differently here.
					if (NeedSetRowPositionSubrutine)
					{
						output.Append(String.Format("\r\n\t\t&{0} = True", (rootForm as INodeWithParameterized).GetParameterizedProperty("Reload")));
					}					

					output.Append(String.Format("\r\n\tEndIf"));
				}
			}			

			return output.ToString();
		}

		#endregion



		#region IMethodsGenerator Members
		/// <summary>
		/// Returns null for every method definition, whatever is passed.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition, whatever is passed.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion
	}
}
