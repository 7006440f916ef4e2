/*
 * Generates the event source text for a standalone action on a panel form. The main event wraps a
 * call to the action's user subroutine in a Composite block. When Confirm is set, that call is
 * gated behind a confirmation prompt that uses form-level variables looked up from the root
 * SDForm. When the node sits under a grid node and RowSelection is not None, the user subroutine
 * body is a commented template for looping over the selected grid lines. Property defaults come
 * from GetDefaultValue, which reads the panel designer settings. Each generation method returns
 * null when IsIncluded() is false.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Action, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.Action, ControlVisibilityType_Enum.All, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.All, "'E_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction
		: BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		#region Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Caption { get => GetPropertyValue<string>(); set => SetPropertyValue(value); }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference Image { get => GetPropertyValue<KBObjectReference>(); set => SetPropertyValue(value); }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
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
		public string ConfirmMessage { get => GetPropertyValue<string>(); set => SetPropertyValue(value); }
		#endregion

		#region INodeIsVisibleProperty Members

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		#endregion

		#region INodeGetDefaultValue Members

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are fetched for every property name, even though only the ConfirmMessage
			// case reads them.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			switch (propertyName)
			{
				case "Caption":
					// Puts a space between a lowercase letter and the uppercase letter after it,
					// so "SaveOrder" becomes "Save Order". Runs of capitals such as "ABC" stay
					// unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ConfirmMessage":
					value = settings.ConfirmMessage;
					break;
				case "Description":
					value = InternalName;
					break;
				default:
					value = null;
					break;
			}

			// A false result means no default. This includes the case where the settings hold a
			// null ConfirmMessage.
			return value != null;
		}

		#endregion

		#region INodeValidProperty Members

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		#endregion

		#region Metodos de Generacion

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only the Conditional type gets a hint comment. Every other confirm type produces no
			// text for this subroutine.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				return "//Use the &" + (FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// A not-included node yields null. An included node yields either the template or an
			// empty string.
			if (IsIncluded())
			{
				// Grid association is decided by the grandparent node. Setting RowSelection to
				// None drops the template even under a grid.
				if (IsGridAssociated() && RowSelection != RowSelectionEnum.None)
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendLine("/*");
					sb.AppendLine("// The event must follow the format shown below:");
					sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
					sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
					sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
					// The grid's control name is resolved through the grandparent. For a grid
					// named GridOrders this line reads "For Each Selected Line in GridOrders".
					sb.AppendLine(string.Format("For Each Selected Line in {0}", Parent.Parent.GetControlNameFromId("Grid")));
					sb.AppendLine("\tItemProcedure.Call()");
					sb.AppendLine("EndFor");
					sb.AppendLine("GlobalProcedure.Call()");
					sb.AppendLine("*/");
					return sb.ToString();
				}
				else
				{
					return string.Empty;
				}
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (!IsIncluded())
			{
				return null;
			}

			StringBuilder sbMethod = new StringBuilder();
			sbMethod.AppendLine("Composite");

			// The order matters. The flag is first set to True, and then the user confirmation
			// subroutine runs, which can clear it. The prompt is shown only if the flag is still
			// set. The implementation runs when no confirmation is required or the user accepted.
			if (Confirm != ConfirmTypeEnum.None)
			{
				SDForm root = FormDesignerPart.RootElement as SDForm;

				sbMethod.AppendLine("&" + root.GetVariableNameFromId("ConfirmationRequired") + " = True");
				sbMethod.AppendLine("&" + root.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"");

				// The empty start and end markers give the user a place to edit code in the
				// generated event.
				UserMethodGeneratorHelper confirmationHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
				sbMethod.AppendLine(confirmationHelper.GetUserSectionStart());
				sbMethod.AppendLine(confirmationHelper.GetUserSectionEnd());

				sbMethod.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));

				sbMethod.AppendLine("If &" + root.GetVariableNameFromId("ConfirmationRequired"));
				sbMethod.AppendLine("&" + root.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + root.GetVariableNameFromId("ConfirmMessage") + ")");
				sbMethod.AppendLine("EndIf");

				sbMethod.AppendLine("If not &" + root.GetVariableNameFromId("ConfirmationRequired") + " or &" + root.GetVariableNameFromId("ConfirmResponse"));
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

		#endregion

		/// <summary>
		/// Emits an editable section for the action implementation, followed by a Do call to the
		/// subroutine generated for the UserSub method.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper userSubHelper = new UserMethodGeneratorHelper("ActionImplementation");

			sbMethod.AppendLine(userSubHelper.GetUserSectionStart());
			sbMethod.AppendLine(userSubHelper.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// The is check is already false on null. The method returns true only for a
			// BaseGridNode grandparent.
			return (Parent.Parent != null && Parent.Parent is BaseGridNode);
		}

		#region IMethodsGenerator Members
		/// <summary>
		/// None of this node's generated methods declare parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Parameters typed by the user on the generated methods are not carried over.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		/// <summary>
		/// Fixed help page number for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20915;
		}
	}
}
