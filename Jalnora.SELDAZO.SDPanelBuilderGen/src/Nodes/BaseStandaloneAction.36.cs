/*
 * Describes a standalone action node in the panel designer: its editable properties, default
 * values for some of them, and the text of the generated event and user subroutine. Each property
 * is read and written by name through the base node's property bag. GenerateActionMainEvent wraps
 * the action in a Composite block and, unless Confirm is Never, runs a confirmation step before
 * calling the user subroutine. GenerateActionUserSubroutine emits a commented For Each Selected
 * Line template only when the action's grandparent is a grid node and row selection is enabled.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.NodeBehaviour;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Advanced;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.OnlyUser, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.Trigger, ControlVisibilityType_Enum.Default, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.OnlyUserAndLock, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		/// <summary>
		/// GetDefaultValue below handles the "Caption" name by spacing the InternalName at each
		/// lowercase-to-uppercase boundary.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Caption
		{
			get => GetPropertyValue<string>(nameof(Caption));
			set => SetPropertyValue(nameof(Caption), value);
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference Image
		{
			get => GetPropertyValue<KBObjectReference>(nameof(Image));
			set => SetPropertyValue(nameof(Image), value);
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference DisabledImage
		{
			get => GetPropertyValue<KBObjectReference>(nameof(DisabledImage));
			set => SetPropertyValue(nameof(DisabledImage), value);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection
		{
			get => GetPropertyValue<RowSelectionEnum>(nameof(RowSelection));
			set => SetPropertyValue(nameof(RowSelection), value);
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get => GetPropertyValue<ConfirmTypeEnum>(nameof(Confirm));
			set => SetPropertyValue(nameof(Confirm), value);
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string ConfirmMessage
		{
			get => GetPropertyValue<string>(nameof(ConfirmMessage));
			set => SetPropertyValue(nameof(ConfirmMessage), value);
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are fetched on every call, although only the ConfirmMessage branch uses
			// them.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (propertyName == "Caption")
			{
				// Only a lowercase letter followed by an uppercase one gets a space, so
				// "ShowDetails" becomes "Show Details" while "myHTTPCall" becomes "my HTTPCall"
				// and runs of capitals stay joined.
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "Description")
			{
				// Takes this node's own InternalName rather than the value in the passed property
				// bag, unlike the Caption branch.
				value = InternalName;
			}
			else if (propertyName == "ConfirmMessage")
			{
				value = settings.ConfirmMessage;
			}
			else
			{
				value = null;
			}
			// False means no default was produced, which includes a recognised name whose source
			// value is null, such as an unset ConfirmMessage in the settings.
			return value != null;
		}

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Always, Never and any other setting produce no body; only Conditional gets a hint
			// naming the variable the user code should set.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm rootElement = FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// Excluded actions give null, while included actions without a selectable grid give an
			// empty string, so the two cases stay distinguishable to the caller.
			if (!IsIncluded())
			{
				return null;
			}
			if (!IsGridAssociated() || RowSelection == RowSelectionEnum.None)
			{
				return string.Empty;
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("/*");
			stringBuilder.AppendLine("// The event must follow the format shown below:");
			stringBuilder.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
			stringBuilder.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
			stringBuilder.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
			// The cast is safe here because IsGridAssociated has just confirmed the grandparent is
			// a BaseGridNode.
			stringBuilder.AppendLine(string.Format("For Each Selected Line in {0}", (Parent.Parent as BaseGridNode).GetControlNameFromId("Grid")));
			stringBuilder.AppendLine("	ItemProcedure.Call()");
			stringBuilder.AppendLine("EndFor");
			stringBuilder.AppendLine("GlobalProcedure.Call()");
			stringBuilder.AppendLine("*/");
			return stringBuilder.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			StringBuilder stringBuilder;
			if (IsIncluded())
			{
				stringBuilder = new StringBuilder();
				SDForm sDForm;
				stringBuilder.AppendLine("Composite");
				// With Never the user subroutine is called directly, with no confirmation
				// variables or prompt.
				if (Confirm == ConfirmTypeEnum.Never)
				{
					AppendActionImplementationUserMethod(stringBuilder);
				}
				else
				{
					sDForm = (FormDesignerPart.RootElement as SDForm);
					// Confirmation starts as required, so unless the user section or the
					// UserConfirmationRequired subroutine clears it, the prompt is shown.
					stringBuilder.AppendLine("&" + sDForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
					stringBuilder.AppendLine("&" + sDForm.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");
					// Emits an empty user section named ConfirmationRequired between its start and
					// end markers, giving user code a place to set the variables before the check.
					UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
					stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
					stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
					stringBuilder.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));
					stringBuilder.AppendLine("If &" + sDForm.GetVariableNameFromId("ConfirmationRequired"));
					stringBuilder.AppendLine("&" + sDForm.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + sDForm.GetVariableNameFromId("ConfirmMessage") + ")");
					stringBuilder.AppendLine("EndIf");
					// The action runs when confirmation was switched off or the user accepted the
					// prompt; declining skips it.
					stringBuilder.AppendLine("If not &" + sDForm.GetVariableNameFromId("ConfirmationRequired") + " or &" + sDForm.GetVariableNameFromId("ConfirmResponse"));
					AppendActionImplementationUserMethod(stringBuilder);
					stringBuilder.AppendLine("EndIf");
				}
				stringBuilder.AppendLine("EndComposite");
				return stringBuilder.ToString();
			}
			return null;
		}

		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			// Shared by both branches of GenerateActionMainEvent so the ActionImplementation user
			// section and the call to the UserSub subroutine are emitted identically.
			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			sbMethod.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// Checks the grandparent, not the direct parent, matching the Parent.Parent cast in
			// GenerateActionUserSubroutine.
			if (Parent.Parent != null)
			{
				return Parent.Parent is BaseGridNode;
			}
			return false;
		}

		/// <summary>
		/// No generated method of this node declares parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false tells the generator not to preserve parameters the user edited on these
		/// methods.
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
