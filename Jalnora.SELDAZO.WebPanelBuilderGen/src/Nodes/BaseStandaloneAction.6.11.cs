/*
 * Declares, through attributes on an abstract action node, generated subs, events, two variables
 * and an edit control whose names are built from templates around the node's {InternalName}. It
 * also supplies a nested resolver that answers property-value lookups for activity-log settings.
 * The resolver holds no state, and each of its methods hands its arguments straight to the
 * matching ActivityLog call.
 */
using System;
using Artech.Architecture.Common.Objects;
using System.Collections.Generic;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Languages;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Templates;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common.GeneratorUtil;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.UI.Framework.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.Common.ActionCode;
using System.Xml.Serialization;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Language.Forms;
using Jalnora.SELDAZO.Common.Utils;
using LanviRa.Utils;
using Artech.Common.Helpers.Collections;
using Artech.Genexus.Common.Objects.DataProviders;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using MsgCatalog = Jalnora.SELDAZO.ObjectDesigner.Resources.Descriptors.Actions.CatalogMessages;
using Jalnora.SELDAZO.ObjectDesigner.Reports;
using Artech.Architecture.Common.Exceptions;
using Jalnora.SELDAZO.Common.ApplicationModel;
using Artech.Packager.UI.WorkWith.Views;
using UI = global::Artech.Architecture.UI.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

[MethodDef("SetRowPosition", MethodType_Enum.SUB, MethodVisibilityType_Enum.SKIP, "'E_SetRowPosition({InternalName})'", true)]
[VariableDef("Action", VariableVisibilityType_Enum.SKIP, "{InternalName}_Action", true)]
[VariableDef("Activity")]
[MethodDef("UserSub", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "'U_{InternalName}'", false)]
[MethodDef("ConfirmNo", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE, "'U_ConfirmNo({InternalName})'", false)]
[MethodDef("ClickEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.SKIP, "&{InternalName}_Action.Click", true)]
[MethodDef("Event", MethodType_Enum.EVENT, MethodVisibilityType_Enum.SKIP, "'E_{InternalName}'", true)]
[ControlDef("ActionControl", ControlType_Enum.EDITCONTROL, ControlVisibilityType_Enum.SKIP, "{InternalName}", true)]
public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
{
	/// <summary>
	/// Adapts ActivityLog to the IValuesResolver contract so a property bag can list and convert
	/// activity-log values. Nothing is cached, so every call reaches ActivityLog again.
	/// </summary>
	public class ActivityLogDefaultItemsResolver : IValuesResolver, IResolver
	{
		/// <summary>
		/// Whether several values may be chosen together is decided entirely by ActivityLog.
		/// </summary>
		public bool GetNonExclusiveValuesSupported()
		{
			return ActivityLog.GetNonExclusiveValuesSupported();
		}

		/// <summary>
		/// Nothing here checks for null or for values outside the list, so those cases are handled
		/// however ActivityLog handles them.
		/// </summary>
		public string GetNameFromValue(object value)
		{
			return ActivityLog.GetNameFromValue(value);
		}

		/// <summary>
		/// The inverse of GetNameFromValue, and a round trip holds only insofar as ActivityLog's
		/// two conversions agree.
		/// </summary>
		public object GetValueFromName(string name)
		{
			return ActivityLog.GetValueFromName(name);
		}

		/// <summary>
		/// The owner is fixed to PropertiesOwner.Action rather than read from the bag, so every
		/// property bag passed in gets its values requested under that same owner.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
		{
			return ActivityLog.GetValues(properties, PropertiesOwner.Action);
		}
	}
}
