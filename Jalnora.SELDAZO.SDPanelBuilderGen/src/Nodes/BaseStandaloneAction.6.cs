/*
 * Defines a designer node for a standalone action: its editable properties (caption, images, grid
 * row selection, confirmation), the defaults for some of them, and the source text for its
 * generated methods. The class attributes declare a hidden button control and two methods, Event
 * and UserSub. Their bodies come from the methods tagged with BaseDesignerNodeMethodImplementer.
 * GenerateActionMainEvent wraps the action in Composite/EndComposite, adds confirmation prompting
 * through variables named by the root SDForm when Confirm is set, and ends by invoking the
 * UserSub. The Event and UserSub generators return null when IsIncluded is false.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.PropertyEditors;
using Artech.Common.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Drawing.Design;
using Artice.SELDAZO.Genexus.Common.PropertyEditors;
using Artech.Architecture.Common.Converters;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDefAttribute("Action", ControlType_Enum.Button, ControlVisibilityType_Enum.Invisible, "{InternalName}_Action", true)]
	[MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Source, "'E_{InternalName}'", false)]
	[MethodDefAttribute("UserSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.SourceAndHeader, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		#region Properties

		/// <summary>
		/// The default is re-resolved when the parent changes, and comes from GetDefaultValue,
		/// which splits the camel-cased InternalName into words.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(BaseDesignerNodeDefaultResolverType_Enum.OnParentChange)]
		public string Caption
		{
			// Values live in the node's property bag under string keys, so each key must match the
			// property name that GetDefaultValue and the visibility conditions compare against.
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver(BaseDesignerNodeVisibleResolverType_Enum.OnParentChange, IsVisibleConditionsOperation.And,
			BaseDesignerNodeVisibleConditions.NodeTypeIsNotGrid)]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver(BaseDesignerNodeVisibleResolverType_Enum.OnParentChange, IsVisibleConditionsOperation.And,
			BaseDesignerNodeVisibleConditions.NodeTypeIsNotGrid)]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}

		/// <summary>
		/// Shown only under a grid parent; a value other than None, together with a grid parent,
		/// makes GenerateActionUserSubroutine emit the For Each template.
		/// </summary>
		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver(BaseDesignerNodeVisibleResolverType_Enum.OnParentChange, IsVisibleConditionsOperation.And,
			BaseDesignerNodeVisibleConditions.NodeTypeIsGrid)]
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
		/// Shown only when the ControlConfirmationRequired condition holds; its text is placed
		/// inside double quotes in the generated ConfirmMessage assignment.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver(
			BaseDesignerNodeVisibleResolverType_Enum.DependsOnValueOfProperty,
			IsVisibleConditionsOperation.And,
			BaseDesignerNodeVisibleConditions.ControlConfirmationRequired)]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		#endregion

		#region Public methods

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced; any other property name leaves value null
		/// and reports no default.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The panel-wide designer settings supply the default confirmation message.
			var globalSettings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			value = null;

			if (propertyName == "ConfirmMessage")
			{
				value = globalSettings.ConfirmMessage;
			}
			else if (propertyName == "Caption")
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one,
				// reading InternalName from the supplied bag: "SaveOrder" becomes "Save Order",
				// and "saveHTMLFile" becomes "save HTMLFile" because only the "eH" pair matches.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "Description")
			{
				// Unlike Caption, this uses the node's own InternalName rather than the bag passed
				// in.
				value = InternalName;
			}

			return value != null;
		}

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		#endregion

		#region IMethodGenerator methods

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only Conditional confirmation gets a body, a hint naming the ConfirmationRequired
			// variable; every other mode returns null.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm sfPanel = ((FormDesignerPart)FormDesignerPart).RootElement as SDForm;
				return "//Use the &" + sfPanel.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";								
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			if (IsIncluded())
			{                
				// An included action gets the commented-out For Each template only under a grid
				// with row selection; otherwise it gets an empty body. Null is reserved for
				// actions that are not included.
				if (IsGridAssociated() && RowSelection != RowSelectionEnum.None)
				{
					StringBuilder sbmethodBody = new StringBuilder();
					sbmethodBody.AppendLine("/*");
					sbmethodBody.AppendLine("// The event must follow the format shown below:");
					sbmethodBody.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
					sbmethodBody.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
					sbmethodBody.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
					// The grid's control name is looked up through the parent node by the id
					// "Grid".
					sbmethodBody.AppendLine(string.Format("For Each Selected Line in {0}", Parent.GetControlNameFromId("Grid")));
					sbmethodBody.AppendLine("	ItemProcedure.Call()");
					sbmethodBody.AppendLine("EndFor");
					sbmethodBody.AppendLine("GlobalProcedure.Call()");
					sbmethodBody.AppendLine("*/");
					return sbmethodBody.ToString();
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
				StringBuilder callBaseImplementationContent = new StringBuilder();
				callBaseImplementationContent.AppendLine("Composite");

				// The block sets the flag and message, then leaves a user section and calls the
				// UserConfirmationRequired sub so user code can change the flag. It prompts only
				// if the flag is still set. The action then runs when no confirmation was required
				// or the response was true. For example, if the user sub sets the flag False, the
				// prompt is skipped and "If not False or ..." runs the action.
				if (Confirm != ConfirmTypeEnum.None)
				{
					SDForm sfPanel = ((FormDesignerPart)FormDesignerPart).RootElement as SDForm;

					callBaseImplementationContent.AppendLine("&" + sfPanel.GetVariableNameFromId("ConfirmationRequired") + " = True");
					callBaseImplementationContent.AppendLine("&" + sfPanel.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");

					// Emits an empty user section named ConfirmationRequired between the
					// assignments and the Do call.
					UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ConfirmationRequired");
					callBaseImplementationContent.AppendLine(helper.GetUserSectionStart());
					callBaseImplementationContent.AppendLine(helper.GetUserSectionEnd());

					callBaseImplementationContent.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));
					callBaseImplementationContent.AppendLine("If &" + sfPanel.GetVariableNameFromId("ConfirmationRequired"));
					callBaseImplementationContent.AppendLine("&" + sfPanel.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + sfPanel.GetVariableNameFromId("ConfirmMessage") + ")");
					callBaseImplementationContent.AppendLine("EndIf");

					callBaseImplementationContent.AppendLine("If not &" + sfPanel.GetVariableNameFromId("ConfirmationRequired") + " or &" + sfPanel.GetVariableNameFromId("ConfirmResponse"));
					AppendActionImplementationUserMethod(callBaseImplementationContent);
					callBaseImplementationContent.AppendLine("EndIf");
				}
				else
				{
					// Without confirmation, the action sequence is emitted directly, with no
					// guard.
					AppendActionImplementationUserMethod(callBaseImplementationContent);
				}

				callBaseImplementationContent.AppendLine("EndComposite");
				return callBaseImplementationContent.ToString();
			}
			return null;
		}

		/// <summary>
		/// Emits the ActionImplementation user section followed by a Do of this node's UserSub.
		/// Both branches of GenerateActionMainEvent share it, so the action sequence is identical
		/// whether or not it is guarded.
		/// </summary>
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(helper.GetUserSectionStart());
			sbMethod.AppendLine(helper.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
		}
		
		/// <summary>
		/// True only when the direct parent is a BaseGridNode.
		/// </summary>
		private bool IsGridAssociated()
		{
			return Parent != null && Parent as BaseGridNode != null;
		}

		#region IMethodsGenerator
		/// <summary>
		/// No generated method of this node declares parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		#endregion

		/// <summary>
		/// Returning false means parameters the user edited on these methods are not kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20915;
		}
	
		#endregion
	}
}
