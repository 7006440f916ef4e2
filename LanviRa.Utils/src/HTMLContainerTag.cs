/*
 * Builds and walks a tree of layout controls. The XmlNode constructor maps each child element, by
 * lower-cased name, to a WebForm control class or a nested container, which parses its own
 * children in turn, so one call on the root loads the whole layout. Children stay in insertion
 * order in a private list. GetHTML writes the opening tag through the base class, then each
 * child's markup and the closing tag. The search helpers walk that same list breadth-first,
 * depth-first or children-before-parent.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Services;
using System.Text;
namespace LanviRa.Utils
{

	public class HTMLContainerTag: HTMLTag
	{
		public virtual IEnumerable<HTMLTag> ChildTags { get { return m_ChildTags; } }
		public int ChildCount { get { return m_ChildTags.Count; } }
		private List<HTMLTag> m_ChildTags=new List<HTMLTag>();
		public T AddChild<T>(T Child) where T : HTMLTag
		{
			m_ChildTags.Add(Child);
			return Child;
		}
		public void ClearChildren()
		{
			m_ChildTags.Clear();
		}
		public void RemoveChild(HTMLTag Child)
		{
			m_ChildTags.Remove(Child);
		}
		public void RemoveChild(int pos)
		{
			m_ChildTags.RemoveAt(pos);
		}
		/// <summary>
		/// Emptiness is checked before descending, so this pass removes only containers that
		/// already had no children. The separate removal list avoids changing m_ChildTags while it
		/// is being enumerated.
		/// </summary>
		public void RemoveParentsWithoutChildren()
		{
			List<HTMLTag> forRemove=new List<HTMLTag>();
			foreach(HTMLTag child in ChildTags)
			{
				if(child is HTMLContainerTag && (child as HTMLContainerTag).ChildCount==0)
				{
					forRemove.Add(child);
				}
			}
			foreach(HTMLTag child in forRemove)
			{
				m_ChildTags.Remove(child);
			}
			foreach(HTMLTag child in ChildTags)
			{
				if(child is HTMLContainerTag)
				{
					(child as HTMLContainerTag).RemoveParentsWithoutChildren();
				}
			}
		}
		public override void Clear()
		{
			m_ChildTags.Clear();
			base.Clear();
		}
		public HTMLTag FirstChild
		{
			get
			{
				if (m_ChildTags.Count>0)
				{
					return m_ChildTags[0];
				}
				return null;
			}
		}
		/// <summary>
		/// Gets the first child node (Breadth-first search) that matches the target node name
		/// </summary>
		/// <param name="tag"></param>
		public HTMLTag GetFirstNodeTag(string tag)
		{

			return GetFirstNodeTag(tag, this);
		}
		/// <summary>
		/// Gets the first child node (Breadth-first search) that matches the target node name
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="WebForm"></param>
		/// <returns></returns>
		public static HTMLTag GetFirstNodeTag(string tag, HTMLContainerTag WebForm)
		{
			// The starting container is never compared. Each child is matched case-sensitively on
			// its current tag, which depends on the form mode, before it is queued, so a shallower
			// match wins over a deeper one. Returns null when nothing matches.
			Queue<HTMLContainerTag> Nodes=new Queue<HTMLContainerTag>();
			Nodes.Enqueue(WebForm);
			do
			{
				HTMLContainerTag CurrNode=Nodes.Dequeue();
				//Queue them all
				foreach (HTMLTag child in CurrNode.ChildTags)
				{
					if (child.tag == tag) //Instead of loading children nodes!
					{
						return child;
					}
					if (child is HTMLContainerTag)
					{
						Nodes.Enqueue(child as HTMLContainerTag);
					}
				}
			} while (Nodes.Count>0);
			return null;
		}


		public HTMLContainerTag(string LayoutTagName, string HTMLTagName, HTMLContainerTag Parent):base(LayoutTagName, HTMLTagName, Parent) {}
		/// <summary>
		/// The base constructor loads this node's attributes first. Each nested container
		/// constructor then recurses into its own elements, so parsing is depth-first and children
		/// keep document order.
		/// </summary>
		public HTMLContainerTag(XmlNode xmlnode, HTMLContainerTag Parent):base(xmlnode, Parent)
		{
			foreach(XmlNode childNode in xmlnode.ChildNodes)
			{
				// Text nodes, comments and other non-element nodes are skipped; only elements
				// reach the switch.
				if (childNode.NodeType==XmlNodeType.Element)
				{
					HTMLTag child=null;
					string XMLTag=childNode.Name.ToLower();
					switch (XMLTag)
					{
					// Only a tableType attribute equal to Responsive, with name and value compared
					// case-sensitively, makes a ResponsiveTable; any other table is a plain Table.
					case "table":
						bool isResponsiveTable = false;
						foreach (XmlAttribute Attribute in childNode.Attributes)
						{
							if (Attribute.Name == "tableType" && Attribute.Value == "Responsive")
							{
								isResponsiveTable = true;
								break;
							}
						}
						if (isResponsiveTable)
						{
							child=new WebForm.ResponsiveTable(childNode, this); 
						}
						else
						{
							child=new WebForm.Table(childNode, this); 
						}
						break;
					case "tr":
					case "row":
						child=new WebForm.Table.Row(childNode, this);
						break;
					case "td":
					case "cell":
						child=new WebForm.Table.Row.Column(childNode, this);
						break;
					case "gxgrid":
					case "simplegrid":
						child=new WebForm.Grid(childNode, this);
						break;
					case "gxwebcomponent":
					case "component":
						child=new WebForm.WebComponent(childNode, this);
						break;
					case "gxembeddedpage":
						child=new WebForm.EmbeddedPage(childNode, this);
						break;
					case "action":
					case "gxbutton":
						child=new WebForm.Button(childNode, this);
						break;
					case "gxerrorviewer":
					case "errorviewer":
						child=new WebForm.ErrorViewer(childNode, this);
						break;
					case "data":
					case "gxattribute":
						if (WebForm.IsAttribute(childNode))
						{
							child=new WebForm.Attribute(childNode, this);
						}
						else
						{
							child=new WebForm.Variable(childNode, this);
						}
						break;
					case "textblock":
					case "gxtextblock":
						child=new WebForm.Text(childNode, this);
						break;
					case "tbody":
						child=new WebForm.Table.Body(childNode, this);
						break;
					case "image":
					case "img":
						child=new WebForm.Image(childNode, this);
						break;
					case "grid":
					case "gxfreestyle":
						child=new WebForm.FreeStyleGrid(childNode, this);
						break;
					case "contentholder":
						child=new WebForm.ContentHolder(childNode, this);
						break;
					case "div":
					case "form":
					case "layout":
					case "detail":
					case "gxlayout":
					case "actiongroup":
					case "section":
					case "p":
					case "actiongroups":
						child=new HTMLContainerTag(childNode, this);
						break;
					// xmlnode is the parent here, and its name is not lower-cased, so only a
					// parent named exactly tab turns items into Tab controls. Elsewhere an item
					// without attributes is a plain container and one with attributes is a grid
					// column.
					case "item":
						if (xmlnode.Name=="tab")
						{
							child=new WebForm.Tab(childNode, this);
							break;
						}
						else 
						{
							if (childNode.Attributes.Count == 0)
								child = new HTMLContainerTag(childNode, this);
							else
								child=new WebForm.Grid.Column(childNode, this);
							break;
						}
					case "gxcolumn":
						child=new WebForm.Grid.Column(childNode, this);
						break;
					case "tab":
						child=new WebForm.Tabs(childNode, this);
						break;
					case "ucw":
						// gxControlType must be present and numeric; a missing attribute or
						// non-numeric text throws out of the constructor instead of being skipped.
						ControlDefinition CD = GenexusBLServices.UserControlsManager.GetControlInfoById(Context.Model, Int32.Parse(childNode.Attributes["gxControlType"].Value));
						child = BuildUserControl(CD, childNode);
						break;
					case "group":
						child = new WebForm.Group(childNode, this);
						break;
					// child stays null, so this node and everything under it is dropped after the
					// warning.
					case "html": //ignore HTML child nodes - not supported!
						SELDAZOOutput.Warning("HTML control ignored. Node '" + childNode.Name + "'. Attributes:" + XMLNodeAttributes(childNode) + ", XML:'" + childNode.InnerXml + "'.");
						break;
					default:
						// Other names starting with gx are looked up as user controls without
						// those two letters, in original casing, so gxMyChart looks up MyChart.
						// Unknown names are kept as a leaf, or as a container when they have child
						// nodes, so their contents still load.
						if (XMLTag.StartsWith("gx", StringComparison.InvariantCultureIgnoreCase))
						{
							ControlDefinition cd = GenexusBLServices.UserControlsManager.GetDefinition(Context.Model, childNode.Name.Substring(2));
							child = BuildUserControl(cd, childNode);
						}
						else
						{
							SELDAZOOutput.Warning("Unrecognized node '" + childNode.Name + "', child nodes are processed. Attributes:" + XMLNodeAttributes(childNode) + ".");
							if (childNode.ChildNodes.Count == 0) 
								child = new HTMLTag(childNode, this);
							else
								child = new HTMLContainerTag(childNode, this);
						}
						break;
					}
					if(child!=null) AddChild(child);
				}
			}
		}
		/// <summary>
		/// Only a definition named exactly QueryViewer gets its own class. Without a definition,
		/// the node survives as a container only if it has child nodes; otherwise null is returned
		/// and nothing is added.
		/// </summary>
		private HTMLTag BuildUserControl(ControlDefinition userControlDefinition, XmlNode xn)
		{
			if (userControlDefinition != null)
			{
				if (userControlDefinition.Name == "QueryViewer")
				{
					return new WebForm.QueryViewer(xn,this);
				}
				else
				{
					return new WebForm.UserControl(userControlDefinition, xn,this);
				}
			} else 
			{
				SELDAZOOutput.Warning("User control ignored, definition not found. Node '" + xn.Name + "'. Attributes:" + XMLNodeAttributes(xn) + ", XML:'" + xn.InnerXml + "'.");
				if (xn.ChildNodes.Count == 0) return null;
				return new HTMLContainerTag(xn, this);
			}
		}
		
		/// <summary>
		/// For a div holding one image, this yields &lt;div ...&gt;&lt;img .../&gt;&lt;/div&gt;.
		/// </summary>
		public override void GetHTML(ref StringBuilder sb)
		{
			startHTMLTag(ref sb);
			GetInnerTagsHTML(ref sb);
		}
		/// <summary>
		/// Use this method to return the html empiece of a tag.
		/// </summary>
		/// <param name="sb"></param>
		internal void GetInnerTagsHTML(ref StringBuilder sb)
		{
			// The leading > finishes the tag that startHTMLTag left open, so this must run right
			// after it. The closing tag uses the current tag name.
			sb.Append(">");
			foreach(HTMLTag child in ChildTags)
			{
				child.GetHTML(ref sb);
			}
			sb.Append("</");
			sb.Append(tag);
			sb.Append(">");
		}

		/// <summary>
		/// This container's own name comes first, then each child's names in list order, giving a
		/// pre-order listing of the subtree.
		/// </summary>
		public override IEnumerable<string> ControlNames()
		{
			foreach(string child in base.ControlNames())
			{
				yield return child;
			}
			foreach(HTMLTag child in ChildTags)
			{
				foreach(string name in child.ControlNames())
				{
					yield return name;
				}
			}
		}
		/// <summary>
		/// Get Child Tree of HTMLContainerTag
		/// </summary>
		/// <returns></returns>
		public IEnumerable<HTMLTag> Tree()
		{
			return Tree(this);
		}
		/// <summary>
		/// Recursive search of all controls in html container
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		public IEnumerable<HTMLTag> Tree(HTMLTag tag)
		{
			// Each child's subtree is yielded before the tag itself, so the starting container
			// comes last. A non-container tag yields only itself.
			if(tag is HTMLContainerTag)
			{
				foreach(HTMLTag child in (tag as HTMLContainerTag).ChildTags)
				{
					foreach(HTMLTag t in Tree(child))
					{
						yield return t;
					}
				}
			}
			yield return tag;
		}
		/// <summary>
		/// Search in controls tree by ControlType
		/// </summary>
		/// <param name="ControlType"></param>
		/// <returns></returns>
		public IEnumerable<HTMLTag> FindControlsByType(HTMLTag ControlType)
		{
			// The argument supplies only its runtime type. Matching uses exact type equality, so
			// instances of subclasses are not returned.
			foreach(HTMLTag tag in Tree())
			{
				if(tag.GetType()==ControlType.GetType())
				{
					yield return tag;
				}
			}
		}
		public HTMLTag FindControlType(HTMLTag HTMLTag)
		{
			foreach(HTMLTag tag in FindControlsByType(HTMLTag))
			{
				return this;
			}
			return null;
		}
		/// <summary>
		/// Searches in the controls tree by control name (depth-first search)
		/// </summary>
		/// <param name="ControlName"></param>
		/// <returns>null if the control name is not found</returns>
		public HTMLTag FindByControlName(string ControlName)
		{
			// This container is tested first. Children are pushed in list order, so the last child
			// is examined first and a later branch can win over an equal name in an earlier one.
			// Names compare case-insensitively.
			Stack<HTMLTag> stk = new Stack<HTMLTag>();
			stk.Push(this);

			while (stk.Count > 0)
			{
				// Pop an item from the stack
				HTMLTag temp = stk.Pop();
				if (temp.HasControlName(ControlName))
				{
					return temp;
				}
				HTMLContainerTag tmpContainerTag = temp as HTMLContainerTag;
				// If we still have children, then push them to the 
				// stack one at a time.
				if (tmpContainerTag != null)
				{
					foreach (HTMLTag currChild in tmpContainerTag.ChildTags)
					{
						stk.Push(currChild);
					}
				}
			}
			return null;
		}
		
	}
}
