/*
 * Defines an abstract designer node for a standalone action. It keeps its settings (caption,
 * images, row selection, confirmation) in the node's property bag and generates event and
 * subroutine source text for the form. GetDefaultValue supplies defaults: the caption comes from
 * the InternalName, the confirm message comes from the designer settings, and the description is
 * the node's InternalName. Every property is reported visible and valid. GenerateActionMainEvent
 * builds a Composite block that optionally asks the user to confirm before running the
 * ActionImplementation user section and the UserSub subroutine. The confirmation variable names
 * are looked up on the form's root SDForm.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Drawing.Design;
using System.Xml.Serialization;

using Artech.Common.Util;
using Artech.Common.Collections;
using Artech.Genexus;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Dependencies;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Architecture.Common.Events;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.UI.Framework.Designer.EditorScrolling;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Helpers.UI;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Action", ControlType_Enum.Global, ControlVisibilityType_Enum.Actual, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Action, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", false)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Actual, "'U_{InternalName}'", false)]
   public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, INodeValidProperty
   {
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Caption
		{
			// Each property accessor reads and writes the bag entry whose key matches the property
			// name.
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		#region Image/DisabledImage

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public KBObjectReference DisabledImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
			set { SetPropertyValue("DisabledImage", value); }
		}

		#endregion

		#region RowSelection

		[NodePropertyDefinition()]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		#endregion

		#region Confirm/ConfirmMessage

		[NodePropertyDefinition()]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[Category("Confirm")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		#endregion

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The settings are fetched on every call, even when the requested property is not
			// ConfirmMessage.
			var designerSettings = FormDesignerPart.GetSettingsProperties<Nodes.Settings.SDPanelDesignerSettings>();
			value = null;

			if (propertyName == "Caption")
			{
				// A space goes between each lowercase letter and the uppercase letter after it, so
				// "SaveItem" becomes "Save Item". "HTMLExport" has no lowercase-then-uppercase
				// pair and stays unchanged.
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ConfirmMessage")
			{
				// The designer-wide confirm message becomes this action's starting ConfirmMessage.
				value = designerSettings.ConfirmMessage;
			}
			else if (propertyName == "Description")
			{
				value = this.InternalName;
			}

			// Returns false when the property matched no branch or the looked-up value is null.
			return (value != null);
		}

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			return true;
		}

		#region IMethodsGenerator Members

		[BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
		public string GenerateUserConfirmationRequiredSubroutine()
		{
			// Only Conditional confirmation gets a body for the UserConfirmationRequired
			// subroutine. Every other Confirm value yields null.
			if (this.Confirm != ConfirmTypeEnum.Conditional)
				return null;

			SDForm form = this.FormDesignerPart.RootElement as SDForm;
			// The body is a single comment line naming the form's ConfirmationRequired variable,
			// which the user's code can set.
			return ("//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") + " variable to determine if confirmation should be required.");
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateActionUserSubroutine()
		{
			// An action that is not included produces no subroutine.
			if (!this.IsIncluded())
				return null;

			// When the grandparent is a grid and rows are processed sequentially, the subroutine
			// starts with a commented-out template describing the required For Each shape. Every
			// other case returns an empty string rather than null.
			if (this.IsGridAssociated() && this.RowSelection == RowSelectionEnum.Sequential)
			{
				StringBuilder template = new StringBuilder();
				template.AppendLine("/*");
				template.AppendLine("// The event must follow the format shown below:");
				template.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
				template.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
				template.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
				// The grid control name is resolved on the grandparent node, which
				// IsGridAssociated has just confirmed is a BaseGridNode.
				template.AppendLine(string.Format("For Each Selected Line in {0}", this.Parent.Parent.GetControlNameFromId("Grid")));
				template.AppendLine("	ItemProcedure.Call()");
				template.AppendLine("EndFor");
				template.AppendLine("GlobalProcedure.Call()");
				template.AppendLine("*/");
				return template.ToString();
			}

			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateActionMainEvent()
		{
			if (!this.IsIncluded())
				return null;

			StringBuilder sbMethod = new StringBuilder();
			// The whole event body is wrapped in Composite … EndComposite, and that wrapper is
			// closed on both branches.
			sbMethod.AppendLine("Composite");

			if (this.Confirm == ConfirmTypeEnum.Never)
			{
				// With confirmation set to Never, the implementation section and the UserSub call
				// are emitted with no guard.
				AppendActionImplementationUserMethod(sbMethod);
			}
			else
			{
				SDForm form = this.FormDesignerPart.RootElement as SDForm;

				// ConfirmationRequired starts as True and the message is assigned as a quoted
				// literal. Both happen before the user section and the UserConfirmationRequired
				// subroutine, so either can turn confirmation off.
				sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmationRequired") + " = True");
				sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmMessage") + " = \"" + this.ConfirmMessage + "\"");
				UserMethodGeneratorHelper confirmationHelper = new UserMethodGeneratorHelper("ConfirmationRequired");
				sbMethod.AppendLine(confirmationHelper.GetUserSectionStart());
				sbMethod.AppendLine(confirmationHelper.GetUserSectionEnd());
				sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserConfirmationRequired"));
				sbMethod.AppendLine("If &" + form.GetVariableNameFromId("ConfirmationRequired"));
				// The prompt runs only when confirmation is still required, and its result is
				// stored in ConfirmResponse.
				sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" + form.GetVariableNameFromId("ConfirmMessage") + ")");
				sbMethod.AppendLine("EndIf");
				// The action runs when confirmation was not required or the user accepted the
				// prompt.
				sbMethod.AppendLine("If not &" + form.GetVariableNameFromId("ConfirmationRequired") + " or &" + form.GetVariableNameFromId("ConfirmResponse"));
				AppendActionImplementationUserMethod(sbMethod);
				sbMethod.AppendLine("EndIf");
			}

			sbMethod.AppendLine("EndComposite");
			return sbMethod.ToString();
		}

		/// <summary>
		/// Append the implementation for the UM in place.
		/// </summary>
		void AppendActionImplementationUserMethod(StringBuilder sbMethod)
		{
			// The ActionImplementation user section is emitted empty, followed by a call to this
			// node's UserSub subroutine, so user code placed there runs before that subroutine.
			UserMethodGeneratorHelper implementationHelper = new UserMethodGeneratorHelper("ActionImplementation");
			sbMethod.AppendLine(implementationHelper.GetUserSectionStart());
			sbMethod.AppendLine(implementationHelper.GetUserSectionEnd());
			sbMethod.AppendLine("Do " + this.GetEventNameFromId("UserSub"));
		}

		bool IsGridAssociated()
		{
			// Grid association depends only on the grandparent's type; the parent is not checked.
			return ((this.Parent.Parent != null) && this.Parent.Parent is BaseGridNode);
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Returns null for every method definition.
			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// Returns false for every method definition.
			return false;
		}

		#endregion

		public override int GetHelpPageId()
		{
			// Returns a fixed help page id for this node type.
			return 20915;
		}
	}
}
