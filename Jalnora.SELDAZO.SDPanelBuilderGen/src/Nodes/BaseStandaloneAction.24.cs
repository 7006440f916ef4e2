/*
 * Defines a designer node for a standalone action. Its editable properties (caption, images, row
 * selection and confirmation) are stored in the node's property bag, and it supplies their
 * defaults. It also generates the source text for the action's event and its user subroutine. Each
 * generator method returns null when IsIncluded() is false. When the node is included, the main
 * event wraps a user-editable action section in an optional confirmation block. The user
 * subroutine gets a sample For Each Selected Line comment when the parent is a grid and only the
 * selected row is acted on.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Resources;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		#region Properties

		/// <summary>
		/// Each property reads and writes the bag under a string key equal to its own name.
		/// GetDefaultValue matches on those same strings, so renaming a key without updating it
		/// silently loses the default.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition()]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
		[NodePropertyDefinition()]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		[Category("Confirm")]
		[NodePropertyDefinition()]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		[Category("Confirm")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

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
			// The settings are read on every call, even when the requested property is not
			// ConfirmMessage.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			value = null;
			if (propertyName == "Caption")
			{
				// Inserts a space only at a lowercase-to-uppercase boundary. For example,
				// "SaveOrder" becomes "Save Order", while "PDFExport" has no such boundary and
				// stays unchanged.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			if (propertyName == "Description")
			{
				// Uses this node's own InternalName rather than the one in the passed bag, unlike
				// the Caption branch.
				value = InternalName;
			}
			if (propertyName == "ConfirmMessage")
			{
				value = settings.ConfirmMessage;
			}

			// Returns true only when one of the three names matched and produced a non-null value.
			// Every other property name returns false with a null value.
			return value != null;
		}

		#endregion

		#region INodeValidProperty Members

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		#endregion

		#region Method generator events

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only Conditional produces a body, a hint comment naming the form's confirmation flag
			// variable. Any other Confirm value returns null.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm form = FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// There are three outcomes: null when the node is not included, the sample comment for
			// a grid with OnlySelectedRow, and an empty string for every other included case.
			if (IsIncluded())
			{
				if (IsGridAssociated())
				{
					if (RowSelection == RowSelectionEnum.OnlySelectedRow)
					{
						StringBuilder sbGridComment = new StringBuilder();
						
						sbGridComment.AppendLine("/*");
						sbGridComment.AppendLine("// The event must follow the format shown below:");
						sbGridComment.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
						sbGridComment.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
						sbGridComment.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
						// The grid control's name is resolved from the parent node using the
						// control id "Grid".
						sbGridComment.AppendLine(string.Format("For Each Selected Line in {0}", Parent.GetControlNameFromId("Grid")));
						sbGridComment.AppendLine("	ItemProcedure.Call()");
						sbGridComment.AppendLine("EndFor");
						sbGridComment.AppendLine("GlobalProcedure.Call()");
						sbGridComment.AppendLine("*/");
						return sbGridComment.ToString();
					}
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
				StringBuilder sbMethod = new StringBuilder();
				// Everything the event emits sits between Composite and EndComposite.
				sbMethod.AppendLine("Composite");
				if (Confirm != ConfirmTypeEnum.Never)
				{
					SDForm form = FormDesignerPart.RootElement as SDForm;
	
					// Defaults the flag to True and stores ConfirmMessage inside double quotes
					// exactly as entered, with no escaping.
					sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmationRequired") + " = True");
					sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");
					// The user section and the UserConfirmationRequired subroutine run after the
					// defaults are set, so either can change the flag or the message before the
					// prompt is shown.
					UserMethodGeneratorHelper ummConfirm = new UserMethodGeneratorHelper("ConfirmationRequired");
					sbMethod.AppendLine(ummConfirm.GetUserSectionStart());
					sbMethod.AppendLine(ummConfirm.GetUserSectionEnd());
					sbMethod.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));
					
					sbMethod.AppendLine("If &" + form.GetVariableNameFromId("ConfirmationRequired"));
					// The response variable is assigned only when confirmation is still required
					// at this point.
					sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + form.GetVariableNameFromId("ConfirmMessage") + ")");
					sbMethod.AppendLine("EndIf");
	
					// The action runs when confirmation was switched off or the user accepted the
					// prompt.
					sbMethod.AppendLine("If not &" + form.GetVariableNameFromId("ConfirmationRequired") + " or &" + form.GetVariableNameFromId("ConfirmResponse"));
					AppendActionImplementationUserMethod(sbMethod);
					sbMethod.AppendLine("EndIf");
				}
				else
				{
					// With Confirm set to Never, no confirmation variables are emitted and the
					// action section is called unconditionally.
					AppendActionImplementationUserMethod(sbMethod);
				}
				sbMethod.AppendLine("EndComposite");
				return sbMethod.ToString();
			}
			return null;
		}
		
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			// Emits an empty user-editable ActionImplementation section, then a call to the
			// UserSub method declared on this class.
			UserMethodGeneratorHelper ummAction = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(ummAction.GetUserSectionStart());
			sbMethod.AppendLine(ummAction.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
		}
		
		private bool IsGridAssociated()
		{
			// True only when the parent node is a BaseGridNode. This is what enables the
			// selected-line sample in GenerateActionUserSubroutine.
			return (Parent != null && Parent as BaseGridNode != null);
		}

		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// Returns null for every method definition, and KeepUserParameters returns false for every
		/// method definition.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion
		
		#region Help

		/// <summary>
		/// Define el Topic del Help que debe abrirse para este nodo seleccionado
		/// </summary>
		public override int GetHelpPageId()
		{
			return (20915);
		}

		#endregion
	}
}
