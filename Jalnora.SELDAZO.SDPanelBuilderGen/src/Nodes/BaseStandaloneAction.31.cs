/*
 * Defines an abstract designer node for a standalone action, exposing caption, image,
 * row-selection and confirmation properties, and generates source text for its event and user
 * subroutine. Each property reads and writes through the base node's property bag by name, and
 * GetDefaultValue supplies the defaults for caption, confirm message and description.
 * GenerateActionMainEvent wraps the action in a Composite block; unless Confirm is Never, it first
 * sets the confirmation variables, runs the confirmation subroutine, prompts, and only then runs
 * the action. GenerateActionUserSubroutine emits a commented-out For Each template when the node
 * sits under a grid with iterator row selection. Both generators return null when the node is not
 * included.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDefAttribute("UserSub", MethodType_Enum.Lexer, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDefAttribute("Event", MethodType_Enum.Action, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : ObjectDesigner.UDM.BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}

		[NodePropertyDefinitionAttribute]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		[NodePropertyDefinitionAttribute]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		[NodePropertyDefinitionAttribute]
		[Category("Confirm")]
		[BaseDesignerNodeVisibleResolverAttribute("Confirm")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The settings are read on every call, even for properties that ignore them.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (propertyName == "ConfirmMessage")
			{
				value = settings.ConfirmMessage;
			}
			else if (propertyName == "Caption")
			{
				// Caption defaults to the InternalName with a space inserted at each
				// lowercase-to-uppercase boundary. For example, "SaveCustomer" becomes "Save
				// Customer", while "URLName" has no such boundary and stays unchanged.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "Description")
			{
				// Unlike Caption, which reads InternalName from the passed bag, Description uses
				// this node's own InternalName.
				value = InternalName;
			}
			else
			{
				value = null;
			}

			// Reports no default for unknown properties, and also for ConfirmMessage when the
			// settings value is null.
			return (value != null);
		}

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementerAttribute("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only Conditional yields a hint comment for the confirmation subroutine; every other
			// Confirm value returns null.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm sdform = this.FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + sdform.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementerAttribute("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			if (!IsIncluded())
				return null;

			// The grid check looks at the grandparent node, so the template appears only when the
			// action is nested exactly two levels under a grid node.
			if (this.IsGridAssociated() && RowSelection == RowSelectionEnum.IteratorFor)
			{
				StringBuilder sbUserSub = new StringBuilder();

				// The template is enclosed in a block comment, so it serves as guidance and does
				// not run as generated code.
				sbUserSub.AppendLine("/*");
				sbUserSub.AppendLine("// The event must follow the format shown below:");
				sbUserSub.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
				sbUserSub.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
				sbUserSub.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");

				BaseGridNode gridNode = this.Parent.Parent as BaseGridNode;
				string gridItemName = gridNode.GetControlNameFromId("Grid");

				sbUserSub.AppendLine(String.Format("For Each Selected Line in {0}", gridItemName));
				sbUserSub.AppendLine("\tItemProcedure.Call()");
				sbUserSub.AppendLine("EndFor");

				sbUserSub.AppendLine("GlobalProcedure.Call()");

				sbUserSub.AppendLine("*/");
				return sbUserSub.ToString();
			}
			// An included action without the grid template returns an empty string, whereas an
			// excluded action returns null.
			return String.Empty;
		}

		[BaseDesignerNodeMethodImplementerAttribute("Event")]
		public string GenerateActionMainEvent()
		{
			if (!IsIncluded())
				return null;

			StringBuilder sbMethod = new StringBuilder();
			SDForm sdform;

			sbMethod.AppendLine("Composite");

			if (Confirm == ConfirmTypeEnum.Never)
			{
				AppendActionImplementationUserMethod(sbMethod);
			}
			else
			{
				sdform = this.FormDesignerPart.RootElement as SDForm;

				// ConfirmationRequired is set to True before the user section and the
				// UserConfirmationRequired call, so code placed there can turn the prompt off.
				sbMethod.AppendLine("&" + sdform.GetVariableNameFromId("ConfirmationRequired") + " = True");
				// The ConfirmMessage property value is copied verbatim between double quotes in
				// the generated assignment.
				sbMethod.AppendLine("&" + sdform.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"");

				UserMethodGeneratorHelper userSectionIf = new UserMethodGeneratorHelper("ConfirmationRequired");
				sbMethod.AppendLine(userSectionIf.GetUserSectionStart());
				sbMethod.AppendLine(userSectionIf.GetUserSectionEnd());
				sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));

				// The prompt runs only while ConfirmationRequired is still true, and it stores the
				// user's answer in ConfirmResponse.
				sbMethod.AppendLine("If &" + sdform.GetVariableNameFromId("ConfirmationRequired"));
				sbMethod.AppendLine("&" + sdform.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + sdform.GetVariableNameFromId("ConfirmMessage") + ")");
				sbMethod.AppendLine("EndIf");

				// The action runs when no confirmation was required or when the user accepted the
				// prompt.
				sbMethod.AppendLine("If not &" + sdform.GetVariableNameFromId("ConfirmationRequired") + " or &" + sdform.GetVariableNameFromId("ConfirmResponse"));
				AppendActionImplementationUserMethod(sbMethod);
				sbMethod.AppendLine("EndIf");
			}

			sbMethod.AppendLine("EndComposite");

			return sbMethod.ToString();
		}

		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			// Emits an empty user section between its start and end markers, followed by a Do call
			// to the generated UserSub subroutine.
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(userSection.GetUserSectionStart());
			sbMethod.AppendLine(userSection.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// The BaseGridNode type test alone already yields false for a null grandparent, but
			// Parent itself must not be null.
			return ((this.Parent.Parent != null) && (this.Parent.Parent is BaseGridNode));
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// The generated methods have no parameters.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// User-edited parameters are not preserved when the methods are regenerated.
			return false;
		}

		public override int GetHelpPageId()
		{
			// Returns a fixed help page identifier for this node type.
			return 20915;
		}
	}
}
