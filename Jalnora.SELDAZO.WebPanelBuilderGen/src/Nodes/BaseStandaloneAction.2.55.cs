/*
 * Describes a standalone action node in a web panel designer and turns its settings into generated
 * event code. Typed properties read and write a shared property bag. GetDefaultValue,
 * IsVisibleProperty and IsValid work out defaults, visibility and validity from that same bag and
 * from where the node sits in the tree. The generator hooks then emit text. GetVariables declares
 * the action's variable, and Initialize with the per-type helpers sets caption, image, tooltip and
 * enablement. Both event generators go through GenerateMainMethodContentForAction, which wraps the
 * call to the user subroutine in row-selection checks, confirmation and a security or condition
 * guard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// All node state lives in the base class property bag, reached through GetPropertyValue
		/// and SetPropertyValue, so construction only passes the parent and the designer part to
		/// the base.
		/// </summary>
		protected BaseStandaloneAction(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parentNode, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
		{
			//nothing to do here
		}

		/// <summary>
		/// Text shown on non-image actions. It is hidden when Type is Image, and when unset it
		/// defaults to InternalName split at each lowercase-to-uppercase boundary, as
		/// GetDefaultValue works out.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get
			{
				return GetPropertyValue<string>("Caption");
			}
			set
			{
				SetPropertyValue("Caption", value);
			}
		}

		/// <summary>
		/// With Select the event generators emit code. With Enter both GenerateClickEventCode and
		/// GenerateMainMethodForAction return null, so no event body is produced.
		/// </summary>
		[NodePropertyDefinition()]
		public EventTypeEnum EventType
		{
			get
			{
				return GetPropertyValue<EventTypeEnum>("EventType");
			}
			set
			{
				SetPropertyValue("EventType", value);
			}
		}

		/// <summary>
		/// Written into the initialization code only when non-empty. Image actions get a default;
		/// every other type starts empty.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string Tooltip
		{
			get
			{
				return GetPropertyValue<string>("Tooltip");
			}
			set
			{
				SetPropertyValue("Tooltip", value);
			}
		}

		/// <summary>
		/// Visible only for image actions. Its default follows the Tooltip rule: the spaced
		/// InternalName for images and an empty string otherwise.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string AlternateText
		{
			get
			{
				return GetPropertyValue<string>("AlternateText");
			}
			set
			{
				SetPropertyValue("AlternateText", value);
			}
		}

		/// <summary>
		/// A null Condition, or one with empty Data, means unconditional. Otherwise Data is pasted
		/// verbatim in parentheses into the If lines of initialization code and into the guard
		/// around the event body.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(null)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType Condition
		{
			get
			{
				return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition");
			}
			set
			{
				SetPropertyValue("Condition", value);
			}
		}

		/// <summary>
		/// Chooses whether a false Condition hides the control (Visible) or disables it (Enabled).
		/// It defaults to Disable under a GridColumnsNode parent and to Hide elsewhere.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		public DisableTypeEnum DisableType
		{
			get
			{
				return GetPropertyValue<DisableTypeEnum>("DisableType");
			}
			set
			{
				SetPropertyValue("DisableType", value);
			}
		}

		/// <summary>
		/// A non-empty value in any one of EntityName, TransactionName or ActivityName turns on
		/// HasSecurityEnabled. That adds an authorization check to both initialization and event
		/// code.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[Category("Security")]
		public string EntityName
		{
			get
			{
				return GetPropertyValue<string>("EntityName");
			}
			set
			{
				SetPropertyValue("EntityName", value);
			}
		}

		/// <summary>
		/// Defaults to the current EntityName, so setting only the entity fills both name fields of
		/// the generated authorization item.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Security")]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		public string TransactionName
		{
			get
			{
				return GetPropertyValue<string>("TransactionName");
			}
			set
			{
				SetPropertyValue("TransactionName", value);
			}
		}

		/// <summary>
		/// Written unquoted after the standard-activity-type prefix in GenerateSecuritySDTLoadCode,
		/// so the value must be one of the listed member names.
		/// </summary>
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		[Category("Security")]
		[DefaultValue("None")]
		public string StandardActivityType
		{
			get
			{
				return GetPropertyValue<string>("StandardActivityType");
			}
			set
			{
				SetPropertyValue("StandardActivityType", value);
			}
		}

		/// <summary>
		/// Emitted as the user activity type of the authorization item. Being non-empty is enough
		/// on its own to enable security.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[Category("Security")]
		[Description("User Activity")]
		public string ActivityName
		{
			get
			{
				return GetPropertyValue<string>("ActivityName");
			}
			set
			{
				SetPropertyValue("ActivityName", value);
			}
		}

		/// <summary>
		/// Image shown by image actions. IsValid rejects null when Type is Image, and
		/// GenerateImageActionInitializationCode relies on that because it reads the image name
		/// first.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference Image
		{
			get
			{
				return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Image");
			}
			set
			{
				SetPropertyValue("Image", value);
			}
		}

		/// <summary>
		/// Image loaded on the Else branch when the condition is false. It is visible, and
		/// required, only for image actions with DisableType Disable and a Condition whose Data is
		/// non-empty.
		/// </summary>
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DisableImage
		{
			get
			{
				return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DisableImage");
			}
			set
			{
				SetPropertyValue("DisableImage", value);
			}
		}

		/// <summary>
		/// Only Conditional changes the generated code. The event body then asks the
		/// RequiredConfirm subroutine whether to show the confirmation table instead of calling the
		/// user subroutine directly.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get
			{
				return GetPropertyValue<ConfirmTypeEnum>("Confirm");
			}
			set
			{
				SetPropertyValue("Confirm", value);
			}
		}

		/// <summary>
		/// Assigned unquoted to the panel's confirm message variable, so it is an expression rather
		/// than literal text. The default comes from the designer settings.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Confirm")]
		[Description("Confirm Message Expression")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string ConfirmMessage
		{
			get
			{
				return GetPropertyValue<string>("ConfirmMessage");
			}
			set
			{
				SetPropertyValue("ConfirmMessage", value);
			}
		}

		/// <summary>
		/// Requested row-selection mode. It only takes effect through EffectiveRowSelection, which
		/// forces None for actions not tied to a grid.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			get
			{
				return GetPropertyValue<RowSelectionEnum>("RowSelection");
			}
			set
			{
				SetPropertyValue("RowSelection", value);
			}
		}

		/// <summary>
		/// Returns RowSelection when the action sits in a grid's actions node, directly or inside a
		/// combo there, and None otherwise. Callers can then branch on the mode without repeating
		/// the placement test.
		/// </summary>
		public RowSelectionEnum EffectiveRowSelection()
		{
			if (IsStandaloneActionRelatedToGridOrFreestyle)
			{
				return RowSelection;
			}
			else
				return RowSelectionEnum.None;
		}

		/// <summary>
		/// The static selection helpers compare this with "AllSelectedRows". Any other value,
		/// including OnlyVisibleRows or empty, takes the path that matches remembered items against
		/// rows currently in the grid.
		/// </summary>
		[Category("MultiRow")]
		[NodePropertyDefinition(Values= "{OnlyVisibleRows;AllSelectedRows}")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string RowSelectionScope
		{
			get
			{
				return GetPropertyValue<string>("RowSelectionScope");
			}
			set
			{
				SetPropertyValue("RowSelectionScope", value);
			}
		}

		/// <summary>
		/// Placed inside msg("...") between double quotes, so it is literal text. It is shown
		/// whenever row selection is not None and no row is selected.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorNoSelectLineMessage
		{
			get
			{
				return GetPropertyValue<string>("ErrorNoSelectLineMessage");
			}
			set
			{
				SetPropertyValue("ErrorNoSelectLineMessage", value);
			}
		}

		/// <summary>
		/// Also quoted into msg("..."). It is used only on the Single selection path, when two or
		/// more rows are selected.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get
			{
				return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage");
			}
			set
			{
				SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value);
			}
		}

		/// <summary>
		/// Resolves a default for each property that declares a default resolver. Every handled
		/// name sets value and returns true; an unknown name throws instead of returning false.
		/// Message defaults come from the designer's WebPanelDesignerSettings, and text defaults
		/// come from the InternalName in the supplied bag.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ErrorSelectMoreThanOneLineMessage":
					{
						WebPanelDesignerSettings webPanelSettings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = webPanelSettings.ErrorMoreThanOneRowSelected;
						return true;
					}

				case "ConfirmMessage":
					{
						WebPanelDesignerSettings webPanelSettings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = webPanelSettings.ConfirmMessage;
						return true;
					}

				case "Tooltip":
					{
						// The pattern puts a space between a lowercase letter and the uppercase
						// letter after it. For example "DeleteCustomer" becomes "Delete Customer"
						// and "ShowPDFFile" becomes "Show PDFFile".
						if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
							value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						else
							value = string.Empty;

						return true;
					}

				case "ErrorNoSelectLineMessage":
					{
						WebPanelDesignerSettings webPanelSettings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = webPanelSettings.ErrorNoneRowsSelected;
						return true;
					}

				case "AlternateText":
					{
						if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
							value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						else
							value = string.Empty;

						return true;
					}

				case "Caption":
					{
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						return true;
					}

				case "TransactionName":
					{
						value = properties.GetPropertyValue<string>("EntityName");
						return true;
					}

				// Decided from the tree rather than the bag: a GridColumnsNode parent gives
				// Disable, and any other parent gives Hide.
				case "DisableType":
					{
						if (this.Parent is GridColumnsNode)
							value = DisableTypeEnum.Disable;
						else
							value = DisableTypeEnum.Hide;
						return true;
					}

				case "RowSelectionScope":
					{
						WebPanelDesignerSettings webPanelSettings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = webPanelSettings.RowSelectionScope;
						return true;
					}
			}
			// Reached only for a property name not handled above. The message includes the node
			// Path so the declaration can be found.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Decides whether the designer shows a property. Dependent values come from propertyBag
		/// and placement comes from the tree; unhandled names throw, as in GetDefaultValue.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The action may sit directly in an ActionsNode or one level below it, for example
			// inside a combo, so both parent and grandparent are tried. Null means neither is an
			// ActionsNode.
			ActionsNode actionsNode = this.Parent as ActionsNode ?? this.Parent.GetParent() as ActionsNode;

			switch (propertyName)
			{
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;

				// An ActionsNode that always renders images shows Image even for text and button
				// actions.
				case "Image":
					if (actionsNode != null && actionsNode.AlwaysRendersImages)
						return true;
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

				// Visible only when all three hold: Type is Image, DisableType is Disable, and a
				// Condition with non-empty Data exists. IsValid uses the same chain.
				case "DisableImage":
					{
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
							return false;
						if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
							return false;
						ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
						if (condition == null)
							return false;
						return !string.IsNullOrEmpty(condition.Data);
					}

				// Hidden under ColumnsNode and ComboNode parents. Elsewhere it is shown as soon as
				// a Condition object exists, even one whose Data is empty.
				case "DisableType":
					if (this.Parent is ColumnsNode || this.Parent is ComboNode)
						return false;
					return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;

				case "Tooltip":
					if (actionsNode != null && actionsNode.AlwaysRendersTooltips)
						return true;
					return !(this.Parent is ComboNode);

				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;

				// Needs Multiple selection and a root WebFormNode with smooth UX.
				case "RowSelectionScope":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
						return false;
					return (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

				case "ErrorSelectMoreThanOneLineMessage":
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && IsStandaloneActionRelatedToGridOrFreestyle;

				case "ErrorNoSelectLineMessage":
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None && IsStandaloneActionRelatedToGridOrFreestyle;

				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Checks a proposed value against the current bag. Only Image, DisableImage and
		/// DisableType are handled; any other name throws.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					// Image actions need a non-null image; every other type accepts any value.
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) ? value != null : true;

				case "DisableImage":
					{
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
							return true;
						if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
							return true;
						ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
						if (condition == null || string.IsNullOrEmpty(condition.Data))
							return true;
						return value != null;
					}

				// For text actions, a Disable value is accepted only when there is no Condition
				// object. Non-text types, and the Hide value, are always accepted.
				case "DisableType":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text)
						return true;
					if ((DisableTypeEnum)value != DisableTypeEnum.Disable)
						return true;
					return propertyBag.GetPropertyValue<ConditionType>("Condition") == null;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// False here. HideAction and Initialize branch on it: a true value gives RemoveItem
		/// instead of a Visible change, and no initialization code.
		/// </summary>
		public virtual bool IsComboAction
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Declares the variable behind the action's control. There is none inside a combo, a
		/// VARCHAR for text actions, and a BITMAP for images in grid columns or for any non-text
		/// action in a LayoutContentNode. Buttons elsewhere get nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			if (this.Parent is ComboNode)
				yield break;

			Variable v;
			if (this.Type == ActionTypeEnum.Text)
			{
				v = new Variable(variablesPart);
				v.Type = eDBType.VARCHAR;
				yield return new FormVariable(v, VariableInternalId);
			}
			else if ((this.Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
			{
				v = new Variable(variablesPart);
				v.Type = eDBType.BITMAP;
				yield return new FormVariable(v, VariableInternalId);
			}
		}

		/// <summary>
		/// Emits the body of the control's Click event, only for image and text actions placed
		/// directly in a LayoutContentNode. That is exactly the case GenerateMainMethodForAction
		/// skips, so such an action is handled by only one of the two events.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("ClickEvent")]
		public string GenerateClickEventCode()
		{
			if (this.EventType == EventTypeEnum.Enter)
				return null;

			if (this.Parent is ComboNode)
				return null;

			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
				return null;

			if (!(this.Parent is LayoutContentNode))
				return null;

			if (this.Type != ActionTypeEnum.Image && this.Type != ActionTypeEnum.Text)
				return null;

			return GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// Builds a subroutine that walks the grid lines and runs the user subroutine where the
		/// selected-key values match the stored key variables. For example, keys CustomerId and
		/// OrderId produce "If CustomerId = &amp;k1 and OrderId = &amp;k2", where k1 and k2 are the
		/// grid's key variable names. Returns null unless NeedSetRowPositionSubrutine holds.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (!NeedSetRowPositionSubrutine)
				return null;
			
			StringBuilder sb = new StringBuilder();
			
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();

			sb.AppendFormat("For Each line in {0}", gridNode.GetControlNameFromId("Grid"));

			// Base-table grids compare attributes and leave the loop after the first match. SDT
			// grids compare fields of the collection's CurrentItem, other grids compare variables,
			// and both of these keep looping.
			if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				List<string> lstAttrSelected = new List<string>();
				foreach (var item in gridNode.GridAttributes)
				{
					if (item.IsSelectedKey())
						lstAttrSelected.Add(string.Format("{0} = &{1}", item.Attribute.GetName(this.FormDesignerPart.Model), item.GridKeyVariableName));
				}
				sb.Append("\r\n\tIf ");
				sb.Append(string.Join(" and ", lstAttrSelected.ToArray()));
				sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
				sb.Append("\r\n\t\tExit");
				sb.Append("\r\n\tEndIf");
				sb.Append("\r\nEndFor");
			}
			else if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				List<string> lstSDTSelected = new List<string>();
				foreach (SDTVariableNode item in gridNode.GridSDTVariables)
				{
					if (item.SelectedKey)
						lstSDTSelected.Add(string.Format("&{0}.CurrentItem.{1}= &{2}", item.GetVariableSDT(), item.Field, item.GridKeyVariableName));
				}
				sb.Append("\r\n\tIf ");
				sb.Append(string.Join(" and ", lstSDTSelected.ToArray()));
				sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
				sb.Append("\r\n\tEndIf");
				sb.Append("\r\nEndFor");
			}
			else
			{
				List<string> lstVarSelected = new List<string>();
				foreach (var item in gridNode.GridVariables)
				{
					if (item.IsSelectedKey())
						lstVarSelected.Add(string.Format("&{0} = &{1}", item.GetEffectiveVariableName(), item.GridKeyVariableName));
				}
				sb.Append("\r\n\tIf ");
				sb.Append(string.Join(" and ", lstVarSelected.ToArray()));
				sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
				sb.Append("\r\n\tEndIf");
				sb.Append("\r\nEndFor");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Seeds the RequiredConfirm subroutine for Conditional confirm: two commented example
		/// lines plus an active line setting ConfirmationRequired to True, so confirmation is asked
		/// for until the user edits it. Returns null for other confirm types.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webPanelNode = this.FormDesignerPart.RootElement as WebFormNode;
				return string.Format("//&{0} = True\r\n//&{1} = \".........\"", webPanelNode.GetVariableNameFromId("ConfirmationRequired"), webPanelNode.GetVariableNameFromId("ConfirmMessage")) +
					string.Format("\r\n&{0} = True", webPanelNode.GetVariableNameFromId("ConfirmationRequired"));
			}
			return null;
		}

		/// <summary>
		/// Produces starter text for the user subroutine. It is empty unless the action is tied to
		/// a grid and row selection is not None. Otherwise it is a commented loop over the selected
		/// rows, shaped for Single, for new-style multiple selection, or for the older iterator
		/// form.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();
			BaseGridNode baseGridNode=null;

			// Same placement test as IsStandaloneActionRelatedToGridOrFreestyle: an ActionsNode
			// parent under a grid, or a ComboNode under an ActionsNode under a grid.
			bool relatedToGrid;
			if (this.Parent is ActionsNode)
				relatedToGrid = this.Parent.GetParent() is BaseGridNode;
			else
				relatedToGrid = this.Parent is ComboNode && this.Parent.GetParent() is ActionsNode && this.Parent.GetParent().GetParent() is BaseGridNode;

			if (!relatedToGrid || this.EffectiveRowSelection() == RowSelectionEnum.None)
				return sbHelp.ToString();

			// The grid is the grandparent for a direct ActionsNode parent, and the
			// great-grandparent when a ComboNode sits in between.
			if (this.Parent is ActionsNode)
				baseGridNode = this.Parent.GetParent() as BaseGridNode;
			else
				baseGridNode = this.Parent.GetParent().GetParent() as BaseGridNode;

			if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				sbHelp.AppendLine("//For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
				sbHelp.AppendLine("//\tIf &" + baseGridNode.GetVariableNameFromId("ItemSelected"));
				sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				sbHelp.AppendLine("//\tEndIf");
				sbHelp.AppendLine("//EndFor");
			}
			else if (baseGridNode.ShouldGenerateNewRowSelection())
			{
				sbHelp.AppendLine("//Do " + baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sbHelp.AppendLine("//Do " + baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sbHelp.AppendLine("//Do While &" + baseGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
				PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
				sbHelp.AppendLine();
				sbHelp.AppendLine("//\tDo " + baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sbHelp.Append("//EndDo");
			}
			else
			{
				this.GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
			}
			return sbHelp.ToString();
		}

		/// <summary>
		/// Lists the row-selection variables of grid items in commented lines holding at most
		/// maxVariablesPerLine names. For example, five eligible items with a limit of 3 give one
		/// line of three names and a second line of two, each ending in a newline.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int orderVariables = 0;
			foreach (var item in baseGridNode.GridItems)
			{
				if (item.GenerateRowSelectionVariable)
				{
					orderVariables++;
					if (orderVariables == 1)
					{
						sbHelp.Append("////\t\t&" + item.GridRowSelectionVariableName);
					}
					else
					{
						sbHelp.Append(", &" + item.GridRowSelectionVariableName);
					}
					// Resetting the counter makes the next name start a new commented line with
					// its own prefix.
					if (orderVariables == maxVariablesPerLine)
					{
						sbHelp.AppendLine();
						orderVariables = 0;
					}
				}
			}
			// Ends a partly filled last line; a full line was already ended inside the loop.
			if (orderVariables != 0)
				sbHelp.AppendLine();
		}

		/// <summary>
		/// Writes the older iterator example, all commented out: reset, fetch, loop while
		/// MultiRowHasNext, and fetch again at the end of each pass. It leaves no trailing newline.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendFormat("// Do {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
			sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
			sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
			sbHelp.Append("\r\n// EndDo");
		}

		/// <summary>
		/// Emits the 'E_' event body for all placements except four: Enter actions, combo members,
		/// image or text actions in a LayoutContentNode (ClickEvent covers these), and actions
		/// whose ActionsNode handles invocation itself.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("Event")]
		public string GenerateMainMethodForAction()
		{
			if (this.EventType == EventTypeEnum.Enter)
				return null;

			if (this.Parent is ComboNode)
				return null;

			if (this.Parent is LayoutContentNode && (this.Type == ActionTypeEnum.Image || this.Type == ActionTypeEnum.Text))
				return null;

			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
				return null;

			return GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// Emits code that clears IsSelected on remembered selected items. "AllSelectedRows" clears
		/// all of them. Any other scope clears only items whose keys match a row now in the grid,
		/// leaving the inner loop at the first match.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			string selectedItem = baseGridNode.GetVariableNameFromId("SelectedItem");
			string allSelectedItems = baseGridNode.GetVariableNameFromId("AllSelectedItems");

			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("For &" + selectedItem + " in &" + allSelectedItems);
				sb.AppendLine("&" + selectedItem + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine("For &" + selectedItem + " in &" + allSelectedItems);
				sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), selectedItem);
				sb.AppendLine("&" + selectedItem + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		/// <summary>
		/// Fills the SelectedItems collection that the user subroutine works on. "AllSelectedRows"
		/// copies AllSelectedItems as a whole. Any other scope builds a new collection holding only
		/// items that match a loaded grid row.
		/// </summary>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			string selectedItem = baseGridNode.GetVariableNameFromId("SelectedItem");
			string selectedItems = baseGridNode.GetVariableNameFromId("SelectedItems");
			string allSelectedItems = baseGridNode.GetVariableNameFromId("AllSelectedItems");

			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + selectedItems + " = &" + allSelectedItems);
			}
			else
			{
				sb.AppendLine("&" + selectedItems + " = new()");
				sb.AppendLine("For &" + selectedItem + " in &" + allSelectedItems);
				sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), selectedItem);
				sb.AppendLine("&" + selectedItems + ".Add(&" + selectedItem + ")");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		/// <summary>
		/// Builds the event body shared by both event generators. Inside a grid's actions it adds
		/// row-selection checks for the effective mode; elsewhere it calls the user subroutine
		/// directly. Either way, Conditional confirm routes the call through the confirmation flow.
		/// If security or a Condition applies, the whole body is then wrapped in an If guard.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder result = new StringBuilder();
			WebFormNode panelNode = FormDesignerPart.RootElement as WebFormNode;

			string userSubName = this.GetEventNameFromId("UserSub");
			string requiredConfirmName = this.GetEventNameFromId("RequiredConfirm");

			if (InsideActionsNode && this.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;
				// Only grids with or without a base table get their Reload variable set to False
				// on the error and confirmation branches; SDT grids skip that line.
				bool reloadsGrid = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable;
				string reloadVariable = baseGridNode.GetVariableNameFromId("Reload");
				string resetIteratorName = baseGridNode.GetEventNameFromId("ResetMultirowIterator");
				string nextItemName = baseGridNode.GetEventNameFromId("GetNextMultirowItem");
				string hasNextVariable = baseGridNode.GetVariableNameFromId("MultiRowHasNext");

				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					if (Confirm != ConfirmTypeEnum.Conditional)
					{
						result.AppendFormat("Do {0}", userSubName);
					}
					else
					{
						// Confirmation flow: evaluate the message expression and call
						// RequiredConfirm. If confirmation is required, store the user subroutine
						// name in ConfirmationSubId and show the confirmation table; otherwise run
						// the user subroutine at once.
						result.AppendFormat("\r\n\t&{0} = {1}", panelNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						result.AppendFormat("\r\n\tDo {0}", requiredConfirmName);
						result.AppendFormat("\r\n\tIf &{0} = True", panelNode.GetVariableNameFromId("ConfirmationRequired"));
						result.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", panelNode.GetVariableNameFromId("ConfirmationSubId"), userSubName);
						if (reloadsGrid)
							result.AppendFormat("\r\n\t\t&{0} = False", reloadVariable);
						if (NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(result);
						result.AppendFormat("\r\n\t\t{0}.Visible=True", panelNode.GetControlNameFromId("TableConditionalConfirm"));
						result.Append("\r\n\tElse");
						result.AppendFormat("\r\n\t\tDo {0}", userSubName);
						result.Append("\r\n\tEndIf");
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// New-style selection first builds SelectedItems according to
					// RowSelectionScope, and the iterator checks below then run over it.
					if (baseGridNode.ShouldGenerateNewRowSelection())
						AppendMainMethodMultipleSelectionScopeCode(result, baseGridNode, RowSelectionScope);

					// Reset and fetch once. If nothing comes back, no row is selected and the
					// error message shows. Otherwise the iterator is reset again so the user
					// subroutine starts from the first selected row.
					result.AppendFormat("Do {0}", resetIteratorName);
					result.AppendFormat("\r\nDo {0}", nextItemName);
					result.AppendFormat("\r\nIf &{0} = False", hasNextVariable);
					if (reloadsGrid)
						result.AppendFormat("\r\n\t&{0} = False", reloadVariable);
					result.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					result.Append("\r\nElse");

					if (Confirm != ConfirmTypeEnum.Conditional)
					{
						result.AppendFormat("\r\n\tDo {0}", resetIteratorName);
						result.AppendFormat("\r\n\tDo {0}", userSubName);
					}
					else
					{
						result.AppendFormat("\r\n\t&{0} = {1}", panelNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						result.AppendFormat("\r\n\tDo {0}", requiredConfirmName);
						result.AppendFormat("\r\n\tIf &{0} = True", panelNode.GetVariableNameFromId("ConfirmationRequired"));
						result.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", panelNode.GetVariableNameFromId("ConfirmationSubId"), userSubName);
						if (reloadsGrid)
							result.AppendFormat("\r\n\t\t&{0} = False", reloadVariable);
						if (NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(result);
						result.AppendFormat("\r\n\t\t{0}.Visible=True", panelNode.GetControlNameFromId("TableConditionalConfirm"));
						result.Append("\r\n\tElse");
						result.AppendFormat("\r\n\t\tDo {0}", resetIteratorName);
						result.AppendFormat("\r\n\t\tDo {0}", userSubName);
						result.Append("\r\n\tEndIf");
					}
					result.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					bool newRowSelection = baseGridNode.ShouldGenerateNewRowSelection();

					// New-style single selection counts the lines with ItemSelected set. A count
					// of 0 shows the no-selection message and 2 shows the more-than-one message;
					// exactly 1 reaches the Else branch appended after this block.
					if (newRowSelection)
					{
						string selectedRows = baseGridNode.GetVariableNameFromId("SelectedRows");
						result.AppendLine("&" + selectedRows + " = 0");
						result.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
						result.AppendLine("If &" + baseGridNode.GetVariableNameFromId("ItemSelected"));
						result.AppendLine("&" + selectedRows + "+=1");
						result.AppendLine("EndIf");
						result.AppendLine("EndFor");
						result.AppendLine("If &" + selectedRows + " = 0");
						result.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						result.AppendLine("Else");
						result.AppendLine("If &" + selectedRows + " > 1");
						result.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Older form: one fetch proves that at least one row is selected, and a
						// second successful fetch means more than one is.
						result.AppendFormat("\r\nDo {0}", resetIteratorName);
						result.AppendFormat("\r\nDo {0}", nextItemName);
						result.AppendFormat("\r\nIf &{0} = False", hasNextVariable);
						if (reloadsGrid)
							result.AppendFormat("\r\n\t&{0} = False", reloadVariable);
						result.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						result.Append("\r\nElse");
						result.AppendFormat("\r\n\tDo {0}", nextItemName);
						result.AppendFormat("\r\n\tIf &{0} = True", hasNextVariable);
						if (reloadsGrid)
							result.AppendFormat("\r\n\t\t&{0} = False", reloadVariable);
						result.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// Shared tail for both forms. The action goes in the Else of the innermost If,
					// and the two EndIf lines at the end close it.
					result.Append("\r\n\tElse");

					if (Confirm != ConfirmTypeEnum.Conditional)
					{
						// The checks advanced the iterator, so it is reset before the user
						// subroutine runs. The counting form uses no iterator and needs no reset.
						if (!newRowSelection)
							result.AppendFormat("\r\n\t\tDo {0}", resetIteratorName);
						result.AppendFormat("\r\n\t\tDo {0}", userSubName);
					}
					else
					{
						result.AppendFormat("\r\n\t\t&{0} = {1}", panelNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						result.AppendFormat("\r\n\t\tDo {0}", requiredConfirmName);
						result.AppendFormat("\r\n\t\tIf &{0} = True", panelNode.GetVariableNameFromId("ConfirmationRequired"));
						result.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", panelNode.GetVariableNameFromId("ConfirmationSubId"), userSubName);
						if (reloadsGrid)
							result.AppendFormat("\r\n\t\t&{0} = False", reloadVariable);
						if (NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(result);
						result.AppendFormat("\r\n\t\t\t{0}.Visible=True", panelNode.GetControlNameFromId("TableConditionalConfirm"));
						result.Append("\r\n\t\tElse");
						if (!newRowSelection)
							result.AppendFormat("\r\n\t\t\tDo {0}", resetIteratorName);
						result.AppendFormat("\r\n\t\t\tDo {0}", userSubName);
						result.Append("\r\n\t\tEndIf");
					}
					result.Append("\r\n\tEndIf");
					result.Append("\r\nEndIf");
				}
			}
			else if (Confirm != ConfirmTypeEnum.Conditional)
			{
				// Outside grid actions, with no conditional confirm, the body is one call to the
				// user subroutine.
				result.AppendFormat("Do {0}", userSubName);
			}
			else
			{
				result.AppendFormat("&{0} = {1}", panelNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
				result.AppendFormat("\r\nDo {0}", requiredConfirmName);
				result.AppendFormat("\r\nIf &{0} = True", panelNode.GetVariableNameFromId("ConfirmationRequired"));
				result.AppendFormat("\r\n\t&{0} = !\"{1}\"", panelNode.GetVariableNameFromId("ConfirmationSubId"), userSubName);

				// For grid-column actions, the Reload flag is cleared for base-table and
				// non-base-table grids. The row keys are saved when the SetRowPosition subroutine
				// is needed.
				BaseGridNode gridNode = this.GetParent<BaseGridNode>();
				if (InsideGridColumnsNode)
				{
					BaseGridNode.GridType_Enum gridType = gridNode.GridType;
					if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
						result.AppendFormat("\r\n\t&{0} = False", gridNode.GetVariableNameFromId("Reload"));
					if (NeedSetRowPositionSubrutine)
						gridNode.SetSelectedKeysSource(result);
				}
				result.AppendFormat("\r\n\t{0}.Visible=True", panelNode.GetControlNameFromId("TableConditionalConfirm"));
				result.Append("\r\nElse");
				result.AppendFormat("\r\n\tDo {0}", userSubName);
				result.Append("\r\nEndIf");
			}

			// With no security fields and no non-empty Condition, the body is returned unwrapped.
			bool hasCondition = Condition != null && !string.IsNullOrEmpty(Condition.Data);
			if (!HasSecurityEnabled && !hasCondition)
				return result.ToString();

			StringBuilder securedResult = new StringBuilder();
			List<string> conditions = new List<string>();
			if (HasSecurityEnabled)
			{
				// Builds a new activity list with exactly one item and calls the authorization
				// procedure on it, so Item(1) holds that item's result.
				string activityList = ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList");
				securedResult.AppendLine("&" + activityList + " = new()");
				securedResult.AppendLine(GenerateSecuritySDTLoadCode(""));
				securedResult.AppendLine("K2BIsAuthorizedActivityList.Call(&" + activityList + ")");
				conditions.Add("&" + activityList + ".Item(1).IsAuthorized");
			}
			if (hasCondition)
				conditions.Add("(" + Condition.Data + ")");

			// Conditions are joined with " and ". For example, security plus Condition "&Mode = 1"
			// gives "If &<list>.Item(1).IsAuthorized and (&Mode = 1)".
			securedResult.AppendLine("If " + string.Join(" and ", conditions));
			securedResult.AppendLine(result.ToString());
			securedResult.AppendLine();
			securedResult.AppendLine("EndIf");

			return securedResult.ToString();
		}

		/// <summary>
		/// Both method hooks return fixed answers: no parameter list here, and false for keeping
		/// user parameters.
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
		/// Adds this action's authorization item to the shared activity list and hides the control
		/// when the item at beforeIndex is not authorized. Exactly one item is added, so afterIndex
		/// is beforeIndex + 1; for example 3 in gives Item(3) and 4 out. Without security the base
		/// class decides.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder loadSDTsb = new StringBuilder();
				loadSDTsb.Append(GenerateSecuritySDTLoadCode(tabs));
				loadSDT = loadSDTsb.ToString();

				StringBuilder checkPermissionSB = new StringBuilder();
				checkPermissionSB.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((WebFormNode)(this.FormDesignerPart.RootElement)).GetVariableNameFromId("ActivityList"), beforeIndex, tabs);
				checkPermissionSB.AppendFormat("\r\n{1}\t{0}.Visible = False", this.ControlName, tabs);
				checkPermissionSB.AppendFormat("\r\n{0}EndIf", tabs);

				checkPermission = checkPermissionSB.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			else
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}

		/// <summary>
		/// Returns initialization code for one event type, or an empty string. Smooth-UX panels
		/// initialize in Refresh and not in Start, and other panels do the opposite. Actions in
		/// grid columns or freestyle sections are initialized only in Load. For example, a
		/// grid-column action on a non-smooth panel produces code only for Load. Combo actions, and
		/// actions whose ActionsNode initializes them, yield nothing.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool smoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			if (event_type == Event_Type.Refresh && !smoothUX)
				return string.Empty;

			if (event_type == Event_Type.Start && smoothUX)
				return string.Empty;

			if (this.IsComboAction)
				return string.Empty;

			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			if (Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				return string.Empty;

			GenerateActionInitializationCode(tabs, sb);

			return sb.ToString();
		}

		/// <summary>
		/// Dispatches on Type; any type other than Image, Text or Button appends nothing.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			switch (this.Type)
			{
				case ActionTypeEnum.Image:
					{
						GenerateImageActionInitializationCode(tabs, sb);
						break;
					}

				case ActionTypeEnum.Text:
					{
						GenerateTextActionInitializationCode(tabs, sb);
						break;
					}

				case ActionTypeEnum.Button:
					{
						GenerateButtonActionInitializationCode(tabs, sb);
						break;
					}

				default: return;
			}
		}

		/// <summary>
		/// Appends a line that makes the control visible, indented by tabs plus one more tab.
		/// </summary>
		public void ShowAction(string tabs, StringBuilder sb)
		{
			sb.Append(string.Format("\r\n	{1}{0}.Visible = True", this.ControlName, tabs));
		}

		/// <summary>
		/// Combo members are removed from the combo variable by InternalName instead of being
		/// hidden. Other actions get Visible = False.
		/// </summary>
		public void HideAction(string tabs, StringBuilder sb)
		{
			if (this.IsComboAction)
			{
				ComboNode comboNode = this.Parent as ComboNode;
				sb.AppendLine("&" + comboNode.GetVariableNameFromId("Combo") + ".RemoveItem(\"" + this.InternalName + "\")");
				return;
			}
			sb.AppendLine(string.Format("\r\n{1}{0}.Visible = False", this.ControlName, tabs));
		}

		/// <summary>
		/// With a non-empty Condition, the true branch turns Visible or Enabled on, as DisableType
		/// picks, and sets the tooltip; the false branch turns it off and clears the tooltip.
		/// Without a condition only a non-empty tooltip is written.
		/// </summary>
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Data))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Data, tabs);
				sb.AppendFormat("\r\n	{1}{0}.{2} = True", this.ControlName, tabs, (this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled"));

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n	{2}{0}.TooltipText = \"{1}\"" , this.ControlName, this.Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n	{1}{0}.{2} = False", this.ControlName, tabs, (this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled"));
				sb.AppendFormat("\r\n	{1}{0}.TooltipText = \"\"", this.ControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ControlName, this.Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// Text actions set the generated variable rather than a control. The caption is assigned
		/// as a quoted literal; on a false condition the variable is blanked, switched off and its
		/// tooltip cleared.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			string variableName = this.GetVariableNameFromId(this.VariableInternalId);

			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Data))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Data, tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", variableName, this.Caption, tabs);
				sb.AppendFormat("\r\n{1}	&{0}.{2} = True", variableName, tabs, (this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled"));

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", variableName, this.Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}	&{0} = !\"\"", variableName, tabs);
				sb.AppendFormat("\r\n{1}	&{0}.{2} = False", variableName, tabs, (this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled"));
				sb.AppendFormat("\r\n{1}	&{0}.Tooltiptext = \"\"", variableName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);

			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", variableName, this.Caption, tabs);

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", variableName, this.Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// Loads Image into the control. On a false condition it first loads DisableImage when that
		/// is set, then switches the control off. Image must be set here, since its name is read
		/// before anything else.
		/// </summary>
		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			string imageRef = this.Image.GetName(this.FormDesignerPart.Model);

			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Data))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Data, tabs);
				sb.AppendFormat("\r\n	{2}{0}.FromImage({1})", this.ControlName, imageRef, tabs);
				sb.AppendFormat("\r\n	{1}{0}.{2} = True", this.ControlName, tabs, (this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled"));

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n	{2}{0}.TooltipText = \"{1}\"", this.ControlName, this.Tooltip, tabs);
				}

				sb.AppendFormat("\r\n{0}Else", tabs);
				if (this.DisableImage != null)
				{
					sb.AppendFormat("\r\n	{2}{0}.FromImage({1})", this.ControlName, this.DisableImage.GetName(this.FormDesignerPart.Model), tabs);
				}
				sb.AppendFormat("\r\n	{1}{0}.{2} = False", this.ControlName, tabs, (this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled"));
				sb.AppendFormat("\r\n	{1}{0}.TooltipText = \"\"", this.ControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", this.ControlName, imageRef, tabs);

				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ControlName, this.Tooltip, tabs);
				}
			}
		}

		/// <summary>
		/// Actions anywhere under grid columns or a freestyle section count as initialized in Load.
		/// This test also gates NeedSetRowPositionSubrutine.
		/// </summary>
		private bool IsInitializedInLoadEvent()
		{
			return (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>());
		}

		#region "Helper functions"

		/// <summary>
		/// Checks grid placement only: an ActionsNode parent whose parent is a BaseGridNode, or a
		/// ComboNode inside such an ActionsNode.
		/// </summary>
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				if (this.Parent is ActionsNode && this.Parent.GetParent() is BaseGridNode)
				{
					return true;
				}
				if (this.Parent is ComboNode && this.Parent.GetParent() is ActionsNode)
				{
					return (this.Parent.GetParent().GetParent() is BaseGridNode);
				}
				return false;
			}
		}

		/// <summary>
		/// True for conditional confirm on an action initialized in Load within a grid that is not
		/// nested. The &amp;&amp; short-circuits, so the grid lookup runs only after the first two
		/// tests pass.
		/// </summary>
		internal bool NeedSetRowPositionSubrutine
		{
			get
			{
				return (this.Confirm == ConfirmTypeEnum.Conditional) && IsInitializedInLoadEvent() && !((BaseGridNode)(this.GetParent<BaseGridNode>())).IsNestedGrid;
			}
		}

		/// <summary>
		/// Parent or grandparent test, so an action in a combo inside an ActionsNode also counts.
		/// </summary>
		private bool InsideActionsNode
		{
			get
			{
				return ((this.Parent is ActionsNode) || (this.Parent.GetParent() is ActionsNode));
			}
		}

		/// <summary>
		/// Parent or grandparent test, so one extra level between the action and the grid columns
		/// still counts.
		/// </summary>
		private bool InsideGridColumnsNode
		{
			get
			{
				return ((this.Parent is GridColumnsNode) || (this.Parent.GetParent() is GridColumnsNode));
			}
		}
		#endregion

		/// <summary>
		/// Any single non-empty security field is enough.
		/// </summary>
		protected bool HasSecurityEnabled
		{
			get
			{
				return (!string.IsNullOrEmpty(this.ActivityName) || !string.IsNullOrEmpty(this.TransactionName) || !string.IsNullOrEmpty(this.EntityName));
			}
		}

		/// <summary>
		/// Select lets event code be generated; Enter stops it.
		/// </summary>
		public enum EventTypeEnum
		{
			Select, Enter
		}

		/// <summary>
		/// Emits lines that build one authorization item from the security properties and add it to
		/// the panel's activity list; returns null when security is off. The entity, transaction
		/// and activity names are quoted literals, the program name comes from &amp;Pgmname, and
		/// StandardActivityType is written as a member name.
		/// </summary>
		internal string GenerateSecuritySDTLoadCode(string tabs)
		{
			if (this.HasSecurityEnabled)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.AppendFormat("\r\n{1}&{0} = new K2BActivityList.K2BActivityListItem()", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), tabs);
				sb.AppendFormat("\r\n{2}&{0}.Activity.EntityName = !\"{1}\"", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), this.EntityName, tabs);
				sb.AppendFormat("\r\n{2}&{0}.Activity.TransactionName = !\"{1}\"", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), this.TransactionName, tabs);
				sb.AppendFormat("\r\n{2}&{0}.Activity.UserActivityType = !\"{1}\"", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), this.ActivityName, tabs);
				sb.AppendFormat("\r\n{1}&{0}.Activity.PgmName = &Pgmname", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), tabs);
				sb.AppendFormat("\r\n{1}&{0}.Activity.StandardActivityType = K2BStandardActivityType.{2}", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), tabs, this.StandardActivityType);
				sb.AppendFormat("\r\n{2}&{0}.Add(&{1})", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), tabs);
				return sb.ToString();
			}
			return null;
		}
	}
}
