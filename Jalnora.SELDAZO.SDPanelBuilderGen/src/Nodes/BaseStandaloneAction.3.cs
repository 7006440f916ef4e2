/*
 * Produces the generated source text and designer behaviour for an action node that is not tied to
 * a rendered control. The typed properties read and write their values through
 * GetPropertyValue/SetPropertyValue. GetDefaultValue, IsVisibleProperty and IsValid answer the
 * designer's property queries. Three generator methods are bound to method ids through
 * BaseDesignerNodeMethodImplementer: the main event, the user subroutine and the confirmation
 * hint. GenerateActionMainEvent produces the main event, which calls the other generated pieces
 * through GetEventNameFromId. The confirmation pieces share the root SDForm's
 * ConfirmationRequired, ConfirmMessage and ConfirmResponse variables.
 */
using System;
using System.ComponentModel;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Action", ControlType_Enum.NonRenderableControl, ControlVisibilityType_Enum.Both, "{InternalName}_Action", true)]

	[MethodDef("UserSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'")]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'")]

	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
	{
		[NodePropertyDefinitionAttribute, BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public string Caption { get { return this.GetPropertyValue<string>("Caption"); } set { this.SetPropertyValue("Caption", value); } }

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image { get { return this.GetPropertyValue<KBObjectReference>("Image"); } set { this.SetPropertyValue("Image", value); } }

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisabledImage { get { return this.GetPropertyValue<KBObjectReference>("DisabledImage"); } set { this.SetPropertyValue("DisabledImage", value); } }

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection { get { return this.GetPropertyValue<RowSelectionEnum>("RowSelection"); } set { this.SetPropertyValue("RowSelection", value); } }


		#region Confirm
		[NodePropertyDefinition, Category("Confirm")]
		public ConfirmTypeEnum Confirm { get { return this.GetPropertyValue<ConfirmTypeEnum>("Confirm"); } set { this.SetPropertyValue("Confirm", value); } }

		[NodePropertyDefinition, Category("Confirm"), BaseDesignerNodeVisibleResolver("Confirm"), BaseDesignerNodeDefaultValueResolver("")]
		public string ConfirmMessage { get { return this.GetPropertyValue<string>("ConfirmMessage"); } set { this.SetPropertyValue("ConfirmMessage", value); } }

		#endregion Confirm
        /// <summary>
        /// Every property is reported visible here; subclasses can override this to hide properties
        /// by name.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			value = null;

			if (propertyName == "Caption")
			{
				// Inserts a space between a lowercase letter and a following uppercase letter. For
				// example, "SaveOrder" becomes "Save Order", while "XMLExport" stays unchanged
				// because no lowercase letter comes before an uppercase one.
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ConfirmMessage")
			{
				// The ConfirmMessage default comes from the panel designer settings, not from the
				// node.
				value = settings.ConfirmMessage;
			}
			else if (propertyName == "Description")
			{
				value = this.InternalName;
			}

			// The result is true only when a branch set a non-null value. Any other property name,
			// or a null settings message, returns false with value left null.
			return value != null;
		}

        /// <summary>
        /// Accepts every value for every property; overriding is the only way to add validation.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            return true;
        }

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only the Conditional confirm type gets a body, and that body is just a comment line
			// naming the variable to set. Every other Confirm value returns null.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm rootElement = this.FormDesignerPart.RootElement as SDForm;

				return "//Use the &" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// There are three outcomes. The result is null when the node is not included. It is an
			// empty string when the node is included but not under a grid, or when RowSelection is
			// None. It is a commented template only for a grid child that has row selection.
			if (this.IsIncluded())
			{
				if (this.IsGridAssociated())
				{
					if (this.RowSelection != RowSelectionEnum.None)
					{
						StringBuilder internalDescription = new StringBuilder();
						internalDescription.AppendLine("/*");
						internalDescription.AppendLine("// The event must follow the format shown below:");
						internalDescription.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
						internalDescription.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
						internalDescription.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
						// IsGridAssociated has already confirmed that the parent is a
						// BaseGridNode, so the as cast yields a node whose Grid control name fills
						// the For Each line.
						internalDescription.AppendLine(string.Format("For Each Selected Line in {0}", (this.Parent as BaseDesignerNode).GetControlNameFromId("Grid")));
						internalDescription.AppendLine("\tItemProcedure.Call()");
						internalDescription.AppendLine("EndFor");
						internalDescription.AppendLine("GlobalProcedure.Call()");
						internalDescription.AppendLine("*/");
						return internalDescription.ToString();
					}
					return string.Empty;
				}
				return string.Empty;
			}
			return null;
        }

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			StringBuilder sbMethod = new StringBuilder();
			if (this.IsIncluded())
			{
				// Whatever is produced for an included node is wrapped between Composite and
				// EndComposite.
				sbMethod.AppendLine("Composite");
				// When Confirm is not Never, the flag is set True and the message is assigned.
				// Next comes an editable user section, then the UserConfirmationRequired
				// subroutine, which may clear the flag. The confirm dialog runs only while the
				// flag is still set. The action runs when the flag is false or the response is
				// true.
				if (this.Confirm != ConfirmTypeEnum.Never)
				{
					SDForm rootElement = this.FormDesignerPart.RootElement as SDForm;

					sbMethod.AppendLine("&" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " = True");
					// ConfirmMessage is placed between double quotes exactly as stored, with no
					// escaping applied.
					sbMethod.AppendLine("&" + rootElement.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"");
					UserMethodGeneratorHelper userMethod = new UserMethodGeneratorHelper("ConfirmationRequired");
					sbMethod.AppendLine(userMethod.GetUserSectionStart());
					sbMethod.AppendLine(userMethod.GetUserSectionEnd());
					// This calls the subroutine whose body
					// GenerateUserConfirmationRequiredSubroutine produces under the
					// UserConfirmationRequired id.
					sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
					sbMethod.AppendLine("If &" + rootElement.GetVariableNameFromId("ConfirmationRequired"));
					sbMethod.AppendLine("&" + rootElement.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + rootElement.GetVariableNameFromId("ConfirmMessage") + ")");
					sbMethod.AppendLine("EndIf");
					sbMethod.AppendLine("If not &" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " or &" + rootElement.GetVariableNameFromId("ConfirmResponse"));
					this.AppendActionImplementationUserMethod(sbMethod);
					sbMethod.AppendLine("EndIf");
				}
				else
				{
					this.AppendActionImplementationUserMethod(sbMethod);
				}
				sbMethod.AppendLine("EndComposite");
				return sbMethod.ToString();
			}
			return null;
		}

		/// <summary>
		/// Emits an empty user section named ActionImplementation, followed by a call to the
		/// UserSub routine. This lets custom code run just before that routine on both the
		/// confirmed and unconfirmed paths.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper userMethod = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(userMethod.GetUserSectionStart());
			sbMethod.AppendLine(userMethod.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// True only when the direct parent is a grid node; grandparents are not considered.
			return this.Parent != null && this.Parent is BaseGridNode;
		}

        /// <summary>
        /// No parameter list is supplied for any generated method.
        /// </summary>
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// User-edited parameters are never preserved for any generated method.
        /// </summary>
        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return false;
        }
		public override int GetHelpPageId()
		{
			return 20915;
		}

	}
}
