/*
 * Describes a standalone action node in the panel designer and generates the source text for its
 * event and user subroutine. Its properties are read and written through the node's property bag,
 * and GetDefaultValue fills in Description, Caption and ConfirmMessage when no value has been set.
 * GenerateActionMainEvent wraps the action in a Composite block. When Confirm is not None, that
 * block first sets the confirmation variables, calls the UserConfirmationRequired subroutine,
 * prompts the user, and runs the action only if confirmation is not needed or the user accepts.
 * Every generator returns null when IsIncluded() is false.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.Objects;
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", false)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Caption { get => GetPropertyValue<String>(); set => SetPropertyValue(value); }
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image { get => GetPropertyValue<KBObjectReference>(); set => SetPropertyValue(value); }
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisabledImage { get => GetPropertyValue<KBObjectReference>(); set => SetPropertyValue(value); }
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection { get => GetPropertyValue<RowSelectionEnum>(); set => SetPropertyValue(value); }
		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm { get => GetPropertyValue<ConfirmTypeEnum>(); set => SetPropertyValue(value); }
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[Category("Confirm")]
		public string ConfirmMessage { get => GetPropertyValue<String>(); set => SetPropertyValue(value); }

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) => true;

		/// <summary>
		/// Returns true only when a default was produced, so any other property name yields false
		/// with a null value.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			value = null;
			if (propertyName == "Description")
				value = this.InternalName;
			else if (propertyName == "Caption")
				value = Regex.Replace(properties.GetPropertyValue<String>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			else if (propertyName == "ConfirmMessage")
			{
				// Taken from the designer-wide settings; if that setting is null, the method
				// reports no default.
				value = settings.ConfirmMessage;
			}
			return (value != null);
		}

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value) => true;

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only the Conditional confirm type gets a body, a hint comment naming the variable
			// the user code should set; the other types return null.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				var form = this.FormDesignerPart.RootElement as SDForm;
				return $"//Use the &{form.GetVariableNameFromId("ConfirmationRequired")} variable to determine if confirmation should be required.";
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			if (IsIncluded())
			{
				// The template applies only when the node's grandparent is a grid and the action
				// runs for all rows. An included action without it returns an empty string,
				// whereas a non-included one returns null.
				if (IsGridAssociated() && this.RowSelection == RowSelectionEnum.DoForAll)
				{
					StringBuilder sbUserSub = new StringBuilder();
					sbUserSub.AppendLine("/*");
					sbUserSub.AppendLine("// The event must follow the format shown below:");
					sbUserSub.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
					sbUserSub.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
					sbUserSub.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
					// The grid's control name is resolved on the grandparent, the same node
					// IsGridAssociated checks.
					sbUserSub.AppendLine(String.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
					sbUserSub.AppendLine("\tItemProcedure.Call()");
					sbUserSub.AppendLine("EndFor");
					sbUserSub.AppendLine("GlobalProcedure.Call()");
					sbUserSub.AppendLine("*/");
					return sbUserSub.ToString();
				}
				return String.Empty;
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (IsIncluded())
			{
				StringBuilder sbMethod = new StringBuilder();
				sbMethod.AppendLine("Composite");
				if (this.Confirm != ConfirmTypeEnum.None)
				{
					var form = this.FormDesignerPart.RootElement as SDForm;
					// Confirmation defaults to required before the user section and the
					// UserConfirmationRequired call, so user code there can switch it off.
					sbMethod.AppendLine($"&{form.GetVariableNameFromId("ConfirmationRequired")} = True");
					sbMethod.AppendLine($"&{form.GetVariableNameFromId("ConfirmMessage")} = \"{this.ConfirmMessage}\"");
					UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ConfirmationRequired");
					sbMethod.AppendLine(helper.GetUserSectionStart());
					sbMethod.AppendLine(helper.GetUserSectionEnd());
					sbMethod.AppendLine($"Do {this.GetEventNameFromId("UserConfirmationRequired")}");
					sbMethod.AppendLine($"If &{form.GetVariableNameFromId("ConfirmationRequired")}");
					sbMethod.AppendLine($"&{form.GetVariableNameFromId("ConfirmResponse")} = Interop.Confirm(&{form.GetVariableNameFromId("ConfirmMessage")})");
					sbMethod.AppendLine("EndIf");
					// The action runs when confirmation was turned off or the prompt returned
					// true; if the user declines, nothing runs.
					sbMethod.AppendLine($"If not &{form.GetVariableNameFromId("ConfirmationRequired")} or &{form.GetVariableNameFromId("ConfirmResponse")}");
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
			return null;
		}

		/// <summary>
		/// Emits an empty, named user section followed by the UserSub call, so code the user places
		/// between the markers runs just before the subroutine.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(helper.GetUserSectionStart());
			sbMethod.AppendLine(helper.GetUserSectionEnd());
			sbMethod.AppendLine($"Do {this.GetEventNameFromId("UserSub")}");
		}

		/// <summary>
		/// Looks at the grandparent rather than the direct parent.
		/// </summary>
		private bool IsGridAssociated()
		{
			return this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
		}

		/// <summary>
		/// Generated methods take no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Reports false, meaning user-edited parameters are not kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		public override int GetHelpPageId()
		{
			return 20915;
		}

	}
}
