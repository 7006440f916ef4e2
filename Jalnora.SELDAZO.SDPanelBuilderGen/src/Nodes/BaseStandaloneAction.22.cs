/*
 * An abstract designer node for a standalone action. It holds caption, image, row-selection and
 * confirmation settings in a property bag and supplies defaults for some of them. It also emits
 * generated source text for the action's event and subroutines. The generator methods are linked
 * by name through BaseDesignerNodeMethodImplementer to the user subroutine, the event and the
 * confirmation subroutine. The main event optionally wraps the call to the user subroutine in a
 * confirmation block. The subroutine body carries a commented For Each template only when the node
 * sits inside a grid. Each generator returns null when the node is not included.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Framework.Transactions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.ControlBase, ControlVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateEvent, "'E_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		/// <summary>
		/// When no value is set, GetDefaultValue derives the caption from InternalName.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Caption { get { return GetPropertyValue<string>("Caption"); } set { SetPropertyValue("Caption", value); } }

		[KBObjectReferenceSettingsAttribute(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference Image { get { return GetPropertyValue<KBObjectReference>("Image"); } set { SetPropertyValue("Image", value); } }

		[KBObjectReferenceSettingsAttribute(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference DisabledImage { get { return GetPropertyValue<KBObjectReference>("DisabledImage"); } set { SetPropertyValue("DisabledImage", value); } }

		/// <summary>
		/// Only affects generated code when the parent node is a BaseGridNode; see
		/// GenerateActionUserSubroutine.
		/// </summary>
		[System.ComponentModel.Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public RowSelectionEnum RowSelection { get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); } set { SetPropertyValue("RowSelection", value); } }

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Confirm")]
		public ConfirmTypeEnum Confirm { get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); } set { SetPropertyValue("Confirm", value); } }

		/// <summary>
		/// The value is inserted verbatim between double quotes in the generated event, so a quote
		/// inside it ends up inside the emitted string literal.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Confirm")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		public string ConfirmMessage { get { return GetPropertyValue<string>("ConfirmMessage"); } set { SetPropertyValue("ConfirmMessage", value); } }

		/// <summary>
		/// The base class shows every property; derived nodes can override this to hide some.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are read before the property name is checked, so a FormDesignerPart that is
			// not the expected type fails even for names that never use the settings.
			SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			if (propertyName == "Caption")
			{
				// Inserts a space only where a lowercase letter is directly followed by an
				// uppercase one, e.g. "SaveOrder" becomes "Save Order" and "getHTTPData" becomes
				// "get HTTPData".
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ConfirmMessage")
			{
				value = settings.ConfirmMessage;
			}
			else if (propertyName == "Description")
			{
				// Uses this node's own InternalName, not the one in the passed property bag.
				value = this.InternalName;
			}
			else
			{
				value = null;
			}
			// False signals that there is no default, which covers unknown names and a null
			// ConfirmMessage in the settings.
			return value != null;
		}

		/// <summary>
		/// Every value is accepted here; derived nodes can override this to add validation.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only Conditional produces a hint comment; every other Confirm value leaves the
			// subroutine without generated content.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm form = this.FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// The caller can tell the two outcomes apart: null means the node is excluded, while
			// an empty string means it is included but needs no template.
			if (this.IsIncluded())
			{
				if (this.RowSelection != RowSelectionEnum.NoRow && this.IsGridAssociated())
				{
					System.Text.StringBuilder st = new System.Text.StringBuilder();
					st.AppendLine("/*");
					st.AppendLine("// The event must follow the format shown below:");
					st.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
					st.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
					st.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
					// Parent is known to be a BaseGridNode at this point, so its grid control name
					// is resolved there.
					st.AppendLine(String.Format("For Each Selected Line in {0}", this.Parent.GetControlNameFromId("Grid")));
					st.AppendLine("\tItemProcedure.Call()");
					st.AppendLine("EndFor");
					st.AppendLine("GlobalProcedure.Call()");
					st.AppendLine("*/");
					return st.ToString();
				}
				return string.Empty;
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (this.IsIncluded())
			{
				StringBuilder sbMethod = new StringBuilder();
				sbMethod.AppendLine("Composite");
				// Any setting except Never emits the block. ConfirmationRequired is first set
				// True, then the user section and the UserConfirmationRequired subroutine may
				// clear it. The dialog is shown only if the flag is still set, and the action runs
				// when confirmation is not required or the response is true.
				if (this.Confirm != ConfirmTypeEnum.Never)
				{
					SDForm form = this.FormDesignerPart.RootElement as SDForm;
					sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmationRequired") + " = True");
					sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"");
					UserMethodGeneratorHelper userMethodGenHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
					sbMethod.AppendLine(userMethodGenHelper.GetUserSectionStart());
					sbMethod.AppendLine(userMethodGenHelper.GetUserSectionEnd());
					sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
					sbMethod.AppendLine("If &" + form.GetVariableNameFromId("ConfirmationRequired"));
					sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + form.GetVariableNameFromId("ConfirmMessage") + ")");
					sbMethod.AppendLine("EndIf");
					sbMethod.AppendLine("If not &" + form.GetVariableNameFromId("ConfirmationRequired") + " or &" + form.GetVariableNameFromId("ConfirmResponse"));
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
			return null;
		}

		/// <summary>
		/// Both branches of GenerateActionMainEvent use this, so the action is always reached
		/// through the same empty ActionImplementation section and the same call to the UserSub
		/// routine.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper userMethodGenHelper = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(userMethodGenHelper.GetUserSectionStart());
			sbMethod.AppendLine(userMethodGenHelper.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
		}
		/* Action is inside a GRID control */
		private bool IsGridAssociated()
		{
			return this.Parent != null && this.Parent is BaseGridNode;
		}

		/// <summary>
		/// No declared method gets generated parameters.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// This fixed help page identifier applies to every derived node that does not override
			// it.
			return 20915;
		}
	}
}
