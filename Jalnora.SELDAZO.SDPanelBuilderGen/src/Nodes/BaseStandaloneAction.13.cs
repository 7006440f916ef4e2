/*
 * Backs a designer node for a standalone action that the class attributes declare as a button
 * control plus an event and a server subroutine. Each property is read from and written to the
 * node's property bag, and GetDefaultValue supplies defaults on request. Three methods marked as
 * method implementers return generated source text for the event, the user subroutine and the
 * confirmation subroutine. The event text is built only when the node is included. It wraps the
 * call to the user subroutine in a Composite block and, unless Confirm is Never, first sets the
 * confirmation variables and asks for confirmation.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers.Strings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Packages.Patterns.Actions;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Action", ControlType_Enum.Button, ControlVisibilityType_Enum.Both, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "'E_{InternalName}'", false)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Server, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
	{
		/// <summary>
		/// The default for this property comes from GetDefaultValue, which derives it from
		/// InternalName.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Caption
		{
			get 
			{
				return base.GetPropertyValue<string>("Caption");
			}
			set 
			{
				base.SetPropertyValue("Caption", value);
			}
		}

		/// <summary>
		/// Visibility is decided by resolvers keyed on the Type value and on parent changes;
		/// IsVisibleProperty here still returns true for every name.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference Image
		{
			get 
			{
				return base.GetPropertyValue<KBObjectReference>("Image");
			}
			set 
			{
				base.SetPropertyValue("Image", value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DisabledImage
		{
			get 
			{
				return base.GetPropertyValue<KBObjectReference>("DisabledImage");
			}
			set 
			{
				base.SetPropertyValue("DisabledImage", value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection
		{
			get 
			{
				return base.GetPropertyValue<RowSelectionEnum>("RowSelection");
			}
			set 
			{
				base.SetPropertyValue("RowSelection", value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get 
			{
				return base.GetPropertyValue<ConfirmTypeEnum>("Confirm");
			}
			set 
			{
				base.SetPropertyValue("Confirm", value);
			}
		}

		/// <summary>
		/// Shown depending on Confirm; its default is taken from the panel designer settings in
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[Category("Confirm")]
		public string ConfirmMessage
		{
			get 
			{
				return base.GetPropertyValue<string>("ConfirmMessage");
			}
			set 
			{
				base.SetPropertyValue("ConfirmMessage", value);
			}
		}

		/// <summary>
		/// Every property is visible in this class; subclasses may override to hide some.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return true;
		}

		public virtual bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// Settings are fetched before the name check, so the cast to FormDesignerPart runs on
			// every call, even for names that need no settings.
			SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

			if (propertyName == "Caption")
			{
				// A space is inserted only between a lowercase letter and a following uppercase
				// letter, e.g. "SaveOrder" becomes "Save Order" but "SaveXMLFile" becomes "Save
				// XMLFile".
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				if (propertyName == "ConfirmMessage")
				{
					value = settings.ConfirmMessage;
				}
				else
				{
					if (propertyName == "Description")
					{
						value = this.InternalName;
					}
					else
					{						
						value = null;
					}
				}
			}

			// Reports a default only when one was produced, so an unlisted name, or a null
			// ConfirmMessage in the settings, yields false.
			return value != null;
		}

		public virtual bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only Conditional gets a body: a hint comment naming the ConfirmationRequired
			// variable; Never and other values return null.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;
				return 
					"//Use the &" + sdForm.GetVariableNameFromId("ConfirmationRequired") +
					" variable to determine if confirmation should be required.";
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementerAttribute("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// Null means the node is not included, while an empty string means it is included but
			// needs no template body.
			if (this.IsIncluded())
			{
				if (this.IsGridAssociated() && RowSelection != RowSelectionEnum.NoRow)
				{
					StringBuilder sbUserMethodBodyComment = new StringBuilder();
					sbUserMethodBodyComment.AppendLine("/*");
					sbUserMethodBodyComment.AppendLine("// The event must follow the format shown below:");
					sbUserMethodBodyComment.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
					sbUserMethodBodyComment.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
					sbUserMethodBodyComment.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
					// The grid control name is looked up on the grandparent node, which the check
					// above has confirmed is a BaseGridNode.
					sbUserMethodBodyComment.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
					sbUserMethodBodyComment.AppendLine("\tItemProcedure.Call()");
					sbUserMethodBodyComment.AppendLine("EndFor");
					sbUserMethodBodyComment.AppendLine("GlobalProcedure.Call()");
					sbUserMethodBodyComment.AppendLine("*/");
					
					return sbUserMethodBodyComment.ToString();
				}

				return string.Empty;
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (!this.IsIncluded())
			{
				return null;
			}

			// The body is framed by Composite and EndComposite, with the action call placed inside
			// or behind the confirmation logic.
			StringBuilder sbMethod = new StringBuilder();
			sbMethod.AppendLine("Composite");

			if (ConfirmTypeEnum.Never == Confirm)
			{
				AppendActionImplementationUserMethod(sbMethod);
			}
			else
			{
				SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;

				// The flag is set to True and the message assigned before the empty
				// ConfirmationRequired user section, so code placed in that section sees both
				// values.
				sbMethod.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmationRequired") + " = True");
				// ConfirmMessage is inserted between double quotes, with each quote in the message
				// doubled so the literal stays intact.
				sbMethod.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmMessage") + " = \"" + (ConfirmMessage ?? string.Empty).Replace("\"", "\"\"") + "\"");
				UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
				sbMethod.AppendLine(userHelper.GetUserSectionStart());
				sbMethod.AppendLine(userHelper.GetUserSectionEnd());
				// The confirmation subroutine runs before the flag is tested, so it can still
				// change ConfirmationRequired.
				sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
				sbMethod.AppendLine("If &" + sdForm.GetVariableNameFromId("ConfirmationRequired"));
				sbMethod.AppendLine("&" + sdForm.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + sdForm.GetVariableNameFromId("ConfirmMessage") + ")");
				sbMethod.AppendLine("EndIf");
				// The action runs when confirmation is not required or the confirm call returned
				// true, so a refused confirmation skips it.
				sbMethod.AppendLine("If not &" + sdForm.GetVariableNameFromId("ConfirmationRequired") +
					" or &" + sdForm.GetVariableNameFromId("ConfirmResponse"));
				AppendActionImplementationUserMethod(sbMethod);
				sbMethod.AppendLine("EndIf");
			}

			sbMethod.AppendLine("EndComposite");

			return sbMethod.ToString();
		}

		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			// Emits an empty ActionImplementation user section followed by a Do of the user
			// subroutine's event name.
			UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(userHelper.GetUserSectionStart());
			sbMethod.AppendLine(userHelper.GetUserSectionEnd());

			sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
		}

		private bool IsGridAssociated()
		{
			// True only when the grandparent is a grid node, which enables the selected-line
			// template.
			return (this.Parent.Parent != null && this.Parent.Parent is BaseGridNode);
		}

		/// <summary>
		/// No parameters are declared for the generated methods.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// User-edited parameters are not kept for any method.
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
