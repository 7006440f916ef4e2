/*
 * Registers ActionNode as the designer node type for a single action: it is not an object root, it
 * is tied to a base action icon and to the "Actions" collapse name, and it implements the node
 * interfaces listed on the class. The only member shown is an override with an empty body.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Common.Controls.PropertiesEditors.AttributeSelectorEditor;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.GXplorer.Commands.ObjectCommands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Conditions;
using Jalnora.SELDAZO.WebPanelBuilderGen.EditorsUI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertiesEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertiesEditors.PickerTypes;
using LanviRa.Resources;
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using DefaultValueProvider = Jalnora.SELDAZO.ObjectDesigner.Generator.DefaultValueProvider;
using IWebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator;
using IAbstractWebFormGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// NodeDefinition turns off conditional help, the layout definition and the visible internal
	/// name for this node; IconFullName pairs the icon resource type with the entry named
	/// BaseAction.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition(nodeType: "Action", isObjectRoot: false, associatedPackageIconType: typeof(LanviRa.Resources.Icons), HasConditionalHelp = false, HasLayoutDefinition = false, InternalNameVisible = false, IconFullName = "LanviRa.Resources.Icons, BaseAction", CollapsNodeName = "Actions")]
	public class ActionNode : BaseStandaloneAction, IWebFormAction, IBaseDesignerNode, IInitialize, INodePositionHorizontal, INodePositionVertical, IKeyProperty, IXmlMappable, INodeIsVisibleProperty, ISecurityParentNode, IHelpUrlNode, ILastInsertedPositionNode
	{
		/// <summary>
		/// The override has an empty body, so this node adds nothing to the event collection for
		/// any part id.
		/// </summary>
		public override void AddChildrenPredefinedEvents(EventCollection events, string partId) { }
	}
}
