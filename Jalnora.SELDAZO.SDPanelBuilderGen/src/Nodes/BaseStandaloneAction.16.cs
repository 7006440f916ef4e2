/*
 * Defines a designer node for a standalone panel action, shown as a menu item, that emits event
 * and subroutine source text for the generated panel. Property values live in the node's property
 * bag, and GetDefaultValue supplies fallbacks for Caption, ConfirmMessage and Description.
 * GenerateActionMainEvent builds the event body, which runs the user subroutine and, when Confirm
 * is not None, first calls the confirmation subroutine and prompts the user. The event and user
 * subroutine generators return null when IsIncluded is false.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Services;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Diagnostics;
using Artech.Packages.Patterns;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.WinForms;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.PublicNonVirtual, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedOverride, "'E_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.MenuItem, ControlVisibilityType_Enum.WinNT, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		#region Properties
		/// <summary>
		/// When no value is stored, the default comes from GetDefaultValue, which splits
		/// InternalName into words.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}
		
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}

		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}
		
		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}
		
		/// <summary>
		/// Its default is read from the panel designer settings in GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[Category("Confirm")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage",   value); }
		}

		#endregion

		#region IIsVisibleProperty

		/// <summary>
		/// The base class treats every property as visible. Derived nodes can override this because
		/// it is virtual.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		#endregion


		#region IGetDefaultValue Members

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are fetched before branching, although only the ConfirmMessage branch reads
			// them.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			value = null;

			if(propertyName == "Caption")
			{
				// A space is inserted only between a lowercase letter and the uppercase letter
				// after it. For example, "SaveOrder" becomes "Save Order" and "SaveXMLFile"
				// becomes "Save XMLFile".
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if(propertyName == "ConfirmMessage")
			{
				value = settings.ConfirmMessage;
			}
			else if(propertyName == "Description")
			{
				value = this.InternalName;
			}

			// Returns false for any other property name, or when the resolved value is null, so
			// the caller gets no default.
			return value != null;
		}

		#endregion

		#region IIsValidProperty Members

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		#endregion

		#region IMethodsGenerator Members
		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only Conditional yields a hint. Every other Confirm value returns null.
			if(this.Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm form = this.FormDesignerPart.RootElement as SDForm;
				// The result is a single comment line naming the form variable that the user sets
				// to decide whether confirmation is needed.
				return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
		   
			return null;
		}
		
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			if(this.IsIncluded())
			{
				// The For Each template applies only when the parent is a grid node and rows are
				// selected conditionally.
				if(this.IsGridAssociated() && this.RowSelection == RowSelectionEnum.Conditional)
				{
					StringBuilder sbMethod = new StringBuilder();
					sbMethod.AppendLine("/*");
					sbMethod.AppendLine("// The event must follow the format shown below:");
					sbMethod.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
					sbMethod.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
					sbMethod.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
					// The grid control name is resolved on the parent, which IsGridAssociated has
					// already confirmed is a grid node.
					sbMethod.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.GetControlNameFromId("Grid")));
					sbMethod.AppendLine("\tItemProcedure.Call()");
					sbMethod.AppendLine("EndFor");
					sbMethod.AppendLine("GlobalProcedure.Call()");
					sbMethod.AppendLine("*/");
					return sbMethod.ToString();
				}
			   
				// An included action returns an empty string rather than null, keeping the two
				// outcomes distinct for the caller.
				return string.Empty;
			}
		   
			return null;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if(this.IsIncluded())
			{
				StringBuilder sbMethod = new StringBuilder();
				// The whole body sits between Composite and EndComposite, closed after either
				// branch.
				sbMethod.AppendLine("Composite");

				if(this.Confirm != ConfirmTypeEnum.None)
				{
					SDForm form = this.FormDesignerPart.RootElement as SDForm;

					// ConfirmationRequired is set to True before the user section and the
					// UserConfirmationRequired call, so user code there can clear it.
					sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmationRequired") + " = True");
					sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"");

					UserMethodGeneratorHelper confirmationHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
					sbMethod.AppendLine(confirmationHelper.GetUserSectionStart());
					sbMethod.AppendLine(confirmationHelper.GetUserSectionEnd());
					sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));

					// The Interop.Confirm prompt is shown only while ConfirmationRequired is still
					// true.
					sbMethod.AppendLine("If &" + form.GetVariableNameFromId("ConfirmationRequired"));
					sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + form.GetVariableNameFromId("ConfirmMessage") + ")");
					sbMethod.AppendLine("EndIf");

					// The action runs when confirmation is not required or the user answered yes.
					// If confirmation is required and the user declines, the action is skipped.
					sbMethod.AppendLine("If not &" + form.GetVariableNameFromId("ConfirmationRequired") + " or &" + form.GetVariableNameFromId("ConfirmResponse"));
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
		/// Appends the ActionImplementation user section markers, then a Do call to this node's
		/// UserSub event. Any code the user places inside the markers therefore runs before the
		/// subroutine.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(helper.GetUserSectionStart());
			sbMethod.AppendLine(helper.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// True only when the direct parent is a BaseGridNode. This gates the per-row template
			// in GenerateActionUserSubroutine.
			return this.Parent != null && this.Parent is BaseGridNode;
		}

		#endregion

		#region IMethodsParameters Members

		/// <summary>
		/// Supplies no parameters for any method definition.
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

		#endregion

		#region IHelpEnabled Members

		public override int GetHelpPageId()
		{
			return 20915;
		}

		#endregion
	}
}
