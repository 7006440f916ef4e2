/*
 * Designer node for a standalone action in a panel. It keeps its settings in the node's property
 * storage through GetPropertyValue and SetPropertyValue, looked up by name. It supplies defaults
 * for Caption, ConfirmMessage and Description. It generates the source text for the Event and
 * UserSub methods declared in its MethodDef attributes, and for UserConfirmationRequired. The
 * generated Event wraps a call to the UserSub routine in a Composite block, optionally behind a
 * confirmation prompt. The UserSub text is a commented-out template when the node's grandparent is
 * a grid and row selection is enabled.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Helpers;

using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'")]
    [MethodDef("UserSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
	[ControlDef("Action", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Web, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "{InternalName}_Action", generateInit: true)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		#region Properties

		/// <summary>
		/// Gets or sets the button caption.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Caption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Caption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { ((BaseDesignerNode)this).SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Gets or sets the image.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { ((BaseDesignerNode)this).SetPropertyValue("Image", value); }
		}

		/// <summary>
		/// Gets or sets the disabled image.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference DisabledImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { ((BaseDesignerNode)this).SetPropertyValue("DisabledImage", value); }
		}

		/// <summary>
		/// Gets or sets the row selection mode.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { ((BaseDesignerNode)this).SetPropertyValue("RowSelection", (object)value); }
		}

		/// <summary>
		/// Gets or sets the confirmation type.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { ((BaseDesignerNode)this).SetPropertyValue("Confirm", (object)value); }
		}

		/// <summary>
		/// Gets or sets the confirmation message.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[Category("Confirm")]
		public string ConfirmMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { ((BaseDesignerNode)this).SetPropertyValue("ConfirmMessage", value); }
		}
		#endregion

		#region INodeIsVisibleProperty Implementation

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported as visible; subclasses can override this virtual method
			// to hide some.
			return true;
		}

		#endregion

		#region INodeGetDefaultValue Implementation

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The settings are read before the branch on propertyName, but they are used only in
			// the ConfirmMessage branch.
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			value = null;
			if (propertyName == "Caption")
			{
				// A space is inserted wherever a lowercase letter is followed by an uppercase one.
				// "SaveOrder" becomes "Save Order", while "MyURLAction" becomes "My URLAction",
				// because the uppercase run is not split.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ConfirmMessage")
			{
				value = settings.ConfirmMessage;
			}
			else if (propertyName == "Description")
			{
				// Description defaults to this node's InternalName, read from the node rather than
				// from the passed property bag.
				value = this.InternalName;
			}
			// Returns true only when a branch produced a non-null value. Unknown property names,
			// or a null ConfirmMessage in the settings, give false with value left null.
			return (value != null);
		}

		#endregion

		#region INodeValidProperty Implementation

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// Any value is accepted for any property unless a subclass overrides this.
			return true;
		}

		#endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
        public string GenerateUserConfirmationRequiredSubroutine()
        {
            // Only the Conditional confirm type produces text; every other type yields null.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                // Assumes the designer's root element is an SDForm, since the result is used
                // without a null check.
                SDForm root = this.FormDesignerPart.RootElement as SDForm;
				// Produces a single generated comment line that names the form's
				// ConfirmationRequired variable, resolved from its id.
				return "//Use the &" + root.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";

            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateActionUserSubroutine()
        {
            // An action that is not included yields null. This is distinct from the empty string
            // returned below for included actions.
            if (!this.IsIncluded())
                return null;

            // The template applies only when the grandparent node is a grid and RowSelection is
            // anything other than None.
            if (IsGridAssociated() && this.RowSelection != RowSelectionEnum.None)
            {
                StringBuilder sbMethod = new StringBuilder();
                sbMethod.AppendLine("/*");
                sbMethod.AppendLine("// The event must follow the format shown below:");
                sbMethod.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
                sbMethod.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
                sbMethod.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
                sbMethod.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
                sbMethod.AppendLine("\tItemProcedure.Call()");
                sbMethod.AppendLine("EndFor");
                sbMethod.AppendLine("GlobalProcedure.Call()");
                sbMethod.AppendLine("*/");

                return sbMethod.ToString();
            }
            // Included actions without grid row selection get an empty body.
            return string.Empty;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateActionMainEvent()
        {
            // The builder stays null when the action is not included, which makes the method
            // return null.
            StringBuilder sbMethod = null;

            bool actionIncluded = this.IsIncluded();
            if (actionIncluded)
            {
                sbMethod = new StringBuilder();
                sbMethod.AppendLine("Composite");

                // None runs the action directly. Any other confirm type takes the confirmation
                // path.
                switch (this.Confirm)
                {
                    case ConfirmTypeEnum.None:
                        AppendActionImplementationUserMethod(sbMethod);
                        break;
                    default:
                        SDForm root = this.FormDesignerPart.RootElement as SDForm;
                        // The flag is set to True before the user section, so code placed in that
                        // section can clear it.
                        sbMethod.AppendLine("&" + root.GetVariableNameFromId("ConfirmationRequired") + " = True");
                        // ConfirmMessage is placed inside the string literal with each double
                        // quote doubled, so the literal stays whole in the generated code.
                        sbMethod.AppendLine("&" + root.GetVariableNameFromId("ConfirmMessage") + " = \"" + (this.ConfirmMessage ?? string.Empty).Replace("\"", "\"\"") + "\"");

                        // This emits an empty, marked user section named ConfirmationRequired,
                        // followed by a call to the UserConfirmationRequired routine. That
                        // routine's body comes from GenerateUserConfirmationRequiredSubroutine.
                        UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
                        sbMethod.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
                        sbMethod.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());

                        sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
                        // The prompt is shown only while the flag is still true. Its result is
                        // stored in the ConfirmResponse variable.
                        sbMethod.AppendLine("If &" + root.GetVariableNameFromId("ConfirmationRequired"));
                        sbMethod.AppendLine("&" + root.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + root.GetVariableNameFromId("ConfirmMessage") + ")");
                        sbMethod.AppendLine("EndIf");
                        // The action runs when confirmation was not required or the user answered
                        // yes.
                        sbMethod.AppendLine("If not &" + root.GetVariableNameFromId("ConfirmationRequired") + " or &" + root.GetVariableNameFromId("ConfirmResponse"));
                        AppendActionImplementationUserMethod(sbMethod);
                        sbMethod.AppendLine("EndIf");
                        break;
                }

                // Closes the Composite block opened above, for both confirm paths.
                sbMethod.AppendLine("EndComposite");
            }

            return sbMethod == null ? null : sbMethod.ToString();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
        {
            // Emits a marked, empty ActionImplementation user section, then a call to the routine
            // generated from the UserSub method definition.
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("ActionImplementation");

            sbMethod.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            sbMethod.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());

            sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsGridAssociated()
        {
            // Expects Parent to be set. The result is true only when the grandparent node is a
            // BaseGridNode.
            return this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // No method declared by this node receives parameters.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // User-edited parameters are never kept for any method of this node.
            return false;
        }

        #endregion
		
		/// <summary>
		/// Override of BaseDesignerNode.GetHelpPageId.
		/// </summary>
		/// <returns>Reference to the Help Page Id.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Every instance shares this fixed id unless a subclass overrides the method.
			return 20915;
		}
	}
}
