/*
 * Models a prompt setting on an item: a reference to a web panel and an optional arguments child.
 * The panel is stored as a KBObjectReference and is resolved through the owning instance's model
 * on the first read of Prompt. LoadFrom and SaveTo move the reference and the arguments child to
 * and from a PromptInItem pattern element, Clone copies both, and GetElement navigates into the
 * arguments. GetPrompt and GetArguments feed the base class's RulesCode.
 */
namespace GarmeLin.GarroTix
{
    public class PromptInItemElement : GarmeLin.SELDAZO.Common.CommonElements.CommonPromptInItem, IGarroTixInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement
	{
		protected string m_ElementName;
		/// <summary>
		/// Cache of the resolved panel; m_PromptReference is what gets loaded and saved.
		/// </summary>
		private Artech.Genexus.Common.Objects.WebPanel m_Prompt;
		[Artech.Architecture.Language.BusinessObjects.CheckObjectReferenceAttribute(typeof(Artech.Genexus.Common.Objects.WebPanel), UseExplicitOn=false)]
		private Artech.Architecture.Common.Objects.KBObjectReference m_PromptReference;
		private bool m_IsPromptDefault;
		private ArgumentsElement m_Arguments;
		private IGarroTixInstanceElement m_Parent;
		private string m_InternalPath;
		public PromptInItemElement()
		{
			Initialize();
		}
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Prompt = null;
			m_PromptReference = null;
			m_IsPromptDefault = true;
			m_Arguments = null;
		}
		/// <summary>
		/// Requires a Parent chain; on a detached element this throws, which also affects the
		/// Prompt getter.
		/// </summary>
		public GarroTixInstance Instance
		{
			get
			{
				return
				this.Parent.Instance;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
		{
			get
			{
				return
				((GarmeLin.SELDAZO.Common.IK2BInstanceElement)this.Parent)?.Instance;
			}
		}
		public TData GetInstance<TData>()
		where TData:class
		{
			return
			((TData)(object)(this.Instance));
		}
		public IGarroTixInstanceElement Parent
		{
			get
			{
				return
				m_Parent;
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
				return
				this.Parent;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
		{
			get
			{
				return
				this.Parent;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
		{
			return
			this.Clone();
		}
		internal string ElementName
		{
			get
			{
				return
				m_ElementName;
			}
		}
		/// <summary>
		/// Resolves the reference through the instance's model on first read and caches the result.
		/// A null result is not cached, so the lookup is repeated on later reads.
		/// </summary>
		public Artech.Genexus.Common.Objects.WebPanel Prompt
		{
			get
			{
				if (m_Prompt == null &&
				m_PromptReference != null)
				{
					m_Prompt =
					(Artech.Genexus.Common.Objects.WebPanel)(m_PromptReference.GetKBObject(this.Instance.Model));
				}
				return
				m_Prompt;
			}
			// Keeps cache and reference in step: a panel gets a new reference, null clears both,
			// and either way the prompt counts as explicitly set.
			set
			{
				m_Prompt =
				value;
				m_PromptReference =
				value!=null?new Artech.Architecture.Common.Objects.KBObjectReference(value):null;
				m_IsPromptDefault =
				false;
			}
		}
		public string PromptName
		{
			get
			{
				return
				this.Prompt!=null?this.Prompt.Name:null;
			}
		}
		public ArgumentsElement Arguments
		{
			get
			{
				return
				m_Arguments;
			}
			// Makes this element the Parent of the arguments so they can reach the instance.
			set
			{
				m_Arguments =
				value;
				if (m_Arguments!=null)
					m_Arguments.Parent = this;
			}
		}
		public string InternalPath
		{
			get
			{
				return
				m_InternalPath;
			}
			internal set
			{
				m_InternalPath =
				value;
			}
		}
		/// <summary>
		/// Loads only the reference; the panel is resolved later, when Prompt is read. Each child
		/// named "arguments" replaces the one before it, so the last wins, and other children are
		/// ignored.
		/// </summary>
		internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new System.ArgumentNullException("element");
			if (element.Type != "PromptInItem")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "PromptInItem"));
			Initialize();
			m_ElementName = element.Name;
			m_PromptReference =
			element.Attributes.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("promptReference");
			m_IsPromptDefault =
			element.Attributes.IsPropertyDefault("prompt");
			foreach (Artech.Packages.Patterns.Objects.PatternInstanceElement child in
			element.Children)
			{
				if (child.Name ==
					"arguments")
				{
					ArgumentsElement newChild = new ArgumentsElement();
					newChild.LoadFrom(child);
					this.Arguments =
					newChild;
				}
			}
		}
		/// <summary>
		/// The reference is written only when explicitly set and non-null, and the arguments child
		/// only when present.
		/// </summary>
		internal void SaveTo(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			if (element == null)
				throw new System.ArgumentNullException("element");
			if (element.Type != "PromptInItem")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "PromptInItem"));
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing",
			true);
			SaveAttribute(element, "promptReference",
			m_PromptReference,
			m_IsPromptDefault);
			if (m_Arguments!=null)
			{
				Artech.Packages.Patterns.Objects.PatternInstanceElement newChild = element.Children.AddNewElement("arguments");
				m_Arguments.SaveTo(newChild);
			}
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		private void SaveAttribute(Artech.Packages.Patterns.Objects.PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault &&
			attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		/// <summary>
		/// Going through the Prompt getter may resolve the source's reference via its instance, and
		/// the setter marks the clone's prompt as explicitly set. Arguments are deep-cloned and
		/// parented to the clone.
		/// </summary>
		public PromptInItemElement Clone()
		{
			PromptInItemElement clone = new PromptInItemElement();
			clone.Prompt =
			this.Prompt;
			if (this.Arguments!=null)
			{
				clone.Arguments =
				this.Arguments.Clone();
			}
			return
			clone;
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return
			this.Clone();
		}
		/// <summary>
		/// Only "arguments" can be navigated: the parsed index is ignored, a missing arguments
		/// child gives null, and any other name throws.
		/// </summary>
		internal object GetElement(System.Collections.Generic.List<string> path)
		{
			if (path.Count ==
				0)
				return
				this;
			string complexNodeName;
			int child;
			GarroTixInstance.ParseChildPath(path[0],
			out complexNodeName,
			out child);
			path.RemoveAt(0);
			if (complexNodeName ==
				"arguments")
			{
				return
				this.Arguments!=null?this.Arguments.GetElement(path):null;
			}
			throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", complexNodeName, this.GetType()));
		}
		public override string ToString() 
        {
            return "Prompt";
        }

        public override Artech.Genexus.Common.Objects.WebPanel GetPrompt() 
        {
            return Prompt;
        }

        /// <summary>
        /// May return null; RulesCode then passes the variable itself, so variable Cust yields
        /// prompt(P, &amp;Cust); where P is the panel's qualified name.
        /// </summary>
        public override Jalnora.SELDAZO.Common.CommonArguments GetArguments() 
        {
            return m_Arguments;
        }
    }
}
