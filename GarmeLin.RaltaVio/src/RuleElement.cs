/*
 * Models one rule of a pattern instance: a single code string and a flag that records whether it
 * was set explicitly. LoadFrom reads "code" from an element of type "Rule", and SaveTo writes it
 * back only when it was set and is non-null. The owning RulesElement assigns Parent when the rule
 * joins its collection, which lets Instance be resolved upward.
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

	public class RuleElement : CommonRule, IRaltaVioInstanceElement
	{
		protected string m_ElementName;
		private string m_Code;
		/// <summary>
		/// Stays true until Code is assigned or loaded as non-default; while it is true, SaveTo
		/// omits the "code" attribute.
		/// </summary>
		private bool m_IsCodeDefault = true;
		private RulesElement m_Parent;
		private string m_InternalPath;
			
		public RuleElement()
		{
			this.Initialize();
		}
		
		/// <exclude/>
		public void Initialize()
		{
			this.m_ElementName = @"<Unknown>";
			this.m_Code = "";
			this.m_IsCodeDefault = true;
		}
		
		public RaltaVioInstance Instance
		{
			get
			{
				// The instance is resolved through the RulesElement parent.
				return ((IRaltaVioInstanceElement)(this.Parent)).Instance;
			}
		}
		
		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				// Returns null for a rule with no Parent.
				return ((IK2BInstanceElement)this.Parent)?.Instance;
			}
		}
	
		public TData GetInstance<TData>() where TData: class
		{
			return (TData)(object)this.Instance;
		}

		/// <exclude/>
		public RulesElement Parent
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
		
		/// <summary> The code for the rule. </summary>
		public string Code
		{
			get
			{
				return this.m_Code;
			}
			set
			{
				this.m_Code = value;
				// Any assignment, including an empty string, marks the code as set.
				m_IsCodeDefault = false;
			}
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
			
			// Only elements of type "Rule" are accepted; any other type throws
			// PatternInstanceException.
			if(element.Type != "Rule")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Rule"));
			}
			
			this.Initialize();
			this.m_ElementName = element.Name;
			
			// Attribute: code
			this.m_Code = element.Attributes.GetPropertyValue<string>("code");
			// The flag mirrors the element's default state, so a code that was at its default when
			// loaded stays omitted on save.
			this.m_IsCodeDefault = element.Attributes.IsPropertyDefault("code");
			
		}
	
		/// <exclude/>
		internal  void SaveTo(PatternInstanceElement element)
		{
			if(element == null)
			{
				throw new ArgumentNullException("element");
			}
			
			if(element.Type != "Rule")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Rule"));
			}
			
			element.Initialize();
			// The marker property is present only until the reset at the end of the method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			// Attribute: code
			this.SaveAttribute(element, "code", this.m_Code, this.m_IsCodeDefault);
			
			this.InternalPath = element.InternalPath;
			
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}    
		
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId="attElement")]
		/// <exclude/>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// For example, Code = "a = b" is written, while a null code is never written, even
			// when flagged as set.
			if(!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
	
		/// <exclude/>
		public RuleElement Clone()
		{
			// The initializer runs the Code setter, so the copy's code is always flagged as set.
			// Parent and InternalPath stay unset until the copy is added to a RulesElement.
			RuleElement rule = new RuleElement() { Code = this.Code };
			return rule;
		}

		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <exclude/>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		internal object GetElement(List<string> path)
		{
			// Rules have no children: an empty path resolves to this rule and any remaining
			// segment throws.
			if(path.Count == 0)
			{
				return this;
			}

			string elementName = path[0];
			
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", elementName, this.GetType()));
		}

		/// <exclude/>
		public override string ToString()
		{
			return "Rule";
		}

		public override string GetCode() => Code;
	}
}
