/*
 * Holds a pattern-instance link that points to a web panel, carries a condition string and owns an
 * arguments list, and reads and writes these values to elements of type "Link". The web panel is
 * kept both as a resolved object and as a reference; the getter resolves the reference lazily
 * against the model of the instance reached through Parent. The web panel and the condition each
 * have a default flag: setters clear it, Initialize sets it, LoadFrom copies it from the source,
 * and SaveTo writes the value only when its flag is clear. Parent must be set before Instance or a
 * lazy web panel lookup is used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;


namespace GarmeLin.RaltaVio
{
	public class LinkElement : CommonLink, IRaltaVioInstanceElement, IK2BInstanceElement
{
	internal string ElementName => m_ElementName;

	/// <summary>
	/// Resolves the stored reference once and caches the object; with a null Parent the Instance
	/// lookup throws NullReferenceException.
	/// </summary>
	public KBObject Webpanel {
		get {
			if (m_Webpanel == null && m_WebpanelReference != null) {
				m_Webpanel = m_WebpanelReference.GetKBObject(Instance.Model);
			}
			return m_Webpanel;
		}
		// Assigning null clears both the cached object and the reference; any assignment marks the
		// web panel as non-default, so SaveTo persists it.
		set {
			m_Webpanel = value;
			m_WebpanelReference = value != null ? new KBObjectReference(value) : null;
			m_IsWebpanelDefault = false;
		}
	}

	public string WebpanelName => Webpanel != null ? Webpanel.Name : null;

	public string Condition {
		get => m_Condition;
		set {
			m_Condition = value;
			m_IsConditionDefault = false;
		}
	}

	/// <summary>
	/// Re-parents the assigned arguments to this link so that they reach the same instance through
	/// Parent.
	/// </summary>
	public ArgumentsElement Arguments {
		get => m_Arguments;
		set {
			m_Arguments = value ?? throw new ArgumentNullException("value");
			m_Arguments.Parent = this;
		}
	}
	public string InternalPath {
		get => m_InternalPath;
		internal set => m_InternalPath = value;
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

	public override CommonArguments GetArguments()
	{
		return Arguments;
	}

	public override void AddArgument(string argument)
	{
		if (Arguments == null) {
			Arguments = new ArgumentsElement();
		}
		Arguments.AddArgument().Value = argument;
	}
	private KBObject m_Webpanel;
	private KBObjectReference m_WebpanelReference;
	private bool m_IsWebpanelDefault;
	private string m_Condition;
	private bool m_IsConditionDefault;
	private ArgumentsElement m_Arguments;
	private string m_InternalPath;
	protected string m_ElementName;
	#region Constructor
	public LinkElement()
	{
		Initialize();
	}
	#region Initialize method
	/// <summary>
	/// Resets the name to "&lt;Unknown&gt;", empties the web panel and condition, sets both default
	/// flags and creates a fresh parented arguments list; Parent and InternalPath are left as they
	/// are.
	/// </summary>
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
	#endregion
	#endregion
	#region IRaltaVioInstanceElement

	public RaltaVioInstance Instance => Parent.Instance;

	public IRaltaVioInstanceElement Parent {
		get => m_Parent;
		internal set => m_Parent = value;
	}
	IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
	/// <summary>
	/// Unlike the public Instance, a null Parent yields null here, because the cast passes null
	/// through and ?. stops.
	/// </summary>
	GarmeLin.SELDAZO.Common.IK2BInstance IK2BInstanceElement.Instance {
		get {
			return ((IK2BInstanceElement)Parent)?.Instance;
		}
	}

	public TData GetInstance<TData>() where TData : class
	{
		// The double cast only succeeds when TData is RaltaVioInstance or a type it derives from
		// or implements; any other TData throws.
		return (TData)(object)Instance;
	}

	IK2BInstanceElement IK2BInstanceElement.Parent => Parent;

	IK2BInstanceElement IK2BInstanceElement.Clone()
	{
		return Clone();
	}

	private IRaltaVioInstanceElement m_Parent;
	#endregion
	#region Load methods
	/// <summary>
	/// Initialize runs after the type check, so values missing from the source fall back to
	/// defaults; m_Webpanel stays null and is resolved on first read. The default flag for the web
	/// panel is read from "webpanel", while the value comes from "webpanelReference". Each
	/// "arguments" child replaces Arguments, and other children are ignored.
	/// </summary>
	internal void LoadFrom(PatternInstanceElement element)
	{
		InternalPath = element.InternalPath;
		if (element == null) {
			throw new ArgumentNullException("element");
		}
		if (element.Type != "Link") {
			throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Link"));
		}
		Initialize();
		m_ElementName = element.Name;
		m_WebpanelReference = element.Attributes.GetPropertyValue<KBObjectReference>("webpanelReference");
		m_IsWebpanelDefault = element.Attributes.IsPropertyDefault("webpanel");
		m_Condition = element.Attributes.GetPropertyValue<string>("condition");
		m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");
		foreach (PatternInstanceElement child in element.Children) {
			switch (child.Name) {
				case "arguments":
					var arguments = new ArgumentsElement();
					arguments.LoadFrom(child);
					Arguments = arguments;
					break;
			}
		}
	}
	#endregion
	#region Save methods
	/// <summary>
	/// The target element is cleared first, and the attribute writes are wrapped between setting
	/// and resetting "PatternInstanceElementIsSerializing". InternalPath is read back from the
	/// element after saving.
	/// </summary>
	internal void SaveTo(PatternInstanceElement element)
	{
		if (element == null) {
			throw new ArgumentNullException("element");
		}
		if (element.Type != "Link") {
			throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Link"));
		}
		element.Initialize();
		element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
		SaveAttribute(element, "webpanelReference", m_WebpanelReference, m_IsWebpanelDefault);
		SaveAttribute(element, "condition", m_Condition, m_IsConditionDefault);
		if (m_Arguments != null) {
			var childElement = element.Children["arguments"];
			m_Arguments.SaveTo(childElement);
		}
		InternalPath = element.InternalPath;
		element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
	}
	/// <summary>
	/// For example, an empty condition with a cleared flag is written, while a null value or a set
	/// flag writes nothing, leaving the attribute at its default.
	/// </summary>
	private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
	{
		if (!isAttDefault && attValue != null) {
			element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
	}
	#endregion
	#region IRaltaVioInstanceElement
	/// <summary>
	/// Copies through the public setters, so the clone's web panel and condition are always marked
	/// non-default. Arguments are deep-cloned rather than shared, and Parent, the name and
	/// InternalPath are not copied.
	/// </summary>
	public LinkElement Clone()
	{
		return new LinkElement() {
			Webpanel = Webpanel,
			Condition = Condition,
			Arguments = Arguments.Clone()
		};
	}

	IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
	{
		return Clone();
	}
	#endregion
	#region GetElement methods
	/// <summary>
	/// Consumes the caller's list: the first segment is removed before delegating. For example,
	/// ["arguments"] becomes [] and Arguments returns itself, while an unknown first segment
	/// throws.
	/// </summary>
	internal object GetElement(List<string> path)
	{
		if (path.Count == 0) {
			return this;
		}
		string name;
		RaltaVioInstance.ParseChildPath(path[0], out name, out int index);
		path.RemoveAt(0);
		switch (name) {
			case "arguments":
				if (Arguments != null) {
					return Arguments.GetElement(path);
				}
				break;
			default:
				throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, GetType()));
		}
		return null;
	}
	#endregion
	#region ToString
	/// <summary>
	/// With no web panel, WebpanelName is null and formats as empty, giving "Link ()".
	/// </summary>
	public override string ToString()
	{
		return string.Format(CultureInfo.CurrentCulture, "Link ({0})", WebpanelName);
	}
	#endregion
}
}
