/*
 * Defines a designer node for a standalone action that produces source text for the subroutine and
 * event declared in its class attributes. Its properties are stored by name through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue fills in fallbacks for Caption,
 * ConfirmMessage and Description. GenerateActionMainEvent builds the event body, adding a
 * confirmation prompt unless Confirm is None, and each path ends by calling the user subroutine.
 * GenerateActionUserSubroutine fills that subroutine with a commented For Each Selected Line
 * template when the node's grandparent is a grid and RowSelection is not None.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.None, ControlVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		#region Properties
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public string Caption
		{
			// The string key must match the case label in GetDefaultValue for the default to
			// apply.
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition()]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition()]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
		[NodePropertyDefinition()]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}
		[Category("Confirm")]
		[NodePropertyDefinition()]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[Category("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}
		#endregion

		#region Methods
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The settings are read on every call, even for names that do not use them.
			SDPanelDesignerSettings sdPanelDesignerSettings = ((FormDesignerPart)base.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			switch (propertyName)
			{
			case "Caption":
				// Inserts a space wherever a lowercase letter is followed by an uppercase one, so
				// "DeleteCustomer" becomes "Delete Customer". "UpdateXMLData" becomes "Update
				// XMLData", because the capitals inside "XML" are not split.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				break;
			case "ConfirmMessage":
				value = sdPanelDesignerSettings.ConfirmMessage;
				break;
			case "Description":
				value = InternalName;
				break;
			default:
				value = null;
				break;
			}
			// Returns false for any unlisted name. It also returns false when a listed case yields
			// null, such as a null ConfirmMessage in the settings.
			return value != null;
		}
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}
		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only the Conditional type gets a hint telling the user to set the
			// ConfirmationRequired variable. Every other type returns null.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm sDForm = base.FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + sDForm.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// An excluded node yields null. An included node without a grid row selection yields
			// string.Empty instead.
			if (!base.IsIncluded())
			{
				return null;
			}
			if (IsGridAssociated() && RowSelection != RowSelectionEnum.None)
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("/*");
				stringBuilder.AppendLine("// The event must follow the format shown below:");
				stringBuilder.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
				stringBuilder.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
				stringBuilder.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
				// The grid name comes from the same grandparent node that IsGridAssociated
				// checked.
				stringBuilder.AppendLine(string.Format("For Each Selected Line in {0}", ((BaseDesignerNode)((BaseDesignerNode)base.Parent).Parent).GetControlNameFromId("Grid")));
				stringBuilder.AppendLine("\tItemProcedure.Call()");
				stringBuilder.AppendLine("EndFor");
				stringBuilder.AppendLine("GlobalProcedure.Call()");
				stringBuilder.AppendLine("*/");
				return stringBuilder.ToString();
			}
			return string.Empty;
		}
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (!base.IsIncluded())
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("Composite");
			// Both non-None types set ConfirmationRequired to True first. The user section and the
			// UserConfirmationRequired call that follow can then clear it before the prompt is
			// shown.
			if (Confirm != ConfirmTypeEnum.None)
			{
				SDForm sDForm = base.FormDesignerPart.RootElement as SDForm;
				stringBuilder.AppendLine("&" + sDForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
				// The message is placed inside double quotes exactly as stored, with no escaping.
				stringBuilder.AppendLine("&" + sDForm.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");
				UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
				stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
				stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
				stringBuilder.AppendLine("Do " + base.GetEventNameFromId("UserConfirmationRequired"));
				stringBuilder.AppendLine("If &" + sDForm.GetVariableNameFromId("ConfirmationRequired"));
				stringBuilder.AppendLine("&" + sDForm.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + sDForm.GetVariableNameFromId("ConfirmMessage") + ")");
				stringBuilder.AppendLine("EndIf");
				// The action runs when no confirmation was required, or when the user accepted the
				// prompt.
				stringBuilder.AppendLine("If not &" + sDForm.GetVariableNameFromId("ConfirmationRequired") + " or &" + sDForm.GetVariableNameFromId("ConfirmResponse"));
				AppendActionImplementationUserMethod(stringBuilder);
				stringBuilder.AppendLine("EndIf");
			}
			else
			{
				AppendActionImplementationUserMethod(stringBuilder);
			}
			stringBuilder.AppendLine("EndComposite");
			return stringBuilder.ToString();
		}
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			// Emits an empty pair of user-section markers for the action code, followed by a call
			// to the UserSub subroutine.
			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			sbMethod.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + base.GetEventNameFromId("UserSub"));
		}
		private bool IsGridAssociated()
		{
			// Returns true only when the grandparent is a BaseGridNode. The parent itself is cast
			// to BaseDesignerNode before the check.
			return ((BaseDesignerNode)base.Parent).Parent != null && ((BaseDesignerNode)base.Parent).Parent is BaseGridNode;
		}

		/// <summary>
		/// No parameter text is produced for any generated method.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		/// <summary>
		/// Returns false for every method definition.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		#region Overrides of BaseDesignerNode
		public override int GetHelpPageId()
		{
			return 20915;
		}
		#endregion
	}
}
