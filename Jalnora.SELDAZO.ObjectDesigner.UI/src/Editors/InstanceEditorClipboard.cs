/*
 * Copies designer nodes to and from the system clipboard as XML text under a Root element.
 * StoreElements writes that text. CanLoadAsChildrenOf parses it into a throwaway collection and
 * asks the parent whether it accepts those nodes. LoadElements asserts that check and then parses
 * the text again into the caller's collection.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
	internal static class InstanceEditorClipboard
	{
		public static bool CanLoadAsChildrenOf(BaseDesignerNode candidateParent)
		{
			try
			{
				if (Clipboard.ContainsText())
				{
					string aux = Clipboard.GetText();
					// A cheap prefix check rejects ordinary text before any XML parsing, so text
					// with leading whitespace is rejected as well.
					if (!aux.StartsWith("<Root>"))
					{
						return false;
					}
					XmlDocument doc = new XmlDocument();
					// A null resolver stops the parser from fetching external resources named in
					// the pasted text.
					doc.XmlResolver = null;
					doc.LoadXml(aux);
					BaseDesignerNodeCollection list = new BaseDesignerNodeCollection();
					if (list.FromXml(doc.DocumentElement, candidateParent, FormDesignerPart.SerializationFormat.Clipboard))
					{
						return candidateParent.SupportChilds(list);
					}
				}
				return false;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		public static void LoadElements(BaseDesignerNode parent, BaseDesignerNodeCollection elements)
		{
			Trace.Assert(CanLoadAsChildrenOf(parent));

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml((string)Clipboard.GetDataObject().GetData(DataFormats.Text));
			elements.FromXml(doc.DocumentElement, parent, FormDesignerPart.SerializationFormat.Clipboard);
		}

		public static void StoreElements(BaseDesignerNodeCollection elements)
		{
			XmlDocument doc = new System.Xml.XmlDocument();
			XmlElement root = doc.CreateElement("Root");
			doc.AppendChild(root);
			elements.ToXml(doc.DocumentElement, FormDesignerPart.SerializationFormat.Clipboard);
			// Passing true keeps the text on the clipboard after the application exits.
			Clipboard.SetDataObject(doc.OuterXml, true);			
		}
	}
}
