/*
 * Defines a standalone action node for a panel designer. Its properties are stored by name through
 * GetPropertyValue and SetPropertyValue. Default values come from the node's internal name or from
 * the form's designer settings. Three generator methods, bound by their implementer attributes,
 * emit source text for the action's main event, its user subroutine and its confirmation
 * subroutine. The main event wraps the action call in a Composite block and, when confirmation is
 * enabled, guards it with a prompt whose variable names are resolved through the root SDForm.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.BL;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.UIUtil;
using Jalnora.Udm.Framework;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Action", ControlType_Enum.RWD, ControlVisibilityType_Enum.FirstClass, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Main, MethodVisibilityType_Enum.Event, "'E_{InternalName}'", false)]
	[MethodDef("UserSub", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Caption
		{
			// The string keys must match the property names tested in GetDefaultValue, or the
			// default for that property is never supplied.
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string ConfirmMessage
		{
			// Can be null; GenerateActionMainEvent treats null as an empty message.
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		[Category("MultiRow")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		/// <summary>
		/// Every property is reported visible here; subclasses can override this to hide
		/// properties.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The settings are read before the property name is checked, so they are fetched on
			// every call, including for properties that do not use them.
			SDPanelDesignerSettings settingsProperties = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			if (StringComparer.Ordinal.Equals(propertyName, "Caption"))
			{
				// A space is inserted only where a lowercase letter is followed by an uppercase
				// one, so "SaveOrder" becomes "Save Order" while "NewHTTPItem" becomes "New
				// HTTPItem". The name is read from the supplied property bag, not from this node.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (StringComparer.Ordinal.Equals(propertyName, "Description"))
			{
				value = InternalName;
			}
			else if (StringComparer.Ordinal.Equals(propertyName, "ConfirmMessage"))
			{
				value = settingsProperties.ConfirmMessage;
			}
			else
			{
				value = null;
			}
			// A null result means no default was supplied, either because the name is not handled
			// or because the settings hold no confirm message.
			return value != null;
		}

		/// <summary>
		/// Every value is accepted for every property unless a subclass overrides this.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "By design.")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only Conditional mode gets a body: a comment naming the variable the user code
			// should set. Other modes return null.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm sDForm = FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + sDForm.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			if (!IsIncluded())
			{
				return null;
			}
			// The row-selection template is emitted only when the direct parent is a grid node and
			// selection is enabled. Otherwise the result is an empty string, unlike the null
			// returned when the node is not included.
			if (IsGridAssociated() && RowSelection != RowSelectionEnum.None)
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("/*");
				stringBuilder.AppendLine("// The event must follow the format shown below:");
				stringBuilder.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
				stringBuilder.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
				stringBuilder.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
				// The grid's control name is resolved through the parent, so the template names
				// the actual grid this action belongs to.
				stringBuilder.AppendLine(string.Format("For Each Selected Line in {0}", Parent.GetControlNameFromId("Grid")));
				stringBuilder.AppendLine("\tItemProcedure.Call()");
				stringBuilder.AppendLine("EndFor");
				stringBuilder.AppendLine("GlobalProcedure.Call()");
				stringBuilder.AppendLine("*/");
				return stringBuilder.ToString();
			}
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "By design.")]
		public string GenerateActionMainEvent()
		{
			if (!IsIncluded())
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("Composite");
			// Any mode other than None, Conditional included, sets the required flag to True
			// first. The UserConfirmationRequired subroutine called afterwards is where
			// Conditional mode can clear that flag.
			if (Confirm != ConfirmTypeEnum.None)
			{
				SDForm sDForm = FormDesignerPart.RootElement as SDForm;
				stringBuilder.AppendLine("&" + sDForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
				// The message is placed inside double quotes, with each quote character in
				// ConfirmMessage doubled so the generated string literal stays intact.
				stringBuilder.AppendLine("&" + sDForm.GetVariableNameFromId("ConfirmMessage") + " = \"" + (ConfirmMessage ?? string.Empty).Replace("\"", "\"\"") + "\"");
				// The empty ConfirmationRequired user section sits after the flag and message
				// assignments and before the Do call, so code placed there runs before the
				// confirmation subroutine.
				UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
				stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
				stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
				stringBuilder.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));
				stringBuilder.AppendLine("If &" + sDForm.GetVariableNameFromId("ConfirmationRequired"));
				stringBuilder.AppendLine("&" + sDForm.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + sDForm.GetVariableNameFromId("ConfirmMessage") + ")");
				stringBuilder.AppendLine("EndIf");
				// The action runs when confirmation is not required or when the user accepted the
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

		/// <summary>
		/// Shared by both branches of the main event. It emits an empty ActionImplementation user
		/// section followed by a call to the UserSub subroutine.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			sbMethod.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// Only the immediate parent's type is checked; a grid further up the tree does not
			// count.
			return Parent != null && Parent is BaseGridNode;
		}

		/// <summary>
		/// No parameters are generated for any of this node's methods.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public override int GetHelpPageId()
		{
			return 20915;
		}
	}
}
