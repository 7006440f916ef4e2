/*
 * Defines an abstract designer node for a panel action: it exposes editable properties (caption,
 * images, row selection, confirmation) kept in the node's property store, supplies their defaults,
 * and produces source text for the action's event and subroutines. The generator methods are
 * bound, through their attribute names, to the method definitions declared on the class.
 * GenerateActionMainEvent wraps the action in a Composite block, optionally prompting for
 * confirmation first, and then calls the user subroutine. GenerateActionUserSubroutine fills that
 * subroutine with a commented For Each template when the action sits under a grid with row
 * selection. Both return null when the node is not included.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.ComponentModel;
using System.Text;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Base class for all action nodes belonging to the SD Panel node.
	/// </summary>
	[ControlDef("Action", ControlType_Enum.CompositeSimple, ControlVisibilityType_Enum.ContainerMask, "{InternalName}_Action", CreateSubElements = true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", IsPrivate = false)]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", IsPrivate = false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Caption
		{
			// Each property reads and writes its value under a string key equal to its own name;
			// GetDefaultValue matches on these same strings.
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}

		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		[Category("Confirm")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return true;
		}

		public virtual bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings designerSettings;

			// The settings are read for every property name, although only the ConfirmMessage case
			// uses them.
			designerSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			value = null;
			switch (propertyName)
			{
				case "Caption":
					// Inserts a space wherever a lowercase letter is directly followed by an
					// uppercase one, so "SaveOrder" becomes "Save Order", while "XMLExport" has no
					// such pair and stays unchanged.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					break;
				case "ConfirmMessage":
					value = designerSettings.ConfirmMessage;
					break;
				case "Description":
					value = InternalName;
					break;
			}
			// True only when a case matched and produced a non-null value; unknown names, and a
			// null ConfirmMessage setting, report no default.
			return (value != null);
		}

		public virtual bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only conditional confirmation gets this subroutine, and its body is a single comment
			// pointing the user at the flag variable; every other confirm type yields null.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm rootElement = FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			bool showForEachMsg = false;

			if (IsIncluded())
			{
				// The template applies only when the node's grandparent is a grid and rows are
				// selectable.
				if (IsGridAssociated() && RowSelection != RowSelectionEnum.None)
				{
					showForEachMsg = true;
				}
			}
			else
			{
				return null;
			}

			if (showForEachMsg)
			{
				StringBuilder sbMsg = new StringBuilder();
				sbMsg.AppendLine("/*");
				sbMsg.AppendLine("// The event must follow the format shown below:");
				sbMsg.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
				sbMsg.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
				sbMsg.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
				sbMsg.AppendLine(string.Format("For Each Selected Line in {0}", Parent.Parent.GetControlNameFromId("Grid")));
				sbMsg.AppendLine("\tItemProcedure.Call()");
				sbMsg.AppendLine("EndFor");
				sbMsg.AppendLine("GlobalProcedure.Call()");
				sbMsg.AppendLine("*/");
				return sbMsg.ToString();
			}

			// Included actions without a grid template get an empty body, whereas excluded actions
			// returned null above.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			StringBuilder sbMethod;
			SDForm rootElement;

			if (IsIncluded())
			{
				sbMethod = new StringBuilder();
				sbMethod.AppendLine("Composite");

				// With confirmation on, the flag and message variables are set first and the
				// prompt is shown only while the flag is still true.
				if (Confirm != ConfirmTypeEnum.None)
				{
					rootElement = FormDesignerPart.RootElement as SDForm;
					sbMethod.AppendLine("&" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " = True");
					sbMethod.AppendLine("&" + rootElement.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");

					// An empty ConfirmationRequired user section is placed between the assignments
					// and the prompt.
					UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ConfirmationRequired");
					sbMethod.AppendLine(helper.GetUserSectionStart());
					sbMethod.AppendLine(helper.GetUserSectionEnd());
					// For conditional confirmation the UserConfirmationRequired subroutine is
					// called here, so its code runs before the flag is tested.
					if (Confirm == ConfirmTypeEnum.Conditional)
						sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));

					sbMethod.AppendLine("If &" + rootElement.GetVariableNameFromId("ConfirmationRequired"));
					sbMethod.AppendLine("&" + rootElement.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + rootElement.GetVariableNameFromId("ConfirmMessage") + ")");
					sbMethod.AppendLine("EndIf");
					// The action body runs when confirmation was not required or the user answered
					// yes to the prompt.
					sbMethod.AppendLine("If not &" + rootElement.GetVariableNameFromId("ConfirmationRequired") + " or &" + rootElement.GetVariableNameFromId("ConfirmResponse"));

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
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Shared by both branches so the ActionImplementation user section and the call to the
		/// UserSub subroutine are emitted the same way with or without confirmation.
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
			return (Parent.Parent != null) && (Parent.Parent is BaseGridNode);
		}

		/// <summary>
		/// No generated method of this node declares parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false tells the generator not to keep parameters the user added to these
		/// methods.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		public override int GetHelpPageId()
		{
			return 20915;
		}

	}
}
