/*
 * Defines a form-designer node for an embedded component and produces its layout markup. The
 * designer caption comes from the node's internal name when one is set. GetLayout builds the
 * markup by resolving the control name registered under the Component id and passing it to
 * SDLayoutHelper.Component.
 */
using System.ComponentModel;
using System.Xml;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Strings;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common;
using System;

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
		/// <summary>
		/// Holds the id that links the ControlDef attribute on this class to the lookup in
		/// GetLayout, so both places must use the same string.
		/// </summary>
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
				// A null or empty internal name falls back to the base class caption.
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
			// The id matches the ControlDef declared on this class, whose name template is
			// {InternalName}.
			return SDLayoutHelper.Component(GetControlNameFromId(ControlsId.Component));
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19926;
		}
	}
}
