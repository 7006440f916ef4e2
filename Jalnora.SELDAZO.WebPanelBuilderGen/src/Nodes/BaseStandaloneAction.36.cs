/*
 * Declares, through attributes, the events, subs, control and variables a standalone action
 * contributes to a generated web panel, and answers the property grid's questions about the
 * action's properties. GetDefaultValue, IsVisibleProperty and IsValid each switch on a property
 * name and throw WebPanelDesignerException for any name they do not handle, so every property
 * routed to them needs a case. Many answers depend on where the node sits: the container from
 * GetContainerGrid, the parent chain, EventType, and the panel-wide WebPanelDesignerSettings read
 * from the owning FormDesignerPart. GetVariables lazily yields FormVariable entries: one tied to a
 * related grid variable when such a variable exists, otherwise one per entry in Variables.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Linq;
	using System.Text;
	using System.Collections.Generic;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Properties;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Properties;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Extensions;
	using Jalnora.SELDAZO.Common.Properties.Validations;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.QueryBuilder;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FreeStyle;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using LanviRa.Utils;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Artech.Architecture.Common.Layers;

	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]

	[ControlDef("ActionControl", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region INodeValidProperty Members
		/// <summary>
		/// Supplies the value a property takes when the user has not set one, returning true for
		/// each handled name. Defaults follow context: DisableType starts as Hide and becomes
		/// Disable only when the container grid is a GridColumnsNode.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "DisableType":
					value = DisableTypeEnum.Hide;
					if (this.GetContainerGrid() is GridColumnsNode)
					{
						value = DisableTypeEnum.Disable;
					}
					return true;

				// Only image actions get a tooltip default, built from InternalName by
				// ToWordAndCapitalWords; every other action type gets an empty string.
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						value = string.Empty;
					else
						value = properties.GetPropertyValue<string>("InternalName").ToWordAndCapitalWords();
					return true;

				case "Caption":
					value = properties.GetPropertyValue<string>("InternalName").ToWordAndCapitalWords();
					return true;

				case "AlternateText":
					value = properties.GetPropertyValue<string>("InternalName").ToWordAndCapitalWords();
					return true;

				// These three cases read panel-wide settings, so base.Part must be a
				// FormDesignerPart or the cast throws InvalidCastException.
				case "RowSelectionScope":
					var settings = ((FormDesignerPart)base.Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RowSelectionScope;
					return true;

				case "ErrorSelectMoreThanOneLineMessage":
					var pagesettings = ((FormDesignerPart)base.Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = pagesettings.ErrorSelectMoreThanOneLineMessage;
					return true;

				case "ErrorNoSelectLineMessage":
					var pagesettings2 = ((FormDesignerPart)base.Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = pagesettings2.ErrorNoSelectLineMessage;
					return true;

				// The regex puts a space between a lowercase letter and the uppercase letter after
				// it, so an InternalName of "DeleteRow" gives "Delete Row".
				case "ConfirmMessage":
					value = properties.GetPropertyValue<string>("InternalName").ToStringFormatNotation("([a-z])([A-Z])", "$1 $2");
					return true;

				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;

				// Enter events default to None; any other event type takes what
				// ActivityLog.GetValue derives from the part.
				case "ActivityLogValue":
					if (this.EventType != EventTypeEnum.Enter)
						value = ActivityLog.GetValue(base.Part);
					else
						value = ActivityLogValue.None;
					return true;

				// Outside a grid only the Transaction flag is set; inside one, Grid is OR'ed in as
				// well.
				case "ActivityLogDefaultItems":
					if(this.GetContainerGrid()==null)
						value = ActivityLogDefaultItems.Transaction;
					else
						value = ActivityLogDefaultItems.Transaction | ActivityLogDefaultItems.Grid;
					return true;
			}
			throw new WebPanelDesignerException(Constants.MessageGetDefault.Format(new object[] { propertyName, this.InternalName }));
		}

		/// <summary>
		/// Tells the property grid whether to show a property; like GetDefaultValue it throws for
		/// names it does not handle.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Tooltip and AlternateText show only for image actions, and then only when
				// IsStandaloneActionRelatedToGridOrFreestyle holds.
				case "Tooltip":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "AlternateText":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "ActivityLogValue":
					return (this.EventType != EventTypeEnum.Enter);

				case "RowSelection":
					// The ComboNode test runs first, so a combo container hides RowSelection even
					// if it would also pass the ColumnsNode test below.
					if (this.GetContainerGrid() is ComboNode)
						return false;

					return (this.GetContainerGrid() is ColumnsNode);

				// The more-than-one-line error only matters with Multiple selection, while the
				// no-line error below applies to any selection other than None.
				case "ErrorSelectMoreThanOneLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "ErrorNoSelectLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "Condition":
					// When the parent is an ActionsNode the grandparent is examined instead;
					// Condition is hidden only when the examined node is an ActionsNode that has
					// no parent of its own.
					object parentObject = (this.ParentNode is ActionsNode ? this.ParentNode.ParentNode : this.ParentNode);

					if (parentObject is ActionsNode && ((ActionsNode)parentObject).ParentNode == null)
						return false;

					return true;

				case "RowSelectionScope":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "ConfirmMessage":
					return this.Confirm == ConfirmTypeEnum.Conditional;

				case "Caption":
					return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);

				case "ActivityLogItems":
					// Reads the node's own ActivityLogValue rather than the bag, so items show
					// when logging is neither none nor implicit.
					return (!ActivityLogValue.NoneOrImplicit());

				case "GenerateConfirmNoSubroutine":
					return Confirm == ConfirmTypeEnum.Conditional;
				// DisableImage shows for image actions whose DisableType is Disable; DisableType
				// itself shows for image actions only.
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return false;
					return propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable;
				case "DisableType":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return false;
					return true;

				case "ActivityLogDefaultItems":
					return true;
			}
			throw new WebPanelDesignerException(Constants.MessageGetIsVisible.Format(new object[] { propertyName, this.InternalName }));
		}

		/// <summary>
		/// Checks a proposed value. Image, DisableImage and DisableType return true outright when
		/// the action type makes them irrelevant.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return true;
					return (value != null);
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return true;
					return (value != null);
				case "DisableType":
					// For text actions, DisableType is rejected when the Condition text contains
					// "enabled" in any case, so "&IsEnabled" fails; a null condition passes.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text)
						return true;
					var disableCondition = propertyBag.GetPropertyValue<ConditionType>("Condition");
					return disableCondition == null || !disableCondition.ToLower().Contains("enabled");
				// Any non-null Condition is accepted; a missing one is rejected only when
				// DisableType is Disable.
				case "Condition":
					if (propertyBag.GetPropertyValue<ConditionType>("Condition") != null)
						return true;

					return (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable);
			}
			throw new WebPanelDesignerException(Constants.MessageGetIsValid.Format(new object[] { propertyName }));
		}
		#endregion

		/// <summary>
		/// The base answer is false; overriding types can report true.
		/// </summary>
		public virtual bool IsComboAction { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return false; } }

		#region IVariablesGenerator Members

		/// <summary>
		/// Iterator method: nothing runs until the result is enumerated, and each enumeration calls
		/// GetRelatedGridVariable again.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// if there is a related variable in the grid it will be used as "Parent variable"
			RelatedVariable relatedVariable = this.GetRelatedGridVariable();
			// With a related grid variable, exactly one entry is yielded and the method stops, so
			// Variables is never read in that case.
			if (relatedVariable != null)
				if ((this.GetContainerGrid() is GenericGridNode) && relatedVariable.ColumnPropertyVariable!=null)
				{
					var variableFrez = new FormVariable(variablesPart, Encoding.UTF8.GetBytes(@"Action"), 
						Encoding.UTF8.GetBytes(relatedVariable.ColumnPropertyVariable.ActionVariableReferencedName),
						Encoding.UTF8.GetBytes("std"), Encoding.UTF8.GetBytes(this.InternalName + "_Action"),
						(int)Apderr.Canam,
						Encoding.UTF8.GetBytes("Reference to variable " + this.InternalName + "_Action"),
						Encoding.UTF8.GetBytes(relatedVariable.ColumnPropertyVariable.ActionVariableReferencedName),
						Encoding.UTF8.GetBytes(""),
						Encoding.UTF8.GetBytes(""));
					yield return variableFrez;
					yield break;

				}
				else
				{
					// Otherwise the entry carries only the InternalName_Action name, with empty
					// byte arrays elsewhere, and is linked to the grid's own variable through
					// VariableNode.
					var variableFrez = new FormVariable(variablesPart, Encoding.UTF8.GetBytes(@"Action"), Encoding.UTF8.GetBytes(this.InternalName + "_Action"), new byte[0], new byte[0], (int)Apderr.Warning, new byte[0], new byte[0], new byte[0], new byte[0]);
					variableFrez.VariableNode = relatedVariable.Variable;
					yield return variableFrez;
					yield break;
				}
			// A null Variables yields an empty sequence.
			if (this.Variables != null)
			{
				foreach (Variable v in this.Variables)
				{
					// If variable is a structure variable we only add it if is the first time we find this variable
					if (!(this.Variables is StructureVariables) || (this.Variables as StructureVariables).IsFirstTime(v.Name))
					{
						// Each accepted Variable maps to one FormVariable built from its
						// FrezVariableDefinition's logical and type names, its name, internal name
						// and default value, with VariableNode pointing back to it.
						FormVariable variableMappingFrez = new FormVariable(variablesPart, v.FrezVariableDefinition.LogicalName,
																					  Encoding.UTF8.GetBytes(v.Name),
																					  v.FrezVariableDefinition.TypeName,
																					  Encoding.UTF8.GetBytes(v.InternalName),
																					  (int)Apderr.Canam,
																					  Encoding.UTF8.GetBytes(v.Name),
																					  Encoding.UTF8.GetBytes(v.Name),
																					  Encoding.UTF8.GetBytes(v.DefaultValue),
																					  Encoding.UTF8.GetBytes(String.Empty));
						variableMappingFrez.VariableNode = v;
						yield return variableMappingFrez;
					}
				}
			}
		}
		#endregion
	}
}
