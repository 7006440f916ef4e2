/*
 * Supplies the property-grid behaviour of a standalone action node: a default for each handled
 * property, whether each one is shown, and whether a candidate value is accepted. Some defaults
 * come from the web panel designer settings of the owning part, while others are derived from
 * sibling values in the property bag, such as InternalName, Type and EntityName. Visibility and
 * validity use the same tests on Type, DisableType and Condition, so a field is required exactly
 * when it is shown. GetVariables adds the Action variable named by the class attributes, but only
 * for actions tied to a grid or freestyle.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Helpers.Types;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.ObjClasses.RepNodes;
using Artech.Architecture.UI.Framework.Helper;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NoSkipNodes.Layout.Grids;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Validation;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Artech.Genexus.Common;
using Artech.Genexus.Common.NodeProperties;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Validation;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.Generator;

using LanviRa.Utils;

using MethodAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NoSkipNodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NoSkipNodes.Layout.Grids.Columns;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NoSkipNodes.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NoSkipNodes.Layout.Grids.Columns.CombosColumns;
using Jalnora.SELDAZO.GeneratorBase;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Control;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebControls.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Layout.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodAttribute("ClickEvent", MethodType.Event, MethodVisibility.Public, "&{InternalName}_Action.Click", true)]
	[MethodAttribute("UserSub", MethodType.Sub, MethodVisibility.Private, "'U_{InternalName}'", false)]
	[MethodAttribute("Event", MethodType.Event, MethodVisibility.Public, "'E_{InternalName}'", true)]
	[MethodAttribute("ConfirmNo", MethodType.Sub, MethodVisibility.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodAttribute("SetRowPosition", MethodType.Sub, MethodVisibility.Public, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns true for every handled name and throws for unknown ones rather than returning
		/// false, so a new property needs a case here. The settings cases cast Part to
		/// FormDesignerPart, so they need the node to belong to such a part.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings webPanelSettings;

			switch (propertyName)
			{
				case "DisableType":
					// An action placed in a GridColumnsNode defaults to Disable, and any other
					// action defaults to Hide.
					value = this.ParentNode is GridColumnsNode ? DisableTypeEnum.Disable : DisableTypeEnum.Hide;
					return true;

				case "ErrorSelectMoreThanOneLineMessage":
					webPanelSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelSettings.WPDefaultSelectMoreThanOneLineMessage;
					return true;

				case "ErrorNoSelectLineMessage":
					webPanelSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelSettings.WPDefaultNoSelectLineMessage;
					return true;

				case "RowSelectionScope":
					webPanelSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelSettings.WPDefaultRowSelectionScope;
					return true;

				case "TransactionName":
					// The transaction defaults to whatever the bag holds for EntityName.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;

				case "Tooltip":
					// The regex puts a space between a lowercase letter and the uppercase letter
					// after it, so "DeleteCustomer" becomes "Delete Customer" and "XMLExport"
					// stays unchanged. Text actions get an empty tooltip.
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : string.Empty;
					return true;

				case "AlternateText":
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : string.Empty;
					return true;

				// Unlike Tooltip and AlternateText, the caption is derived whatever the action
				// Type is.
				case "Caption":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;

				case "ActivityLogValue":
					// Enter events default to Hide, which matches IsVisibleProperty hiding this
					// property for them. Other events take the value stored on the KB object.
					value = EventType == EventTypeEnum.Enter ? ActivityLogValue.Hide : ActivityLogHelper.ActivityLogValueProperty.GetValue((IPropertyBag)this.Part.KBObject);
					return true;

				case "ActivityLogDefaultItems":
					// Actions without a container grid log the form, and actions inside one log
					// the grid row.
					value = this.GetContainerGrid() == null ? ActivityLogDefaultItems.Form : ActivityLogDefaultItems.GridRow;
					return true;

				case "ConfirmMessage":
					webPanelSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelSettings.ConfirmMessageDefaultValue;
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(S._UNHANDLED_PROPERTY, propertyName, this.GetType()));
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The ActionsNode is looked up as the direct parent or the grandparent; it stays null
			// otherwise, which the Image and Tooltip cases check for.
			ActionsNode myParentActions = null;
			if (this.ParentNode is ActionsNode)
				myParentActions = (ActionsNode)this.ParentNode;
			else if (this.ParentNode.ParentNode is ActionsNode)
				myParentActions = (ActionsNode)this.ParentNode.ParentNode;

			switch (propertyName)
			{
				case "GenerateConfirmNoSubroutine":
					// This reads the node's own Confirm value, while ConfirmMessage below reads
					// Confirm from the bag.
					return (Confirm == ConfirmTypeEnum.Conditional);

				case "ConfirmMessage":
					return (propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None);

				case "DisableType":
					// Column and combo actions never show DisableType; other actions show it only
					// once a Condition exists.
					if (this.ParentNode is ColumnsNode)
						return false;
					if (this.ParentNode is ComboNode) //Check if it is not a combo's action
						return (false);
					return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;

				case "DisableImage":
					// This is the same four-part test IsValid uses for DisableImage, so the
					// disabled image is only required while it is visible.
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") == BaseStandaloneAction.DisableTypeEnum.Disable
						&& propertyBag.GetPropertyValue<ConditionType>("Condition") != null
						&& !string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<ConditionType>("Condition"))));

				case "RowSelection":
					return (IsStandaloneActionRelatedToGridOrFreestyle);

				case "ErrorSelectMoreThanOneLineMessage":
					// Single selection can fail on too many rows, so its message appears only
					// then; any selection other than None can fail on no row.
					return ((propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single)
						&& (IsStandaloneActionRelatedToGridOrFreestyle));

				case "ErrorNoSelectLineMessage":
					return ((propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None)
						&& (IsStandaloneActionRelatedToGridOrFreestyle));

				case "RowSelectionScope":
					// The scope only matters for Multiple selection and only when the root form
					// contains grids.
					return ((propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple)
						&& StandaloneHelper.HasGrids(this.Part.RootNode as WebFormNode));

				case "Image":
					// A parent ActionsNode with UseImageActions shows Image even for text actions.
					if (myParentActions != null && myParentActions.UseImageActions)
						return true;
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);

				case "Caption":
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image);

				case "Tooltip":
					// A parent with ShowTooltips forces the tooltip visible; otherwise only combo
					// actions hide it.
					if (myParentActions != null && myParentActions.ShowTooltips)
						return true;
					return !(this.ParentNode is ComboNode);

				case "AlternateText":
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);

				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					// Both item properties depend on this node's current ActivityLogValue, not on
					// the bag.
					return ActivityLogHelper.ShowActivityLogItems(this.ActivityLogValue);

				case "ActivityLogValue":
					// Enter events never show the log setting, whatever the KB object's logging
					// state is.
					return (EventType == EventTypeEnum.Enter) ? false : ActivityLogHelper.IsActivityLogEnabled(ActivityLogHelper.GetKBObject(propertyBag));

				default:
					throw new WebPanelDesignerException(string.Format(S._UNHANDLED_VISIBLE_PROPERTY, propertyName, this.GetType()));
			}
		}

		/// <summary>
		/// The value argument is the candidate being checked, and all other properties are read
		/// from the bag. Returning false rejects that value. Unknown names throw, and the message
		/// carries only the property name.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{

				// For example, Type Text with a Condition set and a value of Disable returns
				// false. Any other combination, including Hide, is accepted.
				case "DisableType":
					// Disable value is not valid for text actions with a condition
					return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text &&
							 (BaseStandaloneAction.DisableTypeEnum)value == BaseStandaloneAction.DisableTypeEnum.Disable &&
							 propertyBag.GetPropertyValue<ConditionType>("Condition") != null);

				// Null is rejected only in the same case where IsVisibleProperty shows
				// DisableImage: an image action, DisableType Disable, and a condition whose text
				// is not empty.
				case "DisableImage":
					// Disable image must be non empty with images disabled by a condition
					return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") == BaseStandaloneAction.DisableTypeEnum.Disable
						&& propertyBag.GetPropertyValue<ConditionType>("Condition") != null
						&& !string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<ConditionType>("Condition")))
						&& value == null);

				// Image actions need a non-null image, while text actions accept null.
				case "Image":
					// Image value must be non empty with static images
					return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && value == null);

				default:
					throw new WebPanelDesignerException(string.Format(S._UNHANDLED_VALID_PROPERTY, propertyName));
			}
		}

		/// <summary>
		/// Always false at this level; it is virtual so derived actions can report otherwise.
		/// </summary>
		public virtual bool IsComboAction
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		/// <summary>
		/// This is an iterator, so the grid-or-freestyle test runs when the result is enumerated,
		/// not when the method is called. It yields at most one "Action" variable of GeneXus
		/// Control type, matching the Action VariableDef on the class.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			if (IsStandaloneActionRelatedToGridOrFreestyle) {
				yield return new FormVariable("Action", new TypeDescriptor(new QualifiedName("GeneXus", "Control", "Type_GUI", null)));
			}
		}
	}
}
