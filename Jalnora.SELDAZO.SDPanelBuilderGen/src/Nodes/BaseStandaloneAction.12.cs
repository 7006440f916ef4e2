using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'")]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
	[ControlDef("Action", ControlType_Enum.Other,  ControlVisibilityType_Enum.Public,   "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction: BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		#region Properties
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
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
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Confirm")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}
		#endregion

		#region INodeIsVisibleProperty
		/// <summary>
		/// Determines whether the property is visible or not. The property will show in the designer according to this value.
		/// </summary>
		/// <param name="propertyName">The property name</param>
		/// <param name="propertyBag">The instance where the properties can be read to determine it's visibility.</param>
		/// <returns>Visible?</returns>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		#endregion

		#region INodeGetDefaultValue
		/// <summary>
		/// Determines the default value for a property.
		/// </summary>
		/// <param name="propertyName">The property name</param>
		/// <param name="properties">The instance where the properties can be read to determine the default value.</param>
		/// <param name="value">The value</param>
		/// <returns><b>True</b> if <paramref name="value"/> is set with the default value. <b>False</b> otherwise.</returns>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settingsProp = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (propertyName == "Caption")
			{
				// Inserts a space at each lower-to-upper case boundary of the internal name. For
				// example, "DeleteSelectedRows" becomes "Delete Selected Rows". A run of capitals
				// such as "PDFExport" has no such boundary and stays unsplit.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}						
			else if(propertyName == "Description")
			{
				value = InternalName;
			}
			else if(propertyName == "ConfirmMessage")
			{				
				// The default message comes from the designer-wide settings, so every action
				// shares it until its own value is set.
				value = settingsProp.ConfirmMessage;
			}
			
			else
				value = null;
			// Returns false only for properties without a default here, so the caller falls back
			// to its own handling for those.
			return value != null;
		}
		#endregion

		#region INodeValidProperty
		/// <summary>
		/// Determines whether the propertyValue is valid for the propertyName. If not, the error given is shown and the change is canceled.
		/// </summary>
		///<remarks>
		/// Take extra care, since the value can be defined for a different node (derived node, in case the property is defined by the parent node or is shared)
		/// </remarks>
		/// <param name="propertyName">The property name</param>
		/// <param name="propertyBag">The instance where the properties can be read to determine Whether the value is valid or not.</param>
		/// <param name="value">The value to validate.</param>
		/// <returns><b>True</b> if <paramref name="value"/> is valid.</returns>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{						
			return true;
		}
		#endregion

		#region IMethodsGenerator

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// This method returns code only for Conditional. For Yes or No it returns null, even
			// though the event still emits a Do call for this subroutine when Confirm is Yes.
			if (Confirm == ConfirmTypeEnum.Conditional )
			{
				SDForm designerLayout = FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + designerLayout.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// Returns null when the node is not included and an empty string when it is included
			// but there is nothing to suggest. These are two distinct results for the caller.
			if (IsIncluded())
			{
				if (IsGridAssociated())
				{
					// The commented template is produced only for a grid action with RowSelection
					// set to ALL. It is emitted as a comment block, so it has no effect until the
					// user edits it.
					if (RowSelection == RowSelectionEnum.ALL)
					{
						StringBuilder sb = new StringBuilder();
						sb.AppendLine("/*");
						sb.AppendLine("// The event must follow the format shown below:");
						sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
						sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
						sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
						// The grandparent here is the grid, which holds only because
						// IsGridAssociated checked its type above.
						sb.AppendLine(string.Format("For Each Selected Line in {0}",(Parent.Parent.GetControlNameFromId("Grid"))));
						sb.AppendLine("	ItemProcedure.Call()");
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
				return string.Empty;
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			// The event body is always wrapped in Composite...EndComposite. When the node is not
			// included, no event is generated.
			if (IsIncluded())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");

				// When Confirm is Yes or Conditional, the generated event sets the confirmation
				// flag to True and then runs the UserConfirmationRequired subroutine, which may
				// clear it. The action runs when confirmation was not required or the user
				// accepted.
				if (Confirm == ConfirmTypeEnum.Yes || Confirm == ConfirmTypeEnum.Conditional)
				{
					SDForm designerLayout = FormDesignerPart.RootElement as SDForm;
					sb.AppendLine("&" + designerLayout.GetVariableNameFromId("ConfirmationRequired") + " = True");
					// ConfirmMessage is copied between double quotes, with each quote character
					// inside the message doubled so the generated string stays intact.
					sb.AppendLine("&" + designerLayout.GetVariableNameFromId("ConfirmMessage") + " = \"" + (ConfirmMessage ?? string.Empty).Replace("\"", "\"\"") + "\"");
					UserMethodGeneratorHelper userCode = new UserMethodGeneratorHelper("ConfirmationRequired");
					sb.AppendLine(userCode.GetUserSectionStart());
					sb.AppendLine(userCode.GetUserSectionEnd());
					// This call comes after the flag is set, so the subroutine sees True as the
					// default value and can override it before the If reads it.
					sb.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));
					sb.AppendLine("If &" + designerLayout.GetVariableNameFromId("ConfirmationRequired"));
					sb.AppendLine("&" + designerLayout.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + designerLayout.GetVariableNameFromId("ConfirmMessage") + ")");
					sb.AppendLine("EndIf");
					// If the flag is cleared, the action runs without prompting, because
					// ConfirmResponse is only assigned inside the If above.
					sb.AppendLine("If not &" + designerLayout.GetVariableNameFromId("ConfirmationRequired") + " or &" + designerLayout.GetVariableNameFromId("ConfirmResponse"));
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
			return null;
		}

		/// <summary>
		/// Emits an empty user section named ActionImplementation followed by the call to the
		/// UserSub subroutine. The user code therefore runs before that subroutine.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper userCode = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(userCode.GetUserSectionStart());
			sbMethod.AppendLine(userCode.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// The action's parent is a container, and the grid is expected one level above it.
			return (Parent.Parent != null && Parent.Parent is BaseGridNode);
		}

		#endregion
		#region IMethod

		/// <summary>
		/// Configures the setting parameter 
		/// </summary>
		/// <param name="method">The MethodDefAttribute that abstracts the generator's method definition in the Designer. User must keep the parameters when the method is regenerated.</param>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Configures the UserMethod Parameters
		/// </summary>
		/// <param name="method">The MethodDefAttribute that abstracts the generator's method definition in the Designer. User must keep the parameters when the method is regenerated.</param>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		public override int GetHelpPageId()
		{
			// Help page identifier used by the designer for this node type.
			return 20915;
		}
	}
}
