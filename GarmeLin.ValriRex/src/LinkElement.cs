// The "link" element of an attribute or variable (the web panel it links to, a condition and the
// arguments), loaded, saved, cloned and walked by AttributeElement, VariableElement and VariableInFormSectionElement,
// created by ValriRexInstanceGenerator from an attribute's LinkTo property and read by ValriRexTransactionUpdater.
// Like 009's LinkElement, it is the same element over 001's CommonLink.
using System;
using System.Collections.Generic;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.ValriRex
{
	public class LinkElement : Jalnora.SELDAZO.Common.CommonLink, IValriRexInstanceElement
	{
		protected string m_ElementName;
		private KBObject m_Webpanel;
		private KBObjectReference m_WebpanelReference;
		private bool m_IsWebpanelDefault;
		private string m_Condition;
		private bool m_IsConditionDefault;
		private ArgumentsElement m_Arguments;
		private IValriRexInstanceElement m_Parent;
		private string m_InternalPath;

		public LinkElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Webpanel = null;
			m_WebpanelReference = null;
			m_IsWebpanelDefault = true;
			m_Condition = "";
			m_IsConditionDefault = true;
			m_Arguments = new ArgumentsElement();
			m_Arguments.Parent = this;
		}

		public override KBObject GetWebpanel()
		{
			return Webpanel;
		}

		public override void SetWebpanel(KBObject wbp)
		{
			Webpanel = wbp;
		}

		public override string GetWebpanelName()
		{
			return WebpanelName;
		}

		public override string GetCustomCondition()
		{
			return Condition;
		}

		public override Jalnora.SELDAZO.Common.CommonArguments GetArguments()
		{
			return Arguments;
		}

		public override void AddArgument(string argument)
		{
			Arguments.AddArgument().Value = argument;
		}

		public ValriRexInstance Instance { get { return Parent.Instance; } }
		IK2BInstance IK2BInstanceElement.Instance { get { return ((IK2BInstanceElement)Parent)?.Instance; } }

		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public IValriRexInstanceElement Parent { get { return m_Parent; } internal set { m_Parent = value; } }
		IValriRexInstanceElement IValriRexInstanceElement.Parent { get { return Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Parent { get { return Parent; } }
		IK2BInstanceElement IK2BInstanceElement.Clone() { return Clone(); }
		IValriRexInstanceElement IValriRexInstanceElement.Clone() { return Clone(); }

		internal string ElementName { get { return m_ElementName; } }

		public string InternalPath { get { return m_InternalPath; } internal set { m_InternalPath = value; } }

		/// <summary>
		/// The stored reference is resolved in the instance's model on first use.
		/// </summary>
		public KBObject Webpanel
		{
			get
			{
				if (m_Webpanel == null && m_WebpanelReference != null)
					m_Webpanel = m_WebpanelReference.GetKBObject(Instance.Model);
				return m_Webpanel;
			}
			set
			{
				m_Webpanel = value;
				m_WebpanelReference = value != null ? new KBObjectReference(value) : null;
				m_IsWebpanelDefault = false;
			}
		}

		public string WebpanelName
		{
			get { return Webpanel == null ? null : Webpanel.Name; }
		}

		public string Condition
		{
			get { return m_Condition; }
			set { m_Condition = value; m_IsConditionDefault = false; }
		}

		public ArgumentsElement Arguments
		{
			get { return m_Arguments; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				m_Arguments = value;
				m_Arguments.Parent = this;
			}
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Link")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Link"));
			InternalPath = element.InternalPath;
			Initialize();
			m_ElementName = element.Name;
			m_WebpanelReference = element.Attributes.GetPropertyValue<KBObjectReference>("webpanelReference");
			m_IsWebpanelDefault = element.Attributes.IsPropertyDefault("webpanelReference");
			m_Condition = element.Attributes.GetPropertyValue<string>("condition");
			m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "arguments")
				{
					ArgumentsElement arguments = new ArgumentsElement();
					arguments.LoadFrom(child);
					Arguments = arguments;
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Link")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Link"));
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "webpanelReference", m_WebpanelReference, m_IsWebpanelDefault);
			SaveAttribute(element, "condition", m_Condition, m_IsConditionDefault);
			if (m_Arguments != null)
				m_Arguments.SaveTo(element.Children["arguments"]);
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		public LinkElement Clone()
		{
			LinkElement result = new LinkElement();
			result.Webpanel = Webpanel;
			result.Condition = Condition;
			result.Arguments = Arguments.Clone();
			return result;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			string childName;
			int index;
			ValriRexInstance.ParseChildPath(path[0], out childName, out index);
			path.RemoveAt(0);
			if (childName == "arguments")
				return Arguments != null ? Arguments.GetElement(path) : null;
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "Link ({0})", WebpanelName);
		}
	}
}
