/*
 * Defines a designer node for an action, storing its caption, images, row selection and
 * confirmation settings in the node's property bag. It supplies defaults for some of those
 * properties and generates source text for its event, its user subroutine and its confirmation
 * subroutine. The main event calls the user subroutine, and in confirming modes it also calls the
 * confirmation subroutine before prompting. Generation emits nothing when the node is not
 * included, and the user subroutine body depends on whether the node's grandparent is a grid.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Properties;
using Artech.Architecture.Common.Services;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.ImageLink, ControlVisibilityType_Enum.Source | ControlVisibilityType_Enum.Variable, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}

		/// <summary>
		/// Only affects generation when IsGridAssociated holds: SelectedRows then yields the
		/// commented For Each Selected Line template in GenerateActionUserSubroutine.
		/// </summary>
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		[Category("Confirm")]
		[NodePropertyDefinition]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		/// <summary>
		/// Its default comes from the panel designer settings through GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Confirm")]
		[NodePropertyDefinition]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		#region INodeIsVisibleProperty

		/// <summary>
		/// Accepts every property here; being virtual, derived nodes may narrow this.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		#endregion
		#region INodeGetDefaultValue

		/// <summary>
		/// Reports whether a default was produced: value stays null and false is returned for any
		/// property not matched below. The designer settings are fetched on every call, even when
		/// the property needs none of them.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			// Description takes InternalName as is, while Caption inserts a space at each
			// lower-to-upper case boundary, so "SaveOrder" becomes "Save Order" and "URLLink"
			// stays unchanged.
			if (propertyName == "Description")
				value = this.InternalName;
			else if (propertyName == "Caption")
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			else if (propertyName == "ConfirmMessage")
				value = settings.ConfirmMessage;

			// A null ConfirmMessage in the settings also reports no default.
			return value != null;
		}

		#endregion

		#region INodeValidProperty

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		#endregion

		#region UDM

		/// <summary>
		/// Returns a hint comment only for Conditional; every other Confirm value gives null,
		/// although GenerateActionMainEvent emits a Do of this subroutine for any Confirm other
		/// than None.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm form = this.FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}

		/// <summary>
		/// Yields null when the node is not included, an empty string when included without a
		/// selected-rows grid, and otherwise a fully commented-out example body.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			if (this.IsIncluded())
			{
				if (RowSelection == RowSelectionEnum.SelectedRows && this.IsGridAssociated())
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendLine("/*");
					sb.AppendLine("// The event must follow the format shown below:");
					sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
					sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
					sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
					// Parent.Parent is the grid node, which IsGridAssociated has already checked.
					sb.AppendLine(String.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
					sb.AppendLine("\tItemProcedure.Call()");
					sb.AppendLine("EndFor");
					sb.AppendLine("GlobalProcedure.Call()");
					sb.AppendLine("*/");
					return sb.ToString();
				}
				else
					return String.Empty;
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (!this.IsIncluded())
				return null;

			StringBuilder sbMethod = new StringBuilder();
			// The whole event body sits between Composite and EndComposite.
			sbMethod.AppendLine("Composite");
			// With confirmation, the flag is first set True and the message assigned, then the
			// user section and the confirmation subroutine run and may clear the flag. Only if the
			// flag is still set is the user prompted.
			if (this.Confirm != ConfirmTypeEnum.None)
			{
				SDForm form = this.FormDesignerPart.RootElement as SDForm;

				sbMethod.AppendLine(String.Concat("&", form.GetVariableNameFromId("ConfirmationRequired"), " = True"));
				sbMethod.AppendLine(String.Concat("&", form.GetVariableNameFromId("ConfirmMessage"), " = \"", this.ConfirmMessage, "\""));
				UserMethodGeneratorHelper agh = new UserMethodGeneratorHelper("ConfirmationRequired");
				sbMethod.AppendLine(agh.GetUserSectionStart());
				sbMethod.AppendLine(agh.GetUserSectionEnd());
				sbMethod.AppendLine(String.Concat("Do ", this.GetEventNameFromId("UserConfirmationRequired")));

				sbMethod.AppendLine(String.Concat("If &", form.GetVariableNameFromId("ConfirmationRequired")));
				sbMethod.AppendLine(String.Concat("&", form.GetVariableNameFromId("ConfirmResponse"), " = Interop.Confirm(&", form.GetVariableNameFromId("ConfirmMessage"), ")"));
				sbMethod.AppendLine("EndIf");

				// The action runs when no confirmation was required or the user accepted; e.g.
				// flag False skips the prompt and runs the action directly.
				sbMethod.AppendLine(String.Concat("If not &", form.GetVariableNameFromId("ConfirmationRequired"), " or &", form.GetVariableNameFromId("ConfirmResponse")));
				
				AppendActionImplementationUserMethod(sbMethod);

				sbMethod.AppendLine("EndIf");
			}
			else
			{
				AppendActionImplementationUserMethod(sbMethod);
			}
			sbMethod.AppendLine("EndComposite");

			return sbMethod.ToString();
		}

		/// <summary>
		/// Shared by both branches so the ActionImplementation user section and the Do of the user
		/// subroutine always appear in the same order.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper agh = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(agh.GetUserSectionStart());
			sbMethod.AppendLine(agh.GetUserSectionEnd());
			sbMethod.AppendLine(String.Concat("Do ", this.GetEventNameFromId("UserSub")));
		}

		private bool IsGridAssociated()
		{
			// True only when the grandparent node is a BaseGridNode; the null checks cover nodes
			// without a parent or grandparent.
			return (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent is BaseGridNode);
		}

		#endregion

		/// <summary>
		/// No parameters are generated for any method.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// User-edited parameters are not kept for any method.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type, regardless of its settings.
			return 20915;
		}
	}
}
