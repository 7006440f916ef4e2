/*
 * Defines an abstract designer node for a standalone action. Its attributes register a hidden
 * action control, a private user subroutine and a protected event, and the node generates the
 * source for those methods. Property accessors read and write the node's property bag, and
 * GetDefaultValue supplies defaults for Caption, ConfirmMessage and Description.
 * GenerateActionMainEvent wraps the action in a Composite block, optionally guarded by
 * confirmation variables resolved through the root SDForm, and ends by calling the user subroutine
 * whose body GenerateActionUserSubroutine produces. Both generators return null when the node is
 * not included.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Action", ControlType_Enum.DesignerDirectiveControl, ControlVisibilityType_Enum.NotVisibleInLayout, "{InternalName}_Action", true)]
	[MethodDef("UserSub", MethodType_Enum.ExtendingPoint, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", false)]
	abstract public class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		/// <summary>
		/// The default comes from GetDefaultValue and is resolved again when the parent changes.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { this.SetPropertyValue("Caption", value); }
		}

		#region Appearance

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { this.SetPropertyValue("Image", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { this.SetPropertyValue("DisabledImage", value); }
		}

		#endregion

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { this.SetPropertyValue("RowSelection", value); }
		}
		
		#region Confirm

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { this.SetPropertyValue("Confirm", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[NodePropertyDefinition]
		[Category("Confirm")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { this.SetPropertyValue("ConfirmMessage", value); }
		}

		#endregion
		
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Returns true only when a non-null value was assigned, so any unlisted property name
		/// yields false with a null value.
		/// </summary>
		public virtual bool GetDefaultValue(String propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			switch (propertyName)
			{
				case "Caption":
					string activityName = properties.GetPropertyValue<string>("InternalName");
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "SaveOrder" becomes "Save Order", while "URLLoad" has no such pair and
					// stays unchanged.
					value = Regex.Replace(activityName, @"([a-z])([A-Z])", "$1 $2");
					break;

				case "ConfirmMessage":
					value = settings.ConfirmMessage;
					break;

				case "Description":
					// Unlike Caption, this reads the node's own InternalName rather than the value
					// in the passed property bag.
					value = InternalName;
					break;

				default:
					value = null;
					break;
			}

			return value != null;
		}

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only the Conditional mode produces a stub, which tells the user which variable to
			// set; the other modes return null.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm sdForm = FormDesignerPart.RootElement as SDForm;

				return "//Use the &" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// There are three outcomes: null when the node is not included, an empty body for
			// non-grid or current-row actions, and a commented-out template for grid actions on
			// selected rows.
			if (IsIncluded())
			{
				if (IsGridAssociated() && RowSelection != RowSelectionEnum.CurrentRow)
				{
					StringBuilder method = new StringBuilder();
					method.AppendLine(@"/*");
					method.AppendLine(@"// The event must follow the format shown below:");
					method.AppendLine(@"//    - One and only one procedure must be invoked inside the For Each block.");
					method.AppendLine(@"//    - That procedure may use variables or attributes present in the grid.");
					method.AppendLine(@"//    - Optionally, a global procedure may be invoked after the For Each block.");
					// The grid is the grandparent node, and its control name is looked up by the
					// "Grid" id.
					method.AppendLine(@"For Each Selected Line in " + Parent.Parent.GetControlNameFromId("Grid"));
					method.AppendLine("\tItemProcedure.Call()");
					method.AppendLine(@"EndFor");
					method.AppendLine(@"GlobalProcedure.Call()");
					method.AppendLine(@"*/");

					return method.ToString();
				}
				else
				{
					return string.Empty;
				}
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (IsIncluded())
			{
				StringBuilder methodSource = new StringBuilder();

				// The composite block holds the optional confirmation steps followed by the action
				// call, so the action only runs after any confirmation has been handled.
				methodSource.AppendLine(@"Composite");

				if (Confirm != ConfirmTypeEnum.None)
				{
					SDForm sdForm = FormDesignerPart.RootElement as SDForm;

					// ConfirmationRequired starts as True, and the message text is placed between
					// double quotes exactly as stored.
					methodSource.AppendLine(@"&" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
					methodSource.AppendLine(@"&" + sdForm.GetVariableNameFromId("ConfirmMessage") + @" = """ + ConfirmMessage + @"""");

					// This user section comes before the confirmation subroutine call, so code
					// placed in it can change ConfirmationRequired before the check runs.
					UserMethodGeneratorHelper umhConfirm = new UserMethodGeneratorHelper("ConfirmationRequired");

					methodSource.AppendLine(umhConfirm.GetUserSectionStart());
					methodSource.AppendLine(umhConfirm.GetUserSectionEnd());

					methodSource.AppendLine(@"Do " + GetEventNameFromId("UserConfirmationRequired"));
					methodSource.AppendLine(@"If &" + sdForm.GetVariableNameFromId("ConfirmationRequired"));
					methodSource.AppendLine(@"&" + sdForm.GetVariableNameFromId("ConfirmResponse") + @" = Interop.Confirm(&" + sdForm.GetVariableNameFromId("ConfirmMessage") + ")");
					methodSource.AppendLine(@"EndIf");
					// The action runs either when no confirmation is required or when the user
					// answered the confirm prompt positively.
					methodSource.AppendLine(@"If not &" + sdForm.GetVariableNameFromId("ConfirmationRequired") + @" or &" + sdForm.GetVariableNameFromId("ConfirmResponse"));
					AppendActionImplementationUserMethod(methodSource);
					methodSource.AppendLine(@"EndIf");
				}
				else
				{
					AppendActionImplementationUserMethod(methodSource);
				}

				methodSource.AppendLine(@"EndComposite");

				return methodSource.ToString();
			}

			return null;
		}

		/// <summary>
		/// Writes an empty ActionImplementation user section and then calls the generated user
		/// subroutine, and both branches of the main event reuse this sequence.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper umh = new UserMethodGeneratorHelper("ActionImplementation");

			sbMethod.AppendLine(umh.GetUserSectionStart());
			sbMethod.AppendLine(umh.GetUserSectionEnd());
			sbMethod.AppendLine(@"Do " + GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// Checks the grandparent node, which is the same node whose Grid control name the
			// selected-rows template uses.
			return (Parent.Parent != null && Parent.Parent is BaseGridNode);
		}

		#region IMethodsGenerator Members

		/// <summary>
		/// No parameter list is generated for any method, and KeepUserParameters always returns
		/// false.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region Help

		public override int GetHelpPageId()
		{
			return 20915; //Standalone Action
		}

		#endregion

		#region Enums

		/// <summary>
		/// CurrentRow is the only value that suppresses the selected-rows template for grid
		/// actions.
		/// </summary>
		public enum RowSelectionEnum
		{
			CurrentRow = 0, //Current Row
			SelectedRows = 1 //Selected Rows
		}

		public enum ConfirmTypeEnum
		{
			None,
			Unconditional,
			Conditional
		}

		#endregion
	}
}
