/*
 * A designer node for a standalone action. It keeps its properties in a property bag through
 * GetPropertyValue and SetPropertyValue, and supplies their defaults through GetDefaultValue.
 * Three generator methods emit source text for the methods whose ids they carry.
 * GenerateActionMainEvent builds the event body, wrapping the action in a confirmation check
 * unless Confirm is None, and calls the "UserConfirmationRequired" and "UserSub" routines by name.
 * Those routine bodies come from the generators tagged with the same ids. Each generator returns
 * null when IsIncluded() is false.
 */
#region

using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.Objects;

#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
  [MethodDef("UserSub", MethodType_Enum.BeforeEvents, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
  [ControlDef("Action", ControlType_Enum.Action, ControlVisibilityType_Enum.Yes, "{InternalName}_Action", true)]
  [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", false)]
  public abstract partial class BaseStandaloneAction : BaseDesignerNode, IMethodsGenerator, INodeIsVisibleProperty,
                                               INodeGetDefaultValue, INodeValidProperty
  {
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    [NodePropertyDefinition]
    public string Caption
    {
      get { return GetPropertyValue<string>("Caption"); }
      set { SetPropertyValue("Caption", value); }
    }

    [KBObjectReferenceSettings(typeof (Image))]
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
    public KBObjectReference Image
    {
      get { return GetPropertyValue<KBObjectReference>("Image"); }
      set { SetPropertyValue("Image", value); }
    }

    [KBObjectReferenceSettings(typeof (Image))]
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
    public KBObjectReference DisabledImage
    {
      get { return GetPropertyValue<KBObjectReference>("DisabledImage"); }
      set { SetPropertyValue("DisabledImage", value); }
    }

    /// <summary>
    /// Affects generated code only when the parent is a grid node and the value differs from the
    /// enum default; see GenerateActionUserSubroutine.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Category("MultiRow")]
    public RowSelectionEnum RowSelection
    {
      get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
      set { SetPropertyValue("RowSelection", value); }
    }

    /// <summary>
    /// None leaves out the whole confirmation block from the event, and Conditional also makes the
    /// confirmation subroutine emit a hint comment.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Confirm")]
    public ConfirmTypeEnum Confirm
    {
      get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
      set { SetPropertyValue("Confirm", value); }
    }

    /// <summary>
    /// Defaults to the ConfirmMessage held in the designer settings; see GetDefaultValue.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("Confirm")]
    [Category("Confirm")]
    [BaseDesignerNodeDefaultValueResolver("")]
    public string ConfirmMessage
    {
      get { return GetPropertyValue<string>("ConfirmMessage"); }
      set { SetPropertyValue("ConfirmMessage", value); }
    }

    #region INodeIsVisibleProperty Members

    /// <summary>
    /// Every property is reported visible here; subclasses override this to hide some.
    /// </summary>
    public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      return true;
    }

    #endregion

    #region INodeGetDefaultValue Members

    /// <summary>
    /// Returns true only when a non-null default was produced, so unknown property names and a null
    /// settings message both yield false with value null.
    /// </summary>
    public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
      value = null;

      switch (propertyName)
      {
        case "Caption":
          // Inserts a space wherever a lowercase letter is directly followed by an uppercase one:
          // "ApproveOrder" becomes "Approve Order", while "ABCTest" stays unchanged because no
          // lowercase-uppercase pair occurs.
          value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
          break;

        case "Description":
          // Uses this node's own InternalName, not the one in the supplied property bag as the
          // Caption case does.
          value = InternalName;
          break;

        case "ConfirmMessage":
          value = settings.ConfirmMessage;
          break;
      }

      return value != null;
    }

    #endregion

    #region INodeValidProperty Members

    /// <summary>
    /// Every value is accepted for every property; subclasses override this to validate.
    /// </summary>
    public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
    {
      return true;
    }

    #endregion

    #region IMethodsGenerator Members

    [BaseDesignerNodeMethodImplementer("UserConfirmationRequired")]
    public string GenerateUserConfirmationRequiredSubroutine()
    {        
      // Only Conditional produces a body, a hint naming the variable to set; every other value
      // returns null.
      if (Confirm == ConfirmTypeEnum.Conditional)
      {
        // Assumes the root element is an SDForm, since the result of the cast is used without a
        // null check.
        SDForm form = FormDesignerPart.RootElement as SDForm;
        return "//Use the &" + form.GetVariableNameFromId("ConfirmationRequired") +
               " variable to determine if confirmation should be required.";
      }
      
      return null;
    }

    [BaseDesignerNodeMethodImplementer("UserSub")]
    public string GenerateActionUserSubroutine()
    {
      if (IsIncluded())
      {
        // Emits a commented-out template only for grid-associated actions with a row selection
        // mode. An included action in any other case gets an empty string, which differs from the
        // null returned for an excluded one.
        if ((IsGridAssociated()) && (RowSelection != default(RowSelectionEnum)))
        {
          StringBuilder sbMethod = new StringBuilder();
          sbMethod.AppendLine("/*");
          sbMethod.AppendLine("// The event must follow the format shown below:");
          sbMethod.AppendLine("//    - One and only one procedure must be invoked inside the For Each block.");
          sbMethod.AppendLine("//    - That procedure may use variables or attributes present in the grid.");
          sbMethod.AppendLine("//    - Optionally, a global procedure may be invoked after the For Each block.");
          // The grid control name is resolved through the parent node, which the check above
          // guarantees is a BaseGridNode.
          sbMethod.AppendLine(string.Format("For Each Selected Line in {0}", Parent.GetControlNameFromId("Grid")));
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
      if (IsIncluded())
      {
        StringBuilder sbMethod = new StringBuilder();
        // The whole event body is wrapped in Composite ... EndComposite.
        sbMethod.AppendLine("Composite");
        if (Confirm != ConfirmTypeEnum.None)
        {
          SDForm form = FormDesignerPart.RootElement as SDForm;

          // ConfirmationRequired starts as True, so the user section and the
          // UserConfirmationRequired routine that run next can turn confirmation off.
          sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmationRequired") + " = True");
          sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmMessage") + " = \"" + ConfirmMessage + "\"");

          // Start and end markers are emitted back to back, with nothing generated between them.
          var userMethod1 = new UserMethodGeneratorHelper("ConfirmationRequired");
          sbMethod.AppendLine(userMethod1.GetUserSectionStart());

          sbMethod.AppendLine(userMethod1.GetUserSectionEnd());

          sbMethod.AppendLine("Do " + GetEventNameFromId("UserConfirmationRequired"));

          // Trace: if ConfirmationRequired is still True, Interop.Confirm shows the message and
          // its answer goes into ConfirmResponse. The action then runs when confirmation was not
          // required or the answer was true.
          sbMethod.AppendLine("If &" + form.GetVariableNameFromId("ConfirmationRequired"));
          sbMethod.AppendLine("&" + form.GetVariableNameFromId("ConfirmResponse") + " = Interop.Confirm(&" +
                              form.GetVariableNameFromId("ConfirmMessage") + ")");
          sbMethod.AppendLine("EndIf");

          sbMethod.AppendLine("If not &" + form.GetVariableNameFromId("ConfirmationRequired") + " or &" +
                              form.GetVariableNameFromId("ConfirmResponse"));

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

    #endregion

    /// <summary>
    /// Shared by both branches of GenerateActionMainEvent, so the action is invoked the same way
    /// with or without confirmation. It writes the ActionImplementation section markers, then a Do
    /// of the UserSub routine.
    /// </summary>
    private void AppendActionImplementationUserMethod(StringBuilder sbMethod)
    {
      var userMethod = new UserMethodGeneratorHelper("ActionImplementation");
      sbMethod.AppendLine(userMethod.GetUserSectionStart());

      sbMethod.AppendLine(userMethod.GetUserSectionEnd());
      
      sbMethod.AppendLine("Do " + GetEventNameFromId("UserSub"));
    }

    private bool IsGridAssociated()
    {
      return (Parent != null) && (Parent is BaseGridNode);
    }

    /// <summary>
    /// No generated method takes parameters, and user-edited parameters are not kept.
    /// </summary>
    public string GetMethodParameters(MethodDefAttribute method)
    {
      return null;
    }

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
