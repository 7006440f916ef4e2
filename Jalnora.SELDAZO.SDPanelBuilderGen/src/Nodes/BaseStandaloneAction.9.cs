/*
 * Defines a designer node for a standalone action and generates the code text for its event and
 * subroutines. The class attributes declare a user subroutine, an action control and a generated
 * event, and each method tagged with a matching implementer name supplies one body.
 * GenerateActionMainEvent wraps the action in a Composite block. When confirmation is on, it adds
 * a prompt built from variables looked up on the root SDForm. It then calls the user subroutine,
 * which GenerateActionUserSubroutine fills with a commented For Each template when the action sits
 * under a grid. Property defaults come from GetDefaultValue, using designer settings and the
 * internal name.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.Action, ControlVisibilityType_Enum.Visible, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'E_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		#region Properties

		/// <summary>
		/// GetDefaultValue below has a "Caption" case, which this resolver attribute points at.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Caption
		{
			get { return base.GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]		
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public KBObjectReference Image
		{
			get { return base.GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}
		
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]		
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public KBObjectReference DisabledImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}

		[Category("MultiRow")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			get { return (RowSelectionEnum) base.GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return (ConfirmTypeEnum)base.GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		/// <summary>
		/// GetDefaultValue supplies the default from the designer settings' ConfirmMessage.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		public string ConfirmMessage
		{
			get { return base.GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		#endregion

		#region Keep property values synchronized with desired behavior

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The settings are read on every call, even for properties that never use them.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			switch (propertyName)
			{
				case "ConfirmMessage":
					value = settings.ConfirmMessage;
					break;

                case "Caption":
				    // The caption is taken from the InternalName held in the passed property bag,
				    // so that entry must be a non-null string for the Regex call.
				    value = properties.GetPropertyValue<string>("InternalName");

					//Change format from CamelCase to Camel Case
					value = Regex.Replace(value as string, "([a-z])([A-Z])", "$1 $2");
					break;

				case "Description":
					// Unlike Caption, this reads the node's own InternalName rather than the bag.
					value = this.InternalName;
					break;

				default:
					value = null;
					break;
			}

			// A default counts as found only when non-null, so a null ConfirmMessage setting
			// reports no default.
			return (value != null);
		}
		
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		
		#endregion

		#region Generate UserSubroutine Method

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only the Conditional type gets a starter hint; every other type returns null.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm mainform = FormDesignerPart.RootElement as SDForm;

				// Use as a default implementation the conditional variable declared in the main form.
				return "//Use the &" + mainform.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// There are two distinct results: null when the node is not included, and an empty
			// string when it is included but not bound to a selecting grid.
			if (!IsIncluded())
			{
				return null;
			}

			if (!IsGridAssociated() || (RowSelection == RowSelectionEnum.None))
			{
				return string.Empty;
			}

			//Generates an empty 'For Each' structure to guide the developer.
			StringBuilder sbDefaultImplementation = new StringBuilder();
			sbDefaultImplementation.AppendLine("/*");
			sbDefaultImplementation.AppendLine("// The event must follow the format shown below:");
			sbDefaultImplementation.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
			sbDefaultImplementation.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
			sbDefaultImplementation.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
			// The grandparent is the grid node here, because IsGridAssociated was checked above.
			sbDefaultImplementation.AppendLine("For Each Selected Line in " + this.Parent.Parent.GetControlNameFromId("Grid"));
			sbDefaultImplementation.AppendLine("	ItemProcedure.Call()");
			sbDefaultImplementation.AppendLine("EndFor");
			sbDefaultImplementation.AppendLine("GlobalProcedure.Call()");
			sbDefaultImplementation.AppendLine("*/");

			return sbDefaultImplementation.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (!IsIncluded())
			{
				return null;
			}

			StringBuilder sbGenerated = new StringBuilder();

			sbGenerated.AppendLine("Composite");

			// Any confirm type other than None, Conditional included, emits the prompt logic.
			if (Confirm != ConfirmTypeEnum.None)
			{
				SDForm mainform = FormDesignerPart.RootElement as SDForm;

				// The flag is set True first, so confirmation is required unless the
				// UserConfirmationRequired subroutine clears it.
				sbGenerated.AppendLine("&" + mainform.GetVariableNameFromId("ConfirmationRequired") + " = True");
				// The configured message is embedded as a double-quoted literal exactly as stored.
				sbGenerated.AppendLine("&" + mainform.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"");

				// This emits start and end markers for a user section named ConfirmationRequired,
				// with nothing placed between them.
				UserMethodGeneratorHelper confirmationHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
				sbGenerated.AppendLine(confirmationHelper.GetUserSectionStart());
				sbGenerated.AppendLine(confirmationHelper.GetUserSectionEnd());

				// This runs the subroutine whose default body comes from
				// GenerateUserConfirmationRequiredSubroutine.
				sbGenerated.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));
				sbGenerated.AppendLine("If &" + mainform.GetVariableNameFromId("ConfirmationRequired"));
				sbGenerated.AppendLine("&" + mainform.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + mainform.GetVariableNameFromId("ConfirmMessage") + ")");
				sbGenerated.AppendLine("EndIf");

				// The action body runs when confirmation was not required or the user accepted the
				// prompt.
				sbGenerated.AppendLine("If not &" + mainform.GetVariableNameFromId("ConfirmationRequired") + " or &" + mainform.GetVariableNameFromId("ConfirmResponse"));
				AppendActionImplementationUserMethod(sbGenerated);
				sbGenerated.AppendLine("EndIf");
			}
			else
			{
				AppendActionImplementationUserMethod(sbGenerated);
			}

			sbGenerated.AppendLine("EndComposite");

			return sbGenerated.ToString();
		}

		/// <summary>
		/// Both branches of GenerateActionMainEvent share this step, so the ActionImplementation
		/// section and the UserSub call appear exactly once per event.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper implementationHelper = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(implementationHelper.GetUserSectionStart());
			sbMethod.AppendLine(implementationHelper.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// True only when the grandparent node is a BaseGridNode.
			return this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
		}
				
		#endregion

		#region IMethodGenerator Members

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Null here means no parameters for any declared method.
			return null;			
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// User-edited parameters are not kept for any method.
			return false;
		}
	
		#endregion

		public override int GetHelpPageId()
		{
			// Every standalone action uses this same fixed help page id.
			return 20915;
		}
	}
}
