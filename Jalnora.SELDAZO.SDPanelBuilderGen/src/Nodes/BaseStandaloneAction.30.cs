/*
 * Defines a designer node for a standalone action in an SD panel: it holds caption, image,
 * row-selection and confirmation properties, supplies their defaults, and generates event and
 * subroutine source text. The class attributes declare a user subroutine, an abstract event and an
 * action control. Methods tagged with BaseDesignerNodeMethodImplementer produce the bodies for
 * those declared methods. GenerateActionMainEvent builds a Composite block that can set
 * confirmation variables, run the UserConfirmationRequired subroutine and prompt through
 * Interop.Confirm before emitting a Do of the UserSub name. GenerateActionUserSubroutine returns a
 * commented For Each template when the action sits under a grid with row selection.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.@internal, "'U_{InternalName}'")]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.protected_abstract, "'E_{InternalName}'")]
	[ControlDef("Action", ControlType_Enum.Textual, ControlVisibilityType_Enum.@private, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		/// <summary>
		/// Values are stored in the node's property bag; when unset, the default comes from
		/// GetDefaultValue, which splits the InternalName into words.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}
		public enum RowSelectionEnum
		{
			/// <summary>
			/// None(default option)
			/// </summary>
			None,
			/// <summary>
			/// Single 
			/// </summary>
			Single,
			/// <summary>
			/// Multiple 
			/// </summary>
			Multiple,
		}

		/// <summary>
		/// Only takes effect when the node's grandparent is a grid; GenerateActionUserSubroutine
		/// checks it together with IsGridAssociated.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("MultiRow")]
		public BaseStandaloneAction.RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		public enum ConfirmTypeEnum
		{
			/// <summary>
			/// No confirmation(default option)
			/// </summary>
			No,
			/// <summary>
			/// Unconditional
			/// </summary>
			Always,
			/// <summary>
			/// Confirm depending on the value of the &ConfirmationRequired variable(which can be assigned in the UserConfirmationRequired subroutine)
			/// </summary>
			Conditional,
		}

		/// <summary>
		/// Selects the branch in GenerateActionMainEvent; Conditional also makes
		/// GenerateUserConfirmationRequiredSubroutine return a hint comment.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Confirm")]
		public BaseStandaloneAction.ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		/// <summary>
		/// Inserted verbatim between double quotes in the generated event, so its text becomes part
		/// of a string literal there.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[System.ComponentModel.Category("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		/// <summary>
		/// Returns true for every property name; subclasses can override it to hide properties.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Returns true only when a non-null default was found, so a null settings.ConfirmMessage
		/// also reports no default. The settings are read before the name is checked, even for
		/// names that do not use them.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			if (propertyName == "Description")
			{
				value = this.InternalName;
			}
			else if (propertyName == "ConfirmMessage")
			{
				value = settings.ConfirmMessage;
			}
			else if (propertyName == "Caption")
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one,
				// reading InternalName from the given bag: "SaveOrder" becomes "Save Order", while
				// "PDFExport" is unchanged because no lowercase letter precedes an uppercase one.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				value = null;
			}
			return value != null;
		}

		public virtual bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only the Conditional mode gets a body, a comment naming the variable the user code
			// should set; other modes return null.
			if (Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional)
			{
				SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// Null is returned when the node is not included, and an empty string when it is
			// included but has no grid selection template.
			if (!IsIncluded())
			{
				return null;
			}

			// If the action is attached to a Grid and row selection is enabled,
			// the action will handle the selected rows
			if (IsGridAssociated() && RowSelection != BaseStandaloneAction.RowSelectionEnum.None)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("/*");
				sb.AppendLine("// The event must follow the format shown below:");
				sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
				sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
				sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
				// The grid control name is resolved on the grandparent node, the same node
				// IsGridAssociated checks.
				sb.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
				sb.AppendLine("	ItemProcedure.Call()");
				sb.AppendLine("EndFor");
				sb.AppendLine("GlobalProcedure.Call()");
				sb.AppendLine("*/");
				return sb.ToString();
			}

			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (!IsIncluded())
			{
				return null;
			}

			StringBuilder sbMethod = new StringBuilder();
			// Every path wraps its output in Composite ... EndComposite.
			sbMethod.AppendLine("Composite");

			if (Confirm != BaseStandaloneAction.ConfirmTypeEnum.No)
			{
				SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;

				// The variable is set to True before the user section and the
				// UserConfirmationRequired call, so with Always it stays true unless user code
				// changes it.
				sbMethod.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
				sbMethod.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");

				UserMethodGeneratorHelper userConfirmSectionInfo = new UserMethodGeneratorHelper("ConfirmationRequired");

				sbMethod.AppendLine(userConfirmSectionInfo.GetUserSectionStart());
				sbMethod.AppendLine(userConfirmSectionInfo.GetUserSectionEnd());
				sbMethod.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));

				sbMethod.AppendLine("If " + "&" + sdForm.GetVariableNameFromId("ConfirmationRequired"));
				sbMethod.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmResponse") + " = " + "Interop.Confirm" + "(&" + sdForm.GetVariableNameFromId("ConfirmMessage") + ")");
				sbMethod.AppendLine("EndIf");

				// The action runs when no confirmation is required or the user accepted. For
				// example, with Conditional and user code setting ConfirmationRequired to False,
				// there is no prompt and the action runs at once.
				sbMethod.AppendLine("If not " + "&" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " or " + "&" + sdForm.GetVariableNameFromId("ConfirmResponse"));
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

		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			// Shared by both confirmation branches: it emits start and end markers of the
			// ActionImplementation user section, then a Do of the name resolved for UserSub.
			UserMethodGeneratorHelper userSectionInfo = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(userSectionInfo.GetUserSectionStart());
			sbMethod.AppendLine(userSectionInfo.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// True only when the grandparent node is a BaseGridNode.
			return this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
		}

		/// <summary>
		/// No parameters are supplied for any generated method.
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

		public override int GetHelpPageId()
		{
			// Fixed help page identifier for this node type.
			return 20915;
		}
	}
}
