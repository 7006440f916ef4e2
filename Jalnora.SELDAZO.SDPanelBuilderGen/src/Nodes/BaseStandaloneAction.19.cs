/*
 * Defines a designer node for a standalone action and generates the event code for that action.
 * Its properties are read and written through the node's property bag, and GetDefaultValue fills
 * in defaults for Description, Caption and ConfirmMessage. GenerateActionMainEvent builds a
 * Composite block that may first ask the user to confirm, then opens an editable
 * ActionImplementation section and calls the UserSub. GenerateActionUserSubroutine adds a
 * commented For Each Selected Line template when the action sits under a grid with row selection.
 * Both generators return null when IsIncluded() is false.
 */
using System;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Action", ControlType_Enum.Object, ControlVisibilityType_Enum.Visible, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicOrPrivate, "'E_{InternalName}'", false)]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
#region Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Confirm")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

#endregion

	public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
	{
		return true;
	}

	public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
	{
		// The settings are fetched on every call, but only the ConfirmMessage case uses them.
		SDPanelDesignerSettings sdSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
		value = null;
		
		switch(propertyName)
		{
			case "Description":
				value = this.InternalName;
				break;
			case "Caption":
				// Inserts a space wherever a lowercase letter is followed by an uppercase one, so
				// "SaveOrder" becomes "Save Order". "HTTPServer" stays unchanged because no
				// lowercase letter comes before an uppercase one.
				value = Regex.Replace(properties.GetPropertyValue<String>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				break;
			case "ConfirmMessage":
				value = sdSettings.ConfirmMessage;
				break;
			default:break;
		}
		// True only when a case above set a non-null value. Other property names, or a null
		// InternalName or settings message, give false with value left null.
		return value != null;
	}

	public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
	{
		return true;
	}

	[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
	public string GenerateUserConfirmationRequiredSubroutine()
	{
		// Only the Conditional type gets a hint comment naming the variable. Every other confirm
		// type returns null.
		if (this.Confirm == ConfirmTypeEnum.Conditional)
		{
			SDForm form = this.FormDesignerPart.RootElement as SDForm;
			return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
		}
		else
			return null;
	}

	[BaseDesignerNodeMethodImplementer("UserSub")]
	public string GenerateActionUserSubroutine()
	{
		if (IsIncluded())
		{
			// The template is produced only when the grandparent node is a grid and RowSelection
			// has a non-default value. Otherwise an included action gets an empty string.
			if (IsGridAssociated() && this.RowSelection != default(RowSelectionEnum))
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.AppendLine("/*");
				sb.AppendLine("// The event must follow the format shown below:");
				sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
				sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
				sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
				// The grid's control name is resolved on the grandparent, the same node
				// IsGridAssociated checks.
				sb.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
				sb.AppendLine("	ItemProcedure.Call()");
				sb.AppendLine("EndFor");
				sb.AppendLine("GlobalProcedure.Call()");
				sb.AppendLine("*/");
				return sb.ToString();
			}
			else
				return string.Empty;
		}
		else
			return null;
	}

	[BaseDesignerNodeMethodImplementer("Event")]
	public string GenerateActionMainEvent()
	{
		if (IsIncluded())
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine("Composite");

			// Any confirm type other than None, Conditional included, adds the confirmation flow.
			// The difference for Conditional is that its UserConfirmationRequired subroutine
			// carries the hint comment.
			if (this.Confirm != ConfirmTypeEnum.None)
			{
				SDForm form = this.FormDesignerPart.RootElement as SDForm;

				// The flag starts as True, so the prompt appears unless the user section or the
				// subroutine called below sets it to False.
				sb.AppendLine($"&{form.GetVariableNameFromId("ConfirmationRequired")} = True");
				// The message is placed between double quotes, with any double quote inside it
				// doubled so the generated string literal stays whole.
				string confirmMessageText = (this.ConfirmMessage ?? string.Empty).Replace("\"", "\"\"");
				sb.AppendLine($"&{form.GetVariableNameFromId("ConfirmMessage")} = \"{confirmMessageText}\"");
				UserMethodGeneratorHelper confirmationMethod = new UserMethodGeneratorHelper("ConfirmationRequired");
				sb.AppendLine(confirmationMethod.GetUserSectionStart());
				sb.AppendLine(confirmationMethod.GetUserSectionEnd());
				// This call must come after the flag and message are assigned and before the If,
				// so the subroutine can change the flag in time.
				sb.AppendLine($"Do {this.GetEventNameFromId("UserConfirmationRequired")}");
				sb.AppendLine($"If &{form.GetVariableNameFromId("ConfirmationRequired")}");
				sb.AppendLine($"&{form.GetVariableNameFromId("ConfirmResponse")} = Interop.Confirm(&{form.GetVariableNameFromId("ConfirmMessage")})");
				sb.AppendLine("EndIf");
				// The action body runs when no confirmation was needed or when the user accepted
				// the prompt.
				sb.AppendLine($"If not &{form.GetVariableNameFromId("ConfirmationRequired")} or &{form.GetVariableNameFromId("ConfirmResponse")}");
				AppendActionImplementationUserMethod(sb);
				sb.AppendLine("EndIf");
			}
			else
			{
				AppendActionImplementationUserMethod(sb);
			}

			sb.AppendLine("EndComposite");
			return sb.ToString();
		}
		else
			return null;
	}

	/// <summary>
	/// Shared by both branches of the main event, so the action body looks the same with or without
	/// confirmation. The user section comes before the call to the UserSub event.
	/// </summary>
	private void AppendActionImplementationUserMethod(System.Text.StringBuilder sbMethod)
	{
		UserMethodGeneratorHelper userMethod = new UserMethodGeneratorHelper("ActionImplementation");
		sbMethod.AppendLine(userMethod.GetUserSectionStart());
		sbMethod.AppendLine(userMethod.GetUserSectionEnd());
		sbMethod.AppendLine($"Do {this.GetEventNameFromId("UserSub")}");
	}

	private bool IsGridAssociated()
	{
		// True only when the grandparent node is a grid.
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
	/// Returning false means parameters the user adds are not kept.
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
