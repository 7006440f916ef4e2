/*
 * Describes a web panel designer node that stands for one field of a structured data type
 * variable. The class attributes pair each control, variable and method key with a name pattern
 * built from {InternalName}. The members work out the node's display text, allowed children,
 * visibility expression, property defaults, conditional column classes and generated form
 * variables. They also write message-box event code to the enclosing ControlInfoNode. Most answers
 * are read from node state when they are asked for, such as Visible, SelectedKey, Readonly and the
 * parent grid, and are not cached.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;

    using Artech.Core;
    using Artech.Common.Extensibility;
    using Artech.Common.BaseTypes;
    using Artech.Common;
    using Artech.Common.Helpers;
    using Artech.Common.Helpers.Structure;
    using Artech.Common.Helpers.Console;
    using Artech.Common.Helpers.Types;
    using Artech.Common.Helpers.IO;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Types;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.SDT;
    using Artech.Genexus.Common.Parts.WebForm;
   
    using Artech.Udm.Framework;

    using Artech.Architecture.Common.Events;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Types;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Architecture.UI.Framework.Designer;

    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
   
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.BaseClasses;
    using Jalnora.SELDAZO.ObjectDesigner.Common;
    using Jalnora.SELDAZO.ObjectDesigner.Events;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Artech.LanviRa.Utils;

    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Objects;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using System.Linq;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
	using Artech.Architecture.Common.Objects.Properties;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Artifacts;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
	using LanviRa.Resources;
	using Artech.LanviRa.Utils.UI;
	using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.ObjectDesigner.Interop.CommonClasses;

    // The keys "IsVisibleSDTVariable", "GridKeySDT", "RowSelectionVariable" and
    // "SelectionSummaryVariable" declared below are the same strings that GetVariables passes to
    // FormVariable. Renaming a key in one place and not the other breaks the match.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties ="SDT:Field")]
    [ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.Runtime, "SDTVar_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Runtime, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Runtime, "SelectionSummary_{InternalName}", true)]

    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Runtime, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Runtime,"GridKey_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.Runtime,"{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Runtime, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Runtime, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.Runtime, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Runtime, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Runtime, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Runtime,"Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Runtime, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Runtime, "{InternalName}_GridSettingsContainer", true)]

	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Runtime, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Runtime, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Runtime, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Runtime, "{InternalName}_SourceDPItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Runtime, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.Runtime, "&{InternalName}.CreateItem", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn
	{
		// Untyped value kept in the node's generic property store under the "ForeignKeyColumn"
		// key. The getter returns whatever object was last set.
		[NotImported(ImportAction.Ignore)]
		public object ForeignKeyColumn
        {
            get { return this.GetProperty("ForeignKeyColumn"); }
            set { this.SetProperty("ForeignKeyColumn", value); }

        }
      
        public override string DisplayText
        {
            get
            {
                // Wraps the base text with its data type, and appends "!" only when the node is
                // not nullable. For a non-nullable field whose type string is "Numeric(10.2)", the
                // result looks like "<represented text> (Numeric(10.2)!)".
                return string.Format("{0} ({1}{2})", Literal.Represent(base.DisplayText), PropertyMetadata.GetDataTypeAsString(this.Type), base.Nullable ? string.Empty : "!");
            }
        }

        public override System.Collections.Generic.IEnumerable<Type> PossibleTypes
        {
            // Lazy iterator, so Readonly is checked each time the sequence is enumerated.
            // ControlInfoNode is always offered, and PopOverNode is added only for read-only
            // nodes.
            get
            {
				yield return typeof(ControlInfoNode);
				if (this.Readonly)
				{
					yield return typeof(PopOverNode);
				}
			}
		}

		#region IElementRelativePosition Members

		public List<RelativePositionElement> GetExistingRelativePositionElements()
		{
			// Builds one entry per element that RelativePositionHelper finds in the parent, using
			// its VariableName and ObjectType. The foreach cast assumes every returned element is
			// a ControlInfoNode.
			List<RelativePositionElement> result = new List<RelativePositionElement>();

			foreach (ControlInfoNode variable in RelativePositionHelper.GetAvailableElementsInParent(this))
			{
				result.Add(new RelativePositionElement(variable.VariableName, variable.ObjectType));
			}

			return result;
		}

		public bool IsExistingElement(string elementName)
		{
			return RelativePositionHelper.IsExistingElement(this, elementName);
		}

		EventAccessType IElementRelativePosition.EventAccess
		{
			get { return WebPanelEventAccessType.Instance; }
		}

		EventAccessor IElementRelativePosition.EventAccessor
		{
			get
			{
				return WebPanelEventAccessor.Instance(Repository);
			}
		}

		public override List<string> HandledEvents
		{
			get
			{
				// Returns a new list rather than the tab control's own collection, so callers may
				// modify it. With no TabControl the list is empty, and GetFormMethods then writes
				// nothing.
				if (TabControl != null)
				{
					return new List<string>(TabControl.ConditionalHandledEvents);
				}
				return new List<string>();
			}
		}


		string IElementRelativePosition.EventSource
		{
			get { return VariableName; }
		}

		string IElementRelativePosition.EventSourceType
		{
			get { return Image; }
		}

		#endregion



		#region IInformationGenerator Members


		#region IWebFormGenerator Members

		public void GenerateDefinitionReferences(WebFormDesigner webFormDesigner)
		{
			GenerateControlInfosHelper.GenerateDefinitionReferences(this);

		}


		#endregion

		#region IAbstractWebFormGenerator Members

		public void GenerateWebFormFeatures(IAbstractWebFormGenerator form)
		{
			GenerateControlInfosHelper.GenerateWebFormFeatures(this, form);
		}

		#endregion

		public Scope Scope
		{
			get
			{
				// Fixed answers: this node is always form-scoped and used as a variable.
				return Scope.Form;
			}
		}

		public UsageType UsageType
		{
			get
			{
				return UsageType.Variable;
			}
		}

		#endregion

		#region IMultivideoConnectionsElement Members

		public override string DefaultEvent
		{
			get { return string.Empty; }
		}



		#endregion

		#region INodeIsVisibleProperty Members

		public string GetIsVisibleExpression()
		{			

			// Priority of cases: visible with an is-visible variable, then SelectedKey, then a
			// constant. For InternalName "Code", Visible false and SelectedKey true, the result is
			// still "IsTrue_Code". With neither condition, the result is the literal always-true
			// "0 = 0" or always-false "0 = 1".
			bool visible = Visible;
			if (visible && NeedsIsVisibleVariable())
			{
				return string.Format("IsTrue_{0}", this.InternalName);
			}
			if (SelectedKey)
			{
				return "IsTrue_" + InternalName;
			}
			else
			{
				return visible ? "0 = 0" : "0 = 1" ;
			}
		}




		#endregion

		#region INodeGetDefaultValue Members

		public string GetDefaultValue(string propertyName)
		{
			// Any property not listed falls through to null, meaning no default. SelectionType is
			// stored as the enum's integer rendered as a string.
			switch (propertyName)
			{
                case "InternalName":
                    return "SDTPropertyName";
				case "SelectionType":
					return ((int)GridSelectionType_Enum.WithoutSelection).ToString();
				case "Rendered":
					return "False";
                case "DisplayFromDP":
					return "False";
				case "Link":
					return "App_Types.SDTVariable";
			}
			return null;
		}

		#endregion

		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// Each block below is independent, so between zero and four variables are yielded. The
			// first condition is the same one GetIsVisibleExpression tests first, keeping the
			// expression and the Boolean variable in step.
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable isVisibleSDTVariable = new Variable(varParts);
				isVisibleSDTVariable.Type = eDBType.Boolean;
				yield return new FormVariable(isVisibleSDTVariable, "IsVisibleSDTVariable");
			}

			if (SelectedKey && NeedShowGridKey)
			{
				// Grid key and row selection variables take their type from the SDT item rather
				// than a fixed type like the Boolean above.
				Variable variableType = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(variableType);
				yield return new FormVariable(variableType, "GridKeySDT");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Variable newVariable = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(newVariable);
				yield return new FormVariable(newVariable, "RowSelectionVariable");
			}

			// GetParent yields null outside a grid, so the summary variable is only produced when
			// an enclosing BaseGridNode lists this node in its summary.
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable summaryVariable = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(summaryVariable);
				yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
			}
		}



        #endregion

		#region GridSDTVariableNode Members

		public bool HasInitializationValues
		{
			get
			{
				// True when a component is set, or when the parameter text has non-whitespace
				// content. A string of only spaces counts as no parameters.
				if (ControlInfoNode == null) return false;
				
				return ControlInfoNode.NewItemComponent != null || (ControlInfoNode.NewItemParameters != null && ControlInfoNode.NewItemParameters.Trim().Length > 0);
			}
		}
		
		public string[] GetInitializationValuesParameterNames()
		{
			// Only a missing ControlInfoNode, or null or empty parameter text, returns null here.
			// Other text is converted to a ParseableString and its Data items are copied into a
			// new array.
			if (ControlInfoNode == null) return null;
			
			if (string.IsNullOrEmpty(ControlInfoNode.NewItemParameters))
			{
				return null;
			}

			ParseableString result = ControlInfoNode.NewItemParameters;
			return result.Data.ToArray();
		}

		#endregion

		#region IGetAvailableConditionalColumnClasses Members

		public IEnumerable<ConditionalThemeClass> GetAvailableConditionalColumnClasses()
		{
			// Assumes the active designer's settings are WebPanelDesignerSettings. The
			// "ThemeTableColumn" placeholder in the configured class list is replaced with this
			// node's Name before parsing, so each column gets its own class names.
			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)KBObject.ActiveDesigner.Settings;
			string settingsTableClasses = settings.AvailableConditionalClasses;
			settingsTableClasses = settingsTableClasses.Replace("ThemeTableColumn", this.Name);
			List<ConditionalThemeClass> available = ConditionalThemeClass.GetList(settingsTableClasses);
			// Adding attribute conditional classes
			this.AddAttributeConditionalClasses(available);
			// Attribute-based classes are merged in before sorting, so the final order is by
			// Condition and then ClassName across both sources.
			return available.OrderBy(cond=>cond.Condition).ThenBy(cond=>cond.ClassName);
		}

		#endregion


		#region IMethodsGenerator Members

		public IEnumerable<FormMethod> GetFormMethods()
		{
			// Code is written into the parent ControlInfoNode as a side effect, and the returned
			// list is always empty. Each handled event name must be in Guid format, since new Guid
			// throws FormatException otherwise. That Guid is used to find a matching UI_MessageBox
			// child.
			var controlInfo = this.GetParent<ControlInfoNode>();
			foreach (String eventName in this.HandledEvents)
			{
				UI_MessageBox messageBox = GetChild<UI_MessageBox>(new Guid(eventName));
				if (messageBox != null)
				{
					// Order matters: the message box is generated first, then the region is
					// opened, the handler call and postback code are written, and the region is
					// closed. Dropping the closing line would leave an unbalanced region in the
					// output.
					GeneratorHelpers.GenerateMessageBox(messageBox, false, controlInfo);
					
					// Sub region enables event expanding
					controlInfo.WriteLineCode("<#region event " + this.GetEventNameFromId(eventName) + "#>");
					controlInfo.WriteLineCode("'%EventHandler'()");
					messageBox.GenerateMessageBoxPostBackEvent(null, null, null, controlInfo);
					controlInfo.WriteLineCode("<#endregion#>");
				}
			}
			return new List<FormMethod>();
		}

		#endregion
		#region IVariablesDefinitionGenerator Members

		public IEnumerable<FormVariable> GetVariablesDefinition()
		{
			// This node contributes no variable definitions through this path. Its variables come
			// only from GetVariables.
			return new List<FormVariable>();
		}

		#endregion

		#region IStandardGridDataColumn Members


		// Read-only auto-property set once at construction. It always reports that duplicate
		// columns are allowed.
		public bool AllowDuplicateColumns { get; } = true;
		#endregion
	}
}
