/*
 * Declares an abstract action node whose class attributes describe the methods, subs, variables
 * and control it contributes, each named by a template built around the {InternalName}
 * placeholder. A nested resolver supplies property values by passing every call straight to
 * ActivityLog, adding the CallableObject owner when it lists values.
 */
using System;
using System.Collections.Generic;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Descriptors;
using System.Diagnostics;
using Artech.Common;
using Artech.Udm.Utils;
using Artech.Genexus.Common.Merge;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using Artech.Core.UI.Entities;
using LanviRa.Utils;
using Artech.Genexus.Common.Layout;
using LanviRa.Utils.KBModel;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Graph.UDM;
using LanviRa.Utils.Interop;
using Artech.Genexus.Common.Layout.Grid;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ClickEvent template reads the {InternalName}_Action variable that the Action VariableDef
	/// below declares, so renaming one template means renaming the other to keep them matched.
	/// </summary>
	[MethodDef("ClickEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Provided, "'U_{InternalName}'", false)]
	[ControlDef("ActionControl", ControlType_Enum.ControlWithCode, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'" , true)]
  [VariableDef("Action", VariableVisibilityType_Enum.Hidden, "{InternalName}_Action", true)]
  public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
    /// <summary>
    /// Holds no state of its own; each member forwards to ActivityLog, so the names and values it
    /// offers match ActivityLog's.
    /// </summary>
    public class ActivityLogDefaultItemsResolver : IValuesResolver
    {
      public bool GetNonExclusiveValuesSupported()
      {
        return ActivityLog.GetNonExclusiveValuesSupported();
      }

      public string GetNameFromValue(object value)
      {
        return ActivityLog.GetNameFromValue(value);
      }

      public object GetValueFromName(string name)
      {
        return ActivityLog.GetValueFromName(name);
      }

      /// <summary>
      /// Passes the property bag through unchanged and fixes the owner kind to
      /// PropertiesOwner.CallableObject, the one argument this resolver adds.
      /// </summary>
      public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
      {
        return ActivityLog.GetValues(properties, PropertiesOwner.CallableObject);
      }
    }
  }

}
