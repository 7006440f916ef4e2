/*
 * Two pattern editor commands act on the selected pattern instance element. One opens the web
 * panel held in the element's "gxobject" property in the document manager. The other maps the
 * element's specification name to a help page id, where -1 means no help page; Query uses that to
 * disable the command, and Exec starts a process on the link returned for the id.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using System.Diagnostics;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using SELDAZO.Patterns.FendaVio.Resources;
using System.Drawing;
using Resources = Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common;
using ToolsResources = Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;
using Microsoft.Win32;
using System.Xml.Schema;
namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandOpenObject : PatternEditorCommand 
	{
		public override string Text{ get {return "Open Object";	}}
		
		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement baseElement = this.BaseElement;
			// The element's attributes are read as a property bag so the linked object can be
			// fetched by key.
			PropertiesObject props = (PropertiesObject)baseElement.Attributes;
			WebPanel formObject = props["gxobject"] as WebPanel;
            UIServices.DocumentManager.OpenDocument(formObject, new OpenDocumentOptions());
		}
	}
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text{ get {return Messages.CmdGetNodeHelp;}}
		public override System.Drawing.Image Image{ get {return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();}}
		/// <summary>
		/// Query and Exec both call GetNodePageId, so the enabled state and the action agree for
		/// the same element.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = this.GetNodePageId(this.BaseElement);
			status.State = pageId == -1 ? CommandState.Disabled : CommandState.Enabled;
		}
		public override void Exec(CommandData cmdData)
		{
			int pageId = this.GetNodePageId(this.BaseElement);
			if(pageId != -1)
				System.Diagnostics.Process.Start(ToolsResources.WikiLinks.GetLinkForPageId(pageId));
		}
		/// <summary>
		/// The specification name picks the id: "Argument" gives 20430, while "Instance" gives -1
		/// and leaves the command disabled.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeType = baseElement.Specification.Name;
			switch(nodeType)
			{
				case "Menu":
					return 20411;
				case "SubMenu":
					return 20405;
				case "WebObject":
					return 20406;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Instance":
					return -1;
				case "IncludedMenu":
					return 20804;
			}
			// Any name not listed falls through to -1, which also disables the command.
			return -1;
		}
	}
}
