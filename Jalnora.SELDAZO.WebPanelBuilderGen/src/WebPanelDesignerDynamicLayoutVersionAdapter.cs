using System;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.LanguageHandling;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    internal class WebPanelDesignerDynamicLayoutVersionAdapter : IFormDesignerVersionAdapter
    {
		/// <summary>
		/// Documents below this version get the DefaultTheme conversion; this version and later
		/// pass through unchanged.
		/// </summary>
		private static readonly Version LANVIRA_11_2_0_0 = new Version("11.2.0.0");

		#region Implementation of IFormDesignerVersionAdapter

		public bool ConvertAfterRead(FormDesignerPart formDesignerPart, XmlDocument tmpDocument, Version metadataVersion, Version currentVersion, bool importing)
		{
			return true;
		}

		/// <summary>
		/// Returns true when the conversion path ran, even if no nodes matched, and false for
		/// documents that need no change.
		/// </summary>
		public bool ConvertBeforeRead(XmlDocument document, Version documentVersion, Version currentVersion, KBModel model)
		{
			if (documentVersion < LANVIRA_11_2_0_0)
			{
				XmlNodeList actionsListNodes = document.SelectNodes("//Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode");
				if (actionsListNodes != null)
				{
					foreach (XmlNode actionsListNode in actionsListNodes)
					{
						if (actionsListNode.Attributes["DefaultTheme"] != null && actionsListNode.Attributes["DefaultTheme"].Value != null)
						{
							string defaultType;
							// A node with no DefaultType is handled as a button.
							if (actionsListNode.Attributes["DefaultType"] != null && actionsListNode.Attributes["DefaultType"].Value != null)
							{
								defaultType = actionsListNode.Attributes["DefaultType"].Value;
							}
							else
							{
								defaultType = "Button";
							}
							// Types other than Button, Image and Text get no class property.
							// DefaultTheme is copied, not moved, so the original attribute stays
							// on the node.
							switch (defaultType)
							{
								case "Button":
									XmlHelpers.SetXmlProperty(actionsListNode, "DefaultButtonClass", actionsListNode.Attributes["DefaultTheme"].Value);
									break;
								case "Image":
									XmlHelpers.SetXmlProperty(actionsListNode, "DefaultImageClass", actionsListNode.Attributes["DefaultTheme"].Value);
									break;
								case "Text":
									XmlHelpers.SetXmlProperty(actionsListNode, "DefaultTextClass", actionsListNode.Attributes["DefaultTheme"].Value);
									break;
							}
						}
					}
				}

				return true;
			}

			return false;
		}

		#endregion
    }
}
