using System;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Artech.Architecture.Common.Objects;

using Artech.Common.Properties;
using Artech.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every VariableDef, ControlDef and MethodDef below declares a variable, control or event that
	// pages built from this node need. Names with {InternalName} take the node's internal name, so
	// each page gets its own copy of those variables and they don't clash.
	public partial class WebFormNode
	{
#region IAbstractWebFormGenerator Members
#endregion //IAbstractWebFormGenerator

		#region IWebFormGenerator Members

		[NodePropertyDefinition(Definition = typeof(SecurityProperty))]
		public bool Security
		{
			// Security goes through the shared SecurityProperty definition rather than a named
			// key, so it reads and writes the same stored value as every other node using that
			// definition.
			get { return SecurityProperty.Instance.GetValue(Attributes); }
			set { SecurityProperty.Instance.SetValue(Attributes, value); }
		}
#endregion //IWebFormGenerator
#region ISelectWebFormGenerator Members
#endregion //ISelectWebFormGenerator

		#region IForm Members

		string IForm.GetWebPanelQualifiedName()
		{
			// The qualified name of the object LayoutObject refers to. It dereferences LayoutObject,
			// so LayoutObject must be set before a generator asks for the web panel name through IForm.
			return LayoutObject.GetFullQualifiedName(Model);
		}
		#endregion
	}
}
