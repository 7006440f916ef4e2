/*
 * Defines an abstract designer node for a standalone action: its properties are stored in the
 * node's property bag, and it generates the source text for the "Event" and "UserSub" methods
 * declared in its attributes. GetDefaultValue supplies the starting values for the caption, the
 * description and the confirm message. GenerateActionMainEvent wraps the action in
 * Composite/EndComposite, adds an optional confirmation block, and finishes through
 * AppendActionImplementationUserMethod, which calls the UserSub subroutine.
 * GenerateActionUserSubroutine and GenerateUserConfirmationRequiredSubroutine produce commented
 * templates for those subroutines. Both generators return null when IsIncluded() is false.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common.Objects;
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

	/// <summary>
	/// Defines the standalone action.
	/// </summary>
	[ControlDef("Action", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "{InternalName}_Action", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Caption
		{
			get { return base.GetPropertyValue<string>("Caption"); }
			set { base.SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return base.GetPropertyValue<KBObjectReference>("Image"); }
			set { base.SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisabledImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { base.SetPropertyValue("DisabledImage", value); }
		}

		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			get { return base.GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { base.SetPropertyValue("RowSelection", value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return base.GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { base.SetPropertyValue("Confirm", value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string ConfirmMessage
		{
			get { return base.GetPropertyValue<string>("ConfirmMessage"); }
			set { base.SetPropertyValue("ConfirmMessage", value); }
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings sdPanelDesignerSettings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			value = null;
			switch (propertyName)
			{
				case "Caption":
					// The default caption is built from InternalName in the passed bag by putting
					// a space between each lowercase letter and the uppercase letter after it, so
					// "SaveAndClose" becomes "Save And Close", while "XMLExport" stays unchanged
					// because no lowercase letter comes before an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "Description":
					// Unlike Caption, this reads InternalName from this node, not from the passed
					// property bag.
					value = this.InternalName;
					break;
				case "ConfirmMessage":
					value = sdPanelDesignerSettings.ConfirmMessage;
					break;
				default:
					break;
			}

			// Returns true only when a case produced a non-null value; unlisted names, and a null
			// ConfirmMessage setting, give false with value null.
			return value != null;
		}

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only Conditional confirmation gets a hint comment; every other Confirm value returns
			// null.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;

				return "//Use the &" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// Has three outcomes: null when not included, a commented For Each template when a
			// grid is associated and multirow selection is enabled, and an empty string otherwise.
			if (this.IsIncluded())
			{
				if (this.IsGridAssociated())
				{
					if (this.RowSelection != BaseStandaloneAction.RowSelectionEnum.No_Multirow_Selection)
					{
						StringBuilder sb = new StringBuilder();
						sb.AppendLine("/*");
						sb.AppendLine("// The event must follow the format shown below:");
						sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
						sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
						sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
						// The grid name comes from the grandparent node, which IsGridAssociated
						// has just checked is a BaseGridNode.
						sb.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
						sb.AppendLine("\tItemProcedure.Call()");
						sb.AppendLine("EndFor");
						sb.AppendLine("GlobalProcedure.Call()");
						sb.AppendLine("*/");

						return sb.ToString();
					}
				}

				return string.Empty;
			}
			else
			{
				return null;
			}
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			StringBuilder sb = null;

			if (this.IsIncluded())
			{
				sb = new StringBuilder();
				sb.AppendLine("Composite");

				// Any Confirm value except No emits the confirmation block, including Conditional.
				if (this.Confirm != ConfirmTypeEnum.No)
				{
					SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;

					// ConfirmationRequired starts as True, so the prompt is shown unless the user
					// section or the UserConfirmationRequired subroutine clears it.
					sb.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
					// The message is placed between double quotes, with each double quote in it
					// written twice.
					sb.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmMessage") + " = \"" + (this.ConfirmMessage ?? string.Empty).Replace("\"", "\"\"") + "\"");

					UserMethodGeneratorHelper confirmationRequiredUMHelper = new UserMethodGeneratorHelper("ConfirmationRequired");

					// Emits an empty start/end marker pair named ConfirmationRequired, before the
					// Do call.
					sb.AppendLine(confirmationRequiredUMHelper.GetUserSectionStart());
					sb.AppendLine(confirmationRequiredUMHelper.GetUserSectionEnd());
					sb.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));

					// Always use Interop.Confirm() instead of Confirm().
					sb.AppendLine("If &" + sdForm.GetVariableNameFromId("ConfirmationRequired"));
					sb.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + sdForm.GetVariableNameFromId("ConfirmMessage") + ")");
					sb.AppendLine("EndIf");

					// The action runs when no confirmation was required or when the user accepted
					// it; a declined prompt skips it.
					sb.AppendLine("If not &" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " or &" + sdForm.GetVariableNameFromId("ConfirmResponse"));
					this.AppendActionImplementationUserMethod(sb);
					sb.AppendLine("EndIf");
				}
				else
				{
					this.AppendActionImplementationUserMethod(sb);
				}

				sb.AppendLine("EndComposite");
			}
			else
			{
				return null;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Appends the action implementation user method.
		/// </summary>
		/// <param name="sbMethod">The Action string builder.</param>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			// Emits an empty ActionImplementation marker pair, then calls the UserSub subroutine,
			// so the UserSub text generated above runs at the end of every included event.
			UserMethodGeneratorHelper actionUserMethod = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(actionUserMethod.GetUserSectionStart());
			sbMethod.AppendLine(actionUserMethod.GetUserSectionEnd());

			sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// True only when the grandparent node is a BaseGridNode; a null grandparent gives
			// false.
			return this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameters are generated for any method, and user-written parameters are not
			// kept.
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
