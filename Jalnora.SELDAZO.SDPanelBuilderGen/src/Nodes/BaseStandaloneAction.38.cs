/*
 * Defines an abstract designer node for a standalone action that is shown as a button and
 * generates source text for its Ajax event and its public user subroutine, as declared by the
 * class attributes. Each property is read from and written to the node's property bag by name
 * through GetPropertyValue and SetPropertyValue. The generator methods, tagged with
 * BaseDesignerNodeMethodImplementer, return null when the node is not included. The main event can
 * wrap the action in a confirmation step driven by Confirm and ConfirmMessage. GetDefaultValue
 * supplies defaults from the internal name and the designer settings.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System.Runtime.CompilerServices;

	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Helpers;
	using Jalnora.Common.Helpers;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common.Objects;
	using KBObject = Jalnora.Architecture.Common.Objects.KBObject;
	using Composite = Jalnora.Architecture.Common.Objects.Composite;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Design;
	using Jalnora.SELDAZO.Common.Properties;
	using Jalnora.SELDAZO.Common.Utils;
	using Jalnora.SELDAZO.ObjectDesigner;	
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using ObjectDesignerInterop = Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.QueryParts;
	using Jalnora.SELDAZO.ObjectDesigner.QueryParts.LayoutUtils;
	using Jalnora.SELDAZO.Common.ModuleHelpers;
	using Jalnora.SELDAZO.Common.Constants;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Text;
	
	[MethodDef("Event", MethodType_Enum.Ajax, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", false)]
	[ControlDef("Action", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "{InternalName}_Action", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, 
													 Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, 
													 Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
													 Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
													 Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
	{
		/// <summary>
		/// Its default is built in GetDefaultValue by splitting InternalName into words.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public string Caption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Caption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Only Image objects can be referenced, per the settings attribute; visibility is resolved
		/// against the Type property.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference DisabledImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DisabledImage", value); }
		}

		/// <summary>
		/// None skips the confirmation block in the main event, while Always and Conditional both
		/// emit it; only Conditional also makes the UserConfirmationRequired subroutine emit a
		/// hint.
		/// </summary>
		public enum ConfirmTypeEnum
		{
			None,
			Always,
			Conditional
		}

		public enum RowSelectionEnum
		{
			No,
			Yes
		}

		/// <summary>
		/// This only changes generated code when the action sits under a grid node, where Yes adds
		/// the For Each Selected Line template.
		/// </summary>
		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("RowSelection", value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Confirm", value); }
		}

		/// <summary>
		/// Shown only depending on Confirm; the default comes from the designer settings, and the
		/// text is placed between double quotes in the generated event without escaping.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		public string ConfirmMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		/// <summary>
		/// No property is hidden by this class; subclasses can override this to hide some.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}	
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are loaded on every call, though only ConfirmMessage uses them.
			SDPanelDesignerSettings oCfg = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			value = null;

			if (propertyName == "Description")
			{
				value = this.InternalName;
			}
			else if (propertyName == "Caption")
			{
				// Inserts a space at each lowercase-to-uppercase boundary, so "SaveOrder" becomes
				// "Save Order", while "ABTest" stays "ABTest" because no lowercase letter precedes
				// an uppercase one.
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])",
					"$1 $2");
			}
			else if (propertyName == "ConfirmMessage")
			{
				value = oCfg.ConfirmMessage;
			}
			// Reports success only for the three handled names with a non-null result; any other
			// property name gives false with value null.
			return (value != null);
		}

		/// <summary>
		/// Every value is accepted for every property unless a subclass overrides this.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// For None and Always this returns null; for Conditional it returns a one-line hint
			// naming the ConfirmationRequired variable.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				SDForm form = this.FormDesignerPart.RootElement as SDForm;
				return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.";
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// Three outcomes: null when the node is not included, an empty string when it is
			// included but no template applies, and the commented row-selection template
			// otherwise.
			if (this.IsIncluded())
			{
				if (this.IsGridAssociated())
				{
					if (this.RowSelection == RowSelectionEnum.Yes)
					{
						StringBuilder sb = new StringBuilder();
						sb.AppendLine("/*");
						sb.AppendLine("// The event must follow the format shown below:");
						sb.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
						sb.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
						sb.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
						// The grid name is resolved on the grandparent, which IsGridAssociated has
						// already confirmed is a BaseGridNode.
						sb.AppendLine(String.Format("For Each Selected Line in {0}", ((BaseDesignerNode)((BaseDesignerNode)this.Parent).Parent).GetControlNameFromId("Grid")));
						sb.AppendLine("\tItemProcedure.Call()");
						sb.AppendLine("EndFor");
						sb.AppendLine("GlobalProcedure.Call()");
						sb.AppendLine("*/");
						return sb.ToString();
					}
				}
				return String.Empty;
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (this.IsIncluded())
			{
				StringBuilder sb = new StringBuilder();
				// Everything between Composite and EndComposite forms the generated event body.
				sb.AppendLine("Composite");

				if (this.Confirm != ConfirmTypeEnum.None)
				{
					SDForm form = this.FormDesignerPart.RootElement as SDForm;

					// Setting ConfirmationRequired to True and the message first lets the user
					// section and the UserConfirmationRequired subroutine that follow change them
					// before the prompt is shown.
					sb.AppendLine("&" + form.GetVariableNameFromId("ConfirmationRequired") + " = True");
					sb.AppendLine("&" + form.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"");

					UserMethodGeneratorHelper umConfirm = new UserMethodGeneratorHelper("ConfirmationRequired");
					sb.AppendLine(umConfirm.GetUserSectionStart());
					sb.AppendLine(umConfirm.GetUserSectionEnd());

					sb.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
					sb.AppendLine("If &" + form.GetVariableNameFromId("ConfirmationRequired"));
					// The dialog is shown only while ConfirmationRequired is still true, and the
					// answer is stored in ConfirmResponse.
					sb.AppendLine("&" + form.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + form.GetVariableNameFromId("ConfirmMessage") + ")");
					sb.AppendLine("EndIf");

					// The action runs when no confirmation was needed or the user accepted, so a
					// declined prompt skips it.
					sb.AppendLine("If not &" + form.GetVariableNameFromId("ConfirmationRequired") + " or &" + 
						form.GetVariableNameFromId("ConfirmResponse"));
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			// Emits an empty ActionImplementation user section, then calls the action's user
			// subroutine, whose name comes from the UserSub method template.
			UserMethodGeneratorHelper umMain = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(umMain.GetUserSectionStart());
			sbMethod.AppendLine(umMain.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsGridAssociated()
		{
			// True only when the grandparent is a BaseGridNode; the parent is cast to
			// BaseDesignerNode without a check.
			return ((BaseDesignerNode)this.Parent).Parent != null && ((BaseDesignerNode)this.Parent).Parent is Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.BaseGridNode;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Returns a fixed help page identifier for this node type.
			return 20915;
		}
	}
}
