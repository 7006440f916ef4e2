using System;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the designer root for a web page. The ControlDef, MethodDef and VariableDef
	// attributes list the controls, events and variables that generation may emit, and the Title
	// property doubles as the node caption through CaptionProperties.
	public partial class WebFormNode
	{
		// Starts as an empty string rather than null, so code reading GridLayout before anything
		// assigns it gets "" and needs no null check.
		internal string GridLayout { get; set; } = "";
	} // class
} // namespace
