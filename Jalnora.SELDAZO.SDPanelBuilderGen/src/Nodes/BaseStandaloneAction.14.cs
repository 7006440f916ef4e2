/*
 * Defines an abstract designer node for a standalone action whose caption, images, row selection
 * and confirmation settings are read and written through the node's property bag by key.
 * GetDefaultValue supplies defaults for the caption, confirm message and description. The three
 * generator methods return source text for the action's event, its user subroutine and its
 * confirmation subroutine. GenerateActionMainEvent wraps the action in a Composite block. When
 * Confirm is not Never, it adds a confirmation check that calls the UserConfirmationRequired
 * subroutine before running the UserSub subroutine. The event and user-subroutine generators
 * return null when IsIncluded is false.
 */
using System;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}'")]
	[ControlDef("Action", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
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

		[NodePropertyDefinition, Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[Category("Confirm")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Returns true only when a non-null default was produced, so unlisted property names give
		/// null and false.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The settings are fetched for every property name, though only ConfirmMessage uses
			// them.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			if (propertyName == "Caption")
			{
				// Inserts a space between each lowercase letter and the uppercase letter after it,
				// using the InternalName held in the passed bag, so "SaveOrder" becomes "Save
				// Order" while "URLLink" stays unchanged because no lowercase letter precedes an
				// uppercase one.
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ConfirmMessage")
			{
				value = settings.ConfirmMessage;
			}
			else if (propertyName == "Description")
			{
				// Unlike Caption, this reads this node's own InternalName rather than the value in
				// the passed bag.
				value = this.InternalName;
			}
			else
			{
				value = null;
			}

			// A null settings message or a null InternalName makes this return false even for a
			// recognised property.
			return value != null;
		}

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only a Conditional confirm produces a hint comment; every other value returns null,
			// leaving the subroutine without generated text.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm SDForm = FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + SDForm.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// There are three outcomes: null when not included, an empty string when included
			// without per-line grid selection, and a commented template otherwise.
			if (this.IsIncluded())
			{
				if (this.RowSelection == RowSelectionEnum.EachSelectedLine && this.IsGridAssociated())
				{
					StringBuilder sbMethod = new StringBuilder();
					sbMethod.AppendLine("/*");
					sbMethod.AppendLine("// The event must follow the format shown below:");
					sbMethod.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
					sbMethod.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
					sbMethod.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
					// The grid control name is taken from the grandparent node, which
					// IsGridAssociated has just confirmed is a BaseGridNode.
					sbMethod.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
					sbMethod.AppendLine("\tItemProcedure.Call()");
					sbMethod.AppendLine("EndFor");
					sbMethod.AppendLine("GlobalProcedure.Call()");
					sbMethod.AppendLine("*/");
					return sbMethod.ToString();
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
				// Everything generated below sits between Composite and the closing EndComposite.
				sbMethod.AppendLine("Composite");

				// Any Confirm value other than Never goes through the confirmation wrapper, not
				// just Conditional.
				if (Confirm != ConfirmTypeEnum.Never)
				{
					SDForm SDForm = FormDesignerPart.RootElement as SDForm;
					// The flag is set True first so that the user section below, or the
					// UserConfirmationRequired subroutine, can clear it before the If tests it.
					sbMethod.AppendLine("&" + SDForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
					// The configured message text is placed between double quotes exactly as
					// stored.
					sbMethod.AppendLine("&" + SDForm.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");
					var UserMethodGeneratorHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
					sbMethod.AppendLine(UserMethodGeneratorHelper.GetUserSectionStart());
					sbMethod.AppendLine(UserMethodGeneratorHelper.GetUserSectionEnd());
					sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
					sbMethod.AppendLine("If &" + SDForm.GetVariableNameFromId("ConfirmationRequired"));
					// The confirm dialog's result is only asked for when the flag is still true.
					sbMethod.AppendLine("&" + SDForm.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + SDForm.GetVariableNameFromId("ConfirmMessage") + ")");
					sbMethod.AppendLine("EndIf");
					// The action runs when confirmation is not required or when the user accepted
					// the dialog.
					sbMethod.AppendLine("If not &" + SDForm.GetVariableNameFromId("ConfirmationRequired") + " or &" + SDForm.GetVariableNameFromId("ConfirmResponse"));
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

		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			// The user section markers are emitted before the Do line, so the user's code in that
			// section runs ahead of the UserSub subroutine on both the confirmed and the
			// unconfirmed path.
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(helper.GetUserSectionStart());
			sbMethod.AppendLine(helper.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// Checks only the grandparent, so Parent itself must be non-null; any grandparent
			// other than a BaseGridNode gives false.
			return this.Parent.Parent != null && ((this.Parent.Parent) as BaseGridNode != null);
		}

		/// <summary>
		/// Returning null adds no parameters to any generated method.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false means parameters the user edited into generated methods are not
		/// preserved.
		/// </summary>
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
