/*
 * Holds the rules section of a pattern instance: a Hidden attribute plus an ordered collection of
 * RuleElement children. The ItemAdded handler sets each child's Parent to this section, whether
 * the child comes from AddRule, LoadFrom or Clone. LoadFrom rebuilds the collection from the
 * "rule" children of a "Rules" element. SaveTo writes one "rule" child per rule, in collection
 * order. GetElement resolves the next path segment to a rule by index.
 */
namespace GarmeLin.RaltaVio
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using GarmeLin.SELDAZO.Common;
	using Artech.Packages.Patterns;
	using Artech.Packages.Patterns.Objects;
	using System.Collections.Generic;
	using GarmeLin.SELDAZO.Common.CommonElements;
	using Artech.Common.Collections;
	using GarmeLin.RaltaVio;
	using Artech.Common.Properties;

	public class RulesElement : CommonRules, IRaltaVioInstanceElement
	{
		protected string m_ElementName;
		private string m_Hidden;
		/// <summary>
		/// Stays true until Hidden is assigned or loaded as non-default; while it is true, SaveTo
		/// omits "hidden".
		/// </summary>
		private bool m_IsHiddenDefault = true;
		private BaseCollection<RuleElement> m_Rules;
		private PromptElement m_Parent;
		private string m_InternalPath;
			
		public RulesElement()
		{
			this.Initialize();
		}
		
		/// <exclude/>
		public void Initialize()
		{
			this.m_ElementName = @"<Unknown>";
			this.m_Hidden = "";
			this.m_IsHiddenDefault = true;
			// A fresh collection is created on every call, so LoadFrom drops the rules held before
			// it.
			this.m_Rules = new BaseCollection<RuleElement>();
			// The handler on the new collection is what links each added rule back to this
			// section.
			this.m_Rules.ItemAdded += new EventHandler<CollectionItemEventArgs<RuleElement>>(Rules_ItemAdded);
		}
		
		public RaltaVioInstance Instance
		{
			get
			{
				// The instance comes from the PromptElement parent.
				return ((IRaltaVioInstanceElement)(this.Parent)).Instance;
			}
		}
		
		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				// Returns null when this section has no Parent.
				return ((IK2BInstanceElement)this.Parent)?.Instance;
			}
		}
	
	
		public TData GetInstance<TData>() where TData: class
		{
			return (TData)(object)this.Instance;
		}

		/// <exclude/>
		public PromptElement Parent
		{
			get
			{
				return this.m_Parent;
			}
			internal set
			{
				this.m_Parent = value;
			}
		}
		
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}
		
		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get
			{
				return this.Parent;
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
				return this.m_ElementName;
			}
		}
		
		/// <summary> Is the definition available in the visual editor?  </summary>
		/// 
		/// <value>This attribute can be set to <code>"Yes"</code>. </value>
		public string Hidden
		{
			get
			{
				return this.m_Hidden;
			}
			set
			{
				this.m_Hidden = value;
				m_IsHiddenDefault = false;
			}
		}
			
		/// <summary>  "Or" rules of the LGX &lt;rules /&gt; section.   </summary>
		public IBaseCollection<RuleElement> Rules
		{
			get
			{
				return this.m_Rules;
			}
		}
		
		/// <summary> Create a new "Or" rule of the LGX &lt;rules /&gt; section. This element will be added to the "Or" rules. </summary>
		public RuleElement AddRule()
		{
			// The new rule starts with empty code, gets its Parent during Add, and is appended
			// last.
			RuleElement ruleElement = new RuleElement();
			this.m_Rules.Add(ruleElement);
			return ruleElement;
		}

		/// <exclude/>
		private void Rules_ItemAdded(object sender, CollectionItemEventArgs<RuleElement> e)
		{
			// Keeps the rule's Parent in step with membership, which the rule's Instance lookup
			// depends on.
			e.Data.Parent = this;
		}
			    
		/// <exclude/>
		public string InternalPath
		{
			get
			{
				return this.m_InternalPath;
			}
			internal set
			{
				this.m_InternalPath = value;
			}
		}
		
		/// <exclude/>
		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;
	
			if(element == null)
			{
				throw new ArgumentNullException("element");
			}
			
			// Only elements of type "Rules" are accepted; any other type throws
			// PatternInstanceException.
			if(element.Type != "Rules")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Rules"));
			}
			
			this.Initialize();
			this.m_ElementName = element.Name;
			
			// Attribute: hidden
			this.m_Hidden = element.Attributes.GetPropertyValue<string>("hidden");
			this.m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");
			
			foreach(PatternInstanceElement childElement in element.Children)
			{
				// Children are read in order; any child not named "rule" is skipped.
				if(childElement.Name == "rule")
				{
					// Element: rule
					RuleElement rule = new RuleElement();
					// The rule is loaded before it is added, so Parent is set on an already
					// populated rule.
					rule.LoadFrom(childElement);
					this.Rules.Add(rule);
					continue;
				}
				
			}
		}
	
		/// <exclude/>
		internal  void SaveTo(PatternInstanceElement element)
		{
			if(element == null)
			{
				throw new ArgumentNullException("element");
			}
			
			if(element.Type != "Rules")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Rules"));
			}
			
			element.Initialize();
			// The marker property is present only until the reset at the end of the method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			// Attribute: hidden
			this.SaveAttribute(element, "hidden", this.m_Hidden, this.m_IsHiddenDefault);
			
			if (this.m_Rules != null)
			{
				foreach(RuleElement child in this.Rules)
				{
					// Each rule gets a new "rule" child element, in collection order, matching the
					// order LoadFrom reads.
					PatternInstanceElement childElement = element.Children.AddNewElement("rule");
					child.SaveTo(childElement);
				}
				
			}
			
			this.InternalPath = element.InternalPath;
			
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}    
		
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId="attElement")]
		/// <exclude/>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if(!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
	
		/// <exclude/>
		public RulesElement Clone()
		{
			RulesElement rules= new RulesElement();
			rules.Hidden = this.Hidden;

			// Each rule is cloned and added through the new collection, so every clone gets the
			// new section as Parent.
			foreach(RuleElement childNode in this.Rules)
			{
				rules.Rules.Add(childNode.Clone());
			}
			return rules;
		}

		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <exclude/>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		internal object GetElement(List<string> path)
		{
			if(path.Count == 0)
			{
				return this;
			}

			// Get next Child Type and Index
			string elementName;
			int elementIndex;
			// The first segment is parsed into a name and an index, then removed, so the caller's
			// path list shrinks by one at each level.
			RaltaVioInstance.ParseChildPath(path[0], out elementName, out elementIndex);
			path.RemoveAt(0);

			if(elementName == "rule")
			{
				// An out-of-range index returns null; for example, index 3 with three rules gives
				// null.
				if(this.Rules != null && elementIndex >= 0 && elementIndex < this.Rules.Count)
				{
					return this.Rules[elementIndex].GetElement(path);
				}
				
				return null;
			}
			
			// Any child name other than "rule" throws.
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", elementName, this.GetType()));
		}

		/// <exclude/>
		public override string ToString()
		{
			return "Rules";
		}

		/// <summary>
		/// A new BaseCollection of CommonRule is built from Rules on each call.
		/// </summary>
		public override IBaseCollection<CommonRule> GetRules() => new BaseCollection<CommonRule>(Rules.ConvertEnumerable<CommonRule>());
	}
}
