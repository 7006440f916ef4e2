/*
 * Holds a designer node for a standalone action, whose properties drive the generated event source
 * text. GetDefaultValue supplies defaults for the caption, the description and the confirm
 * message. Methods tagged with BaseDesignerNodeMethodImplementer return source text for the
 * "Event", "UserSub" and "UserConfirmationRequired" slots. The main event wraps the action in a
 * Composite block and, unless Confirm is Never, guards it with a confirmation prompt. Each
 * generator returns null when the node is not included.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Helpers.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.Dot;
using Jalnora.SELDAZO.ObjectDesigner.Helper;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.ActionImplementation, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.Event, ControlVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(OnParentChange))]
		public string Caption { get => GetPropertyValue<string>(nameof(Caption)); set => SetPropertyValue(nameof(Caption), value); }

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type" +":"+ nameof(OnParentChange))]
		public KBObjectReference Image { get => GetPropertyValue<KBObjectReference>(nameof(Image)); set => SetPropertyValue(nameof(Image), value); }

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type" +":"+ nameof(OnParentChange))]
		public KBObjectReference DisabledImage { get => GetPropertyValue<KBObjectReference>(nameof(DisabledImage)); set => SetPropertyValue(nameof(DisabledImage), value); }

		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver(nameof(OnParentChange))]
		public RowSelectionEnum RowSelection { get => GetPropertyValue<RowSelectionEnum>(nameof(RowSelection)); set => SetPropertyValue(nameof(RowSelection), value); }

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm { get => GetPropertyValue<ConfirmTypeEnum>(nameof(Confirm)); set => SetPropertyValue(nameof(Confirm), value); }

		/// <summary>
		/// The default comes from the designer settings through GetDefaultValue; the field is shown
		/// only depending on Confirm.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver(nameof(Confirm))]
		public string ConfirmMessage { get => GetPropertyValue<string>(nameof(ConfirmMessage)); set => SetPropertyValue(nameof(ConfirmMessage), value); }

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings;
			// Settings are read on every call, even though only the ConfirmMessage case uses them.
			settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			value = null;
			switch (propertyName)
			{
				case nameof(ConfirmMessage):
					{
						value = settings.ConfirmMessage;
					}
					break;
				case nameof(Caption):
					{
						// Inserts a space at each lowercase-to-uppercase boundary of InternalName,
						// so "DeleteCustomer" becomes "Delete Customer". Runs of capitals are not
						// split: "ABCTest" stays as it is.
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					break;
				case "Description":
					{
						value = InternalName;
						break;
					}
				default: { break; }
			}

			// Reports a default only when one of the cases set a non-null value; any other
			// property name yields false with value null.
			return value != null;
		}

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only Conditional confirmation produces a hint comment for the user subroutine; every
			// other confirm type returns null.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm sdForm = FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// A node that is not included yields null. An included node without grid row selection
			// yields an empty string instead.
			if (IsIncluded())
			{
				// The commented template is emitted only when row selection matters and the
				// grandparent node is a grid.
				if (RowSelection != RowSelectionEnum.NotRequired && IsGridAssociated())
				{
					StringBuilder sbCode = new StringBuilder();
					sbCode.AppendLine("/*");
					sbCode.AppendLine("// The event must follow the format shown below:");
					sbCode.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
					sbCode.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
					sbCode.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
					// The grid control name is resolved from the grandparent's "Grid" id;
					// IsGridAssociated has already confirmed that the grandparent is a
					// BaseGridNode.
					sbCode.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
					sbCode.AppendLine("\tItemProcedure.Call()");
					sbCode.AppendLine("EndFor");
					sbCode.AppendLine("GlobalProcedure.Call()");
					sbCode.AppendLine("*/");
					return sbCode.ToString();
				}
				return string.Empty;
			}
			return null;
		}
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (IsIncluded())
			{
				StringBuilder sbEvent = new StringBuilder();
				sbEvent.AppendLine("Composite");
				// With confirmation enabled, ConfirmationRequired is first set to True. The user
				// section and the UserConfirmationRequired subroutine then run and may clear it.
				// Only then is the prompt shown.
				if (Confirm != ConfirmTypeEnum.Never)
				{
					SDForm sdForm = FormDesignerPart.RootElement as SDForm;
					// Setting the flag before the user section and the Do call gives user code the
					// last word on whether to prompt.
					sbEvent.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
					sbEvent.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"");
					UserMethodGeneratorHelper confirmationRequired = new UserMethodGeneratorHelper("ConfirmationRequired");
					sbEvent.AppendLine(confirmationRequired.GetUserSectionStart());
					sbEvent.AppendLine(confirmationRequired.GetUserSectionEnd());
					sbEvent.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
					sbEvent.AppendLine("If &" + sdForm.GetVariableNameFromId("ConfirmationRequired"));
					sbEvent.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + sdForm.GetVariableNameFromId("ConfirmMessage") + ")");
					sbEvent.AppendLine("EndIf");
					// The action runs when no confirmation is required or the user accepted the
					// prompt. With Confirm set to Always, the flag stays True unless user code
					// changes it, so the response decides.
					sbEvent.AppendLine("If not &" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " or &" + sdForm.GetVariableNameFromId("ConfirmResponse"));
					AppendActionImplementationUserMethod(sbEvent);
					sbEvent.AppendLine("EndIf");
				}
				else
				{
					AppendActionImplementationUserMethod(sbEvent);
				}
				sbEvent.AppendLine("EndComposite");
				return sbEvent.ToString();
			}
			return null;
		}

		/// <summary>
		/// Appends an empty ActionImplementation user section followed by a call to the subroutine
		/// named by the "UserSub" id. This is shared by the confirmed and unconfirmed paths so that
		/// both emit identical action code.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper actionImplementation = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(actionImplementation.GetUserSectionStart());
			sbMethod.AppendLine(actionImplementation.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// True only when the grandparent exists and is a BaseGridNode.
			return this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
		}

		#region IMethodsGenerator Members

		/// <summary>
		/// No generated method declares parameters; null is returned for every MethodDefAttribute.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false for every method means parameters the user edited are not kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20915;
		}
	}
}
