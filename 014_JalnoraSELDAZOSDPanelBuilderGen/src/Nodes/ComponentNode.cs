using System.ComponentModel;
using System.Xml;

using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Strings;
using Jalnora.Common.Services;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Delegates;
using Jalnora.Architecture.Common.Objects;

using GarmeLin.WorkWithDevices.Attributes;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.NetManaged;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Theme;
using Jalnora.SELDAZO.Common.Theme.Color;
using Jalnora.SELDAZO.Common.Theme.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common;
using System;
using Jalnora.Genexus.Common.Parts.Generating;
using Jalnora.Genexus.Common.Layout.Viewer;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Embedded component whose control name is just its InternalName, with no prefix or suffix.
	/// </summary>
	[
	ControlDef(ComponentNode.ControlsId.Component, ControlType_Enum.Control, ControlVisibilityType_Enum.DesignAndRenderAndRuntime, "{InternalName}"),
	NodeDefinition("Component", false, "WebComponentControl",
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName")
	]
	public class ComponentNode : BaseDesignerNode, ISDLayoutGenerator
	{
		internal static class ControlsId
		{
			public const string Component = "Component";
		}

		public ComponentNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#region Overrides

		public override string InternalCaption
		{
			get
			{
				if (!String.IsNullOrEmpty(InternalName))
					return InternalName;

				return base.InternalCaption;
			}
		}
		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Ignores the layout size and root; the output is the same at every screen size.
		/// </summary>
		public string GetLayout(LayoutSize layoutSize, XmlNode layoutRoot)
		{
			return SDLayoutHelper.Component(GetControlNameFromId(ControlsId.Component));
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19926;
		}
	}
}
