/*
 * Generates the event and subroutine text for a standalone action, in an abstract base whose
 * subclasses decide through IsIncluded whether anything is emitted. Property values live in the
 * node's property bag, and GetDefaultValue fills Caption, ConfirmMessage and Description when they
 * are unset. The class attributes declare one control and three methods, and each method is filled
 * by a generator tagged with the same id. The main event chains to the two subroutines with Do
 * statements, and Confirm and RowSelection decide the shape of each output.
 */
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Artech.Common.Helpers.Strings;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers.IO;
using System;
using Artech.Genexus.Common.Objects;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using BaseDesignerNodeDefaultValueResolverAttribute = Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each name pattern carries an {InternalName} placeholder; the three MethodDef ids are the
	/// EventsInternalId values, which reappear as literal strings in the implementer attributes
	/// below.
	/// </summary>
	[
	ControlDef(BaseStandaloneAction.ControlsId.Action, ControlType_Enum.Control, ControlVisibilityType_Enum.DesignAndRenderAndRuntime, "{InternalName}_Action", true),
	MethodDef(BaseStandaloneAction.EventsInternalId.Event, MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'"),
	MethodDef(BaseStandaloneAction.EventsInternalId.UserSub, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'U_{InternalName}'"),
	MethodDef(BaseStandaloneAction.EventsInternalId.UserConfirmationRequired, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Standard, "'U_ConfirmationRequired_{InternalName}'"),
	]
	public abstract class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator
	, INodeIsVisibleProperty
	, INodeGetDefaultValue
	, INodeValidProperty

	{
		/// <summary>
		/// The generators test only for No by name, so any other value, Conditional included, sends
		/// GenerateActionMainEvent down the confirmation path.
		/// </summary>
		public enum ConfirmTypeEnum
		{
			No = 0,
			Conditional = 1,
		}

		/// <summary>
		/// The generators only tell None apart from the rest; Single and Multiple both produce the
		/// For Each Selected Line template when the grandparent is a grid.
		/// </summary>
		public enum RowSelectionEnum
		{
			None = 0,
			Single = 1,
			Multiple = 2,
		}

		/// <summary>
		/// ConfirmationRequired serves twice: as the id of a user code section and as the id passed
		/// to GetVariableNameFromId for the flag variable.
		/// </summary>
		internal static class UserCodeSectionId
		{
			public const string ConfirmationRequired = "ConfirmationRequired";
			public const string ActionImplementation = "ActionImplementation";
		}

		internal static class ControlsId
		{
			public const string Action = "Action";
		}

		/// <summary>
		/// These values must stay equal to the literal strings in the
		/// BaseDesignerNodeMethodImplementer attributes, which repeat them instead of using the
		/// constants.
		/// </summary>
		internal static class EventsInternalId
		{
			public const string Event = "Event";
			public const string UserSub = "UserSub";
			public const string UserConfirmationRequired = "UserConfirmationRequired";
		}
		/// <summary>
		/// GenerateActionUserSubroutine and GenerateActionMainEvent return null when this is false;
		/// GenerateUserConfirmationRequiredSubroutine does not check it and depends on Confirm
		/// alone.
		/// </summary>
		public abstract bool IsIncluded();

		public BaseStandaloneAction(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#region Node properties

		/// <summary>
		/// Node Properties
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition(), BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(
			typeof(Artech.Genexus.Common.Objects.Image)
		)]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition(), BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[KBObjectReferenceSettings(
			typeof(Artech.Genexus.Common.Objects.Image)
		)]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(ConfirmTypeEnum.No)]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Confirm")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		#endregion Node properties
		#region Node Properties Action Delegates
		/// <summary>
		/// Reports every property as visible; it is virtual so a derived action can hide properties
		/// by name.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced: an unknown property name, or a null
		/// ConfirmMessage in the settings, leaves value null and yields false.
		/// </summary>
		public virtual  bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings generatorSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			value = null;
			switch (propertyName)
			{

				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// reading InternalName from the passed bag: DeleteCustomer becomes Delete
					// Customer, while XMLExport stays unchanged because no lowercase letter
					// precedes an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					break;
				case "ConfirmMessage":
					value = generatorSettings.ConfirmMessage;
					break;
				case "Description":
					value = InternalName;
					break;
			}
			return (value != null);

		}

		public virtual bool IsValid(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag, object value)
		{

			return true;
		}
		#endregion Node Properties Action Delegates		

		#region Generators

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only Conditional gets a body, a comment pointing the user at the flag variable; with
			// No the method returns null.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm sdPanel = this.FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + sdPanel.GetVariableNameFromId(UserCodeSectionId.ConfirmationRequired) + " variable to determine if confirmation should be required.";
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// Three results are possible: null when the action is excluded, the commented-out
			// template when the grandparent is a grid and RowSelection is not None, and an empty
			// string otherwise.
			if (IsIncluded())
			{
				//Include a comment with the proper behavior for export event on a child standalone action.
				if (this.IsGridAssociated() && this.RowSelection != RowSelectionEnum.None)
				{
					StringBuilder sbMethod = new StringBuilder();
					sbMethod.AppendLine("/*");
					sbMethod.AppendLine("// The event must follow the format shown below:");
					sbMethod.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
					sbMethod.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
					sbMethod.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");

					// The grid control name comes from the grandparent, the same node
					// IsGridAssociated found to be a BaseGridNode.
					sbMethod.AppendLine(String.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
					sbMethod.AppendLine("\tItemProcedure.Call()");
					sbMethod.AppendLine("EndFor");
					sbMethod.AppendLine("GlobalProcedure.Call()");
					sbMethod.AppendLine("*/");

					return sbMethod.ToString();
				}
				else
					return string.Empty;
			}
			else
				return null;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (IsIncluded())
			{
				StringBuilder sbMethod = new StringBuilder();

				sbMethod.AppendLine("Composite");
				if (this.Confirm == ConfirmTypeEnum.No)
				{
					this.AppendActionImplementationUserMethod(sbMethod);
				}
				else
				{
					SDForm sdPanel = this.FormDesignerPart.RootElement as SDForm;

					// The flag is set True before the user section, so confirmation is asked
					// unless the ConfirmationRequired section or the subroutine called below sets
					// it to False.
					sbMethod.AppendLine("&" + sdPanel.GetVariableNameFromId(UserCodeSectionId.ConfirmationRequired) + " = True");
					// ConfirmMessage is placed between double quotes, with any quote inside the
					// message doubled so the literal stays whole.
					sbMethod.AppendLine("&" + sdPanel.GetVariableNameFromId("ConfirmMessage") + " = \"" + (this.ConfirmMessage ?? string.Empty).Replace("\"", "\"\"") + "\"");
					UserMethodGeneratorHelper userCode = new UserMethodGeneratorHelper(UserCodeSectionId.ConfirmationRequired);

					sbMethod.AppendLine(userCode.GetUserSectionStart());
					sbMethod.AppendLine(userCode.GetUserSectionEnd());
					sbMethod.AppendLine("Do " + this.GetEventNameFromId(EventsInternalId.UserConfirmationRequired));

					sbMethod.AppendLine("If &" + sdPanel.GetVariableNameFromId(UserCodeSectionId.ConfirmationRequired));
					sbMethod.AppendLine("&" + sdPanel.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + sdPanel.GetVariableNameFromId("ConfirmMessage") + ")");
					sbMethod.AppendLine("EndIf");
					// The action runs when no confirmation was needed or the user accepted; with
					// the flag True and a refused confirmation the whole implementation block is
					// skipped.
					sbMethod.AppendLine("If not &" + sdPanel.GetVariableNameFromId(UserCodeSectionId.ConfirmationRequired) + " or &" + sdPanel.GetVariableNameFromId("ConfirmResponse"));

					this.AppendActionImplementationUserMethod(sbMethod);
					sbMethod.AppendLine("EndIf");
				}

				sbMethod.AppendLine("EndComposite");

				return sbMethod.ToString();
			}
			else
				return null;

		}

		/// <summary>
		/// Emits an empty ActionImplementation user section and a call to the user subroutine; both
		/// branches of the main event use it, so the action body is identical with or without
		/// confirmation.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper userCode = new UserMethodGeneratorHelper(UserCodeSectionId.ActionImplementation);

			sbMethod.AppendLine(userCode.GetUserSectionStart());
			sbMethod.AppendLine(userCode.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + this.GetEventNameFromId(EventsInternalId.UserSub));
		}

		/// <summary>
		/// Checks the grandparent, not the direct parent; only a grandparent of type BaseGridNode
		/// counts.
		/// </summary>
		private bool IsGridAssociated()
		{
			return this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
		}
		#endregion Generators

		#region IMethodsNode Members

		/// <summary>
		/// Returns null for every method definition, and KeepUserParameters returns false for every
		/// method.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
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
		#endregion
	}
}
