/*
 * Defines the shared designer node for a standalone panel action, whose properties are read from
 * and written to the node's property bag. It supplies default values for the caption, confirm
 * message and description. Three attribute-tagged methods emit code text for the action's event,
 * its user subroutine and its confirmation subroutine. The event body first sets the confirmation
 * variables when confirmation is enabled, opens a user section, runs the confirmation subroutine
 * and asks the user. It then opens the implementation user section and calls the user subroutine.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDefAttribute("Action", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDefAttribute("UserSub", MethodType_Enum.ActionImplementation, MethodVisibilityType_Enum.Private, @"'U_{InternalName}'", false)]
	[MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"'E_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction: BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		#region Properties

		/// <summary>
		/// Caption has no stored default of its own, so GetDefaultValue derives one from the
		/// InternalName.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(nameof(OnParentChange))]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>(nameof(Caption)); }
			set { SetPropertyValue(nameof(Caption), value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(Image)); }
			set { SetPropertyValue(nameof(Image), value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(DisabledImage)); }
			set { SetPropertyValue(nameof(DisabledImage), value); }
		}

		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver(nameof(OnParentChange))]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>(nameof(RowSelection)); }
			set { SetPropertyValue(nameof(RowSelection), value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>(nameof(Confirm)); }
			set { SetPropertyValue(nameof(Confirm), value); }
		}

		/// <summary>
		/// Shown only when Confirm calls for it. Its default comes from the designer settings
		/// through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Confirm")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>(nameof(ConfirmMessage)); }
			set { SetPropertyValue(nameof(ConfirmMessage), value); }
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Get designer settings
			var iconSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			// Starts as null so that property names not handled below report no default.
			value = null;

			if (propertyName == nameof(Caption))
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one, so
				// "SaveCustomer" becomes "Save Customer". "HTMLView" stays unchanged because it
				// has no lowercase-then-uppercase pair.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}

			else if (propertyName == nameof(ConfirmMessage))
			{
				value = iconSettings.ConfirmMessage;
			}

			else if (propertyName == "Description")
			{
				value = InternalName;
			}

			// True only when one of the three handled names produced a non-null value. A null
			// ConfirmMessage in the settings therefore reports no default.
			return value != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only the Conditional setting emits a hint line. Every other Confirm value returns
			// null.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				var rootElement = FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			var insideMultiRowGrid = false;

			// Gives three outcomes: null when the action is not included, an empty string for an
			// ordinary action, and a commented template for a multi-selection grid action.
			if (IsIncluded())
			{
				if (IsGridAssociated())
				{
					insideMultiRowGrid = true;
				}

				// A grid action with Single row selection gets the empty string, like an action
				// outside a grid.
				if (insideMultiRowGrid && RowSelection != RowSelectionEnum.Single)
				{
					var sb = new StringBuilder();
					sb.AppendLine("/*");
					sb.AppendLine("// The event must follow the format shown below:");
					sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
					sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
					sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
					// Parent.Parent is the grid node confirmed by IsGridAssociated, so the
					// template names that grid's control.
					sb.AppendLine(String.Format("For Each Selected Line in {0}", Parent.Parent.GetControlNameFromId("Grid")));
					sb.AppendLine("	ItemProcedure.Call()");
					sb.AppendLine("EndFor");
					sb.AppendLine("GlobalProcedure.Call()");
					sb.AppendLine("*/");

					return sb.ToString();
				}
				return string.Empty;
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			// The emitted block is wrapped in Composite/EndComposite, with the user implementation
			// call always inside it.
			StringBuilder sbMethod = new StringBuilder();

			if (IsIncluded())
			{
				sbMethod.AppendLine("Composite");

				//If the action is configured for confirmation, generate its processing.
				if (Confirm != ConfirmTypeEnum.NoConfirm)
				{
					var rootElement = FormDesignerPart.RootElement as SDForm;
					// The flag is set to True before the user section and subroutine, so
					// confirmation is required unless user code clears it.
					sbMethod.AppendLine("&" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " = True");
					// The property text is placed between double quotes as is.
					sbMethod.AppendLine("&" + rootElement.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");

					// Opens an empty user section with the ConfirmationRequired id, followed by a
					// call to the subroutine built by GenerateUserConfirmationRequiredSubroutine.
					var helper = new UserMethodGeneratorHelper("ConfirmationRequired");
					sbMethod.AppendLine(helper.GetUserSectionStart());
					sbMethod.AppendLine(helper.GetUserSectionEnd());
					sbMethod.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));

					sbMethod.AppendLine("If &" + rootElement.GetVariableNameFromId("ConfirmationRequired"));
					// Interop.Confirm runs only while the flag is still true, and its answer lands
					// in the response variable.
					sbMethod.AppendLine("&" + rootElement.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + rootElement.GetVariableNameFromId("ConfirmMessage") + ")");
					sbMethod.AppendLine("EndIf");

					// The implementation runs when no confirmation was required, or when the user
					// accepted the prompt.
					sbMethod.AppendLine("If not &" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " or &" + rootElement.GetVariableNameFromId("ConfirmResponse"));
					//User implementation of action.
					AppendActionImplementationUserMethod(sbMethod);
					sbMethod.AppendLine("EndIf");
				}
				else
				{
					//User implementation of action.
					AppendActionImplementationUserMethod(sbMethod);
				}

				sbMethod.AppendLine("EndComposite");
				return sbMethod.ToString();
			}

			return null;
		}

		// This function given a StringBuilder, produces the user method block for
		// the action implementation and appends it to the given StringBuilder sbMethod.
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper helperUserMethodImplementation;

			// The ActionImplementation user section is emitted empty, followed by a call to the
			// subroutine produced for the UserSub method.
			helperUserMethodImplementation = new UserMethodGeneratorHelper("ActionImplementation");

			sbMethod.AppendLine(helperUserMethodImplementation.GetUserSectionStart());
			sbMethod.AppendLine(helperUserMethodImplementation.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsGridAssociated()
		{
			// True when the grandparent node is a grid node. GenerateActionUserSubroutine treats
			// such an action as lying inside a multi-row grid.
			return Parent.Parent != null && Parent.Parent is BaseGridNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// The generated methods take no parameters.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// Parameters a user has added to these methods are not kept.
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20915;
		}
	}
}
