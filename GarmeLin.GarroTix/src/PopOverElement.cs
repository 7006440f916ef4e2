/*
 * Holds the settings of a pop-over attached to an attribute or variable element in a pattern
 * instance tree: a target web panel, a condition and an argument list. It answers the
 * CommonPopOver queries by deriving the control name from its parent and building a Link call from
 * the web panel's qualified name and the argument values. The web panel is kept both as a loaded
 * object and as a KB reference, and the getter resolves the reference lazily through the instance
 * model, so Parent must be set before it is read. LoadFrom and SaveTo move the reference,
 * condition and arguments to and from a "PopOver" pattern element, and only explicitly set values
 * are written.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
	public class PopOverElement : CommonPopOver, IGarroTixInstanceElement
	{
		protected string m_ElementName;

		WebPanel m_WebComponent;
		KBObjectReference m_WebComponentReference;
		bool m_IsWebComponentDefault;
		string m_Condition;
		bool m_IsConditionDefault;
		ArgumentsElement m_Arguments;

		IGarroTixInstanceElement m_Parent;
		string m_InternalPath;

		/// <summary>
		/// The control name depends on the parent's type. An attribute inside an attributes
		/// collection under a grid yields its grid column name, and any other attribute yields its
		/// attribute name. Variables yield their variable name, and any other parent gives null.
		/// </summary>
		public override string GetControl()
		{
			if (Parent is AttributeElement)
			{
				AttributeElement attribute = Parent as AttributeElement;
				if (attribute.Parent is AttributesElement && attribute.Parent.Parent is IGridElement)
				{
					// Which grid column control name is used depends on whether the grid is
					// generated without a base table.
					return (Parent as AttributeElement).GetGridColumnControlName(((IGridElement)attribute.Parent.Parent).ShouldGenerateGridWithoutBaseTable());
				}
				else
				{
					return attribute.AttributeName;
				}
			}
			else if (Parent is VariableElement)
			{
				return (Parent as VariableElement).VariableName;
			}
			else if (Parent is VariableInFormSectionElement)
			{
				return (Parent as VariableInFormSectionElement).VariableName;
			}
			else
			{
				return null;
			}
		}

		public override string GetUrl()
		{
			// Joins the argument values with commas, so a panel named P with arguments &A and &B
			// gives "P.Link(&A,&B)", and an empty list gives "P.Link()".
			string link = string.Join(",", this != null ? Arguments.Arguments.ConvertAll(arg => arg.Value).ToArray() : null);
			return $"{WebComponent.QualifiedName}.Link({link})";
		}

		public override string GetCondition()
		{
			 return Condition;
		}

		public override void SetWebPanel(WebPanel webPanel)
		{
			 WebComponent = webPanel;
		}

		/// <summary>
		/// Creates the list if none exists, then appends a new argument whose Value is the given
		/// text.
		/// </summary>
		public override void AddArgument(string argument)
		{
			 if (Arguments == null)
				 Arguments = new ArgumentsElement();

			 Arguments.AddArgument().Value = argument;
		}
 
		public override WebPanel GetWebPanel()
		{
			 return WebComponent;
		}

		public override CommonArguments GetArugments()
		{
			 return Arguments;
		}

		public PopOverElement()
		{
			Initialize();
		}

		/// <summary>
		/// The default flags start true, so SaveTo writes nothing for the web panel or condition
		/// until a setter or LoadFrom clears them. The argument list is parented to this element so
		/// that its own Instance lookups reach the instance through it.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_WebComponent = null;
			m_WebComponentReference = null;
			m_IsWebComponentDefault = true;
			m_Condition = "";
			m_IsConditionDefault = true;
			m_Arguments = new ArgumentsElement();
			m_Arguments.Parent = this;
		}

		/// <summary>
		/// Walks up the parent chain, so Parent must be set first.
		/// </summary>
		public GarroTixInstance Instance
		{
			get
			{
				return this.Parent.Instance;
			}
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				return ((IK2BInstanceElement)Parent)?.Instance;
			}
		}


		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public IGarroTixInstanceElement Parent
		{
			get
			{
				return m_Parent;
			}
			internal set
			{
				m_Parent = value;
			}
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}

		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		/// <summary>
		/// The getter resolves the stored reference against the instance model on first read and
		/// caches the result. The setter keeps the reference in step with the object and marks the
		/// value as non-default so SaveTo writes it.
		/// </summary>
		public WebPanel WebComponent
		{
			get
			{
				if (m_WebComponent == null && m_WebComponentReference != null)
				{
					m_WebComponent = (WebPanel)m_WebComponentReference.GetKBObject(Instance.Model);
				}
				return m_WebComponent;
			}
			set
			{
				m_WebComponent = value;
				m_WebComponentReference = (value != null) ? new KBObjectReference(value) : null;
				m_IsWebComponentDefault = false;
			}
		}

		public string WebComponentName
		{
			get
			{
				return WebComponent?.Name ?? null;
			}
		}

		public string Condition
		{
			get
			{
				return m_Condition;
			}
			set
			{
				// Any assignment, even of the same text, marks the condition as non-default for
				// SaveTo.
				m_Condition = value;
				m_IsConditionDefault = false;
			}
		}

		public ArgumentsElement Arguments
		{
			get
			{
				return m_Arguments;
			}
			set
			{
				// Null is rejected here, and each list that is assigned is re-parented to this
				// element.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Arguments = value;
				m_Arguments.Parent = this;
			}
		}

		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}

			internal set
			{
				m_InternalPath = value;
			}
		}

		/// <summary>
		/// Records the element's path, checks its type, then resets all members before reading.
		/// After loading, only the reference is set, and the web panel object itself is resolved
		/// later by the getter.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;

			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "PopOver")
			{
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "PopOver"));
			}

			//Reset all members
			Initialize();

			//Serialized members
			m_ElementName = element.Name;

			m_WebComponentReference = element.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference");
			m_IsWebComponentDefault = element.Attributes.IsPropertyDefault("webComponent");
			m_Condition = element.Attributes.GetPropertyValue<string>("condition");
			m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");

			// Only children named "arguments" are read, and if there are several, the last one
			// wins.
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "arguments")
				{
					ArgumentsElement childElement = new ArgumentsElement();
					childElement.LoadFrom(child);
					this.Arguments = childElement;
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "PopOver")
			{
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "PopOver"));
			}

			// Clears the target first. The serializing flag is set silently around the writes and
			// is reset at the end.
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "webComponentReference", m_WebComponentReference, m_IsWebComponentDefault);
			SaveAttribute(element, "condition", m_Condition, m_IsConditionDefault);

			if (m_Arguments != null)
			{
				PatternInstanceElement child = element.Children["arguments"];
				m_Arguments.SaveTo(child);
			}

			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Default or null values are skipped, so the element keeps its own defaults for them.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Setting the values through the setters marks the web panel and condition as non-default
		/// on the copy. Parent, ElementName and InternalPath are not carried over.
		/// </summary>
		public PopOverElement Clone()
		{
			return  new PopOverElement()
			{
				WebComponent = WebComponent,
				Condition = Condition,
				Arguments = Arguments.Clone()
			};
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Consumes the first path segment from the caller's list. Only "arguments" can be
		/// descended into, and the rest of the list is passed on to it.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			else
			{
				int index;
				string name;
				GarroTixInstance.ParseChildPath(path[0], out name, out index);
				path.RemoveAt(0);

				if (name == "arguments")
				{
					return Arguments?.GetElement(path);
				}
				else
				{
					throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
				}
			}
		}

		public override string ToString()
		{
			// With no web panel the name is null, and the text becomes "PopOver ()".
			return string.Format(CultureInfo.CurrentCulture, "PopOver ({0})", WebComponentName);
		}
	}
}
