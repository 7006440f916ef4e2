/*
 * Models a menu entry that points at a web panel, and generates that entry's menu call and its
 * security check code. Whether the entry is shown and which security activity applies are taken
 * from the pattern instance that owns the web panel, if there is one. That instance is an
 * entity-services instance read through GarroTixInstance or a prompt instance read through
 * RaltaVioInstance. Otherwise they come from the panel's form designer root, and last from the
 * element's own menu fields. Each stored property keeps a value and a default flag, and LoadFrom,
 * SaveTo and Clone all go through that pair. Web panel and image references are resolved lazily
 * through Parent.Instance.Model, so Parent must be set before those getters resolve a stored
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Artech.Common.Helpers;

using Artech.Common.Diagnostics;
using Artech.Common.Collections;

using Artech.Architecture.Common.Objects;

using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Services;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using LanviRa.Resources;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.RaltaVio;
using TransactionElement = GarmeLin.GarroTix.TransactionElement;
using Artech.Udm.Framework;

namespace SELDAZO.Patterns.FendaVio
{
	/// <summary>
	/// Menu node for one web panel, serialized as a "WebObject" pattern instance element and kept
	/// in the FendaVio instance tree through Parent.
	/// </summary>
	public class WebObjectElement : MenuNode, IFendaVioInstanceElement
	{
		/// <summary>
		/// Index assigned by the last GetSecurityCode call. It stays 0 when that call found no
		/// security for the object.
		/// </summary>
		private int _securityIndex;
		public int SecurityIndex 
		{ 
			get 
			{ 
				return _securityIndex; 
			} 
		}

		/// <summary>
		/// The owning entity-services instance decides the answer whenever it exists, even when
		/// none of its work-withs match, in which case the result is false and the designer is not
		/// consulted. Only when the web panel has no such parent does the designer web form's
		/// IncludeInMenu flag apply.
		/// </summary>
		public bool IncludeInMenu ()
		{
			GarroTixInstance garroTixInstance = GetGarroTixInstance();

			if (garroTixInstance != null)
			{
				foreach (TransactionElement transaction in garroTixInstance.Transactions)
				{
					foreach (WorkWithElement workWith in transaction.WorkWiths)
					{
						// Matching is by web panel name, and the first matching work-with across
						// all transactions wins.
						if (workWith.Name == this.GxobjectName)
						{
							return workWith.IncludeInMenu;
						}
					}
				}

				return false;
			}

			WebFormNode designerWebFormNode = GetDesignerWebFormNode();

			if (designerWebFormNode != null)
			{
				return designerWebFormNode.IncludeInMenu;
			}

			return false;
		}

		/// <summary>
		/// Loads the entity-services pattern instance only when the web panel's parent is a
		/// PatternInstance whose Definition is that pattern's definition. In every other case it
		/// returns null.
		/// </summary>
		private GarroTixInstance GetGarroTixInstance()
		{
			if (this.Gxobject != null && this.Gxobject.Parent != null && this.Gxobject.Parent is PatternInstance)
			{
				PatternInstance PatternInstance = this.Gxobject.Parent as PatternInstance;

				if (PatternInstance.Definition == Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.Definition)
				{
					return GarroTixInstance.FastLoad(PatternInstance);
				}
			}

			return null;
		}

		/// <summary>
		/// Same check as GetGarroTixInstance, but for the prompt pattern definition, loaded with
		/// RaltaVioInstance.Load.
		/// </summary>
		private RaltaVioInstance GetRaltaVioInstance()
		{
			if (this.Gxobject != null && this.Gxobject.Parent != null && this.Gxobject.Parent is PatternInstance)
			{
				PatternInstance PatternInstance = this.Gxobject.Parent as PatternInstance;

				if (PatternInstance.Definition == Jalnora.SELDAZO.Common.K2BPattern.Prompt.Instance.Definition)
				{
					return RaltaVioInstance.Load(PatternInstance);
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null when no object is set or its reference does not resolve. A form part whose
		/// root is not a web form also yields null.
		/// </summary>
		private WebFormNode GetDesignerWebFormNode()
		{
			if (this.Gxobject == null)
			{
				return null;
			}

			FormDesignerPart formPart = this.Gxobject.Parts.Get<FormDesignerPart>();

			if (formPart == null)
			{
				return null;
			}

			BaseDesignerRootNode root = formPart.RootElement;

			if (root is WebFormNode)
			{
				return root as WebFormNode;
			}

			return null;
		}

		/// <summary>
		/// Builds the generated menu line by delegating to MenuProcedure with the target
		/// collection, image link and argument list. The collection is "&amp;MenuLevel" plus the
		/// level, with ".Items" appended for nested levels. For example, level 0 gives
		/// "&amp;MenuLevel0" and level 2 gives "&amp;MenuLevel2.Items".
		/// </summary>
		public override string GetMenuCode(int currentLevel, MenuProcedure menuProcedure)
		{
			string menuLevelObject = "&MenuLevel" + currentLevel.ToString();

			if (currentLevel > 0)
			{
				menuLevelObject += ".Items";
			}

			string args = string.Empty;

			// Without an arguments child the argument list passed on stays empty.
			if (this.Arguments != null)
			{
				args = this.Arguments.GetArgumentsList();
			}

			// A fixed literal is used as the link argument when no image is set. Otherwise the
			// image's Link() call is emitted, for example "Logo.Link()" for an image named Logo.
			string linkArg = "!\"\"";
			if (this.Image != null)
			{
				linkArg = string.Format("{0}.Link()", this.ImageName);
			}
			
			return menuProcedure.GetMenuAddProgramCall(this, linkArg, args, menuLevelObject);
		}

		/// <summary>
		/// Base name of the security subroutine, built from the web panel's qualified name, for
		/// example "CheckSecurityForMyPanel". It requires Gxobject to be set.
		/// </summary>
		public string CandidateSecuritySubroutineName()
		{
			return "CheckSecurityFor" + this.Gxobject.QualifiedName;
		}

		/// <summary>
		/// Searches the owning pattern instance for a node that generates security for this web
		/// panel, and fills the four outputs from the first match. Within each transaction the
		/// work-withs are checked first, then each entity manager. Work-with, sub work-with and
		/// prompt matches report the List activity, while entity manager, parallel transaction and
		/// general matches report Display. All outputs stay empty when false is returned.
		/// </summary>
		public bool HasSecurityInPattern(out string entityName, out string transactionName, out string standardActivityType, out string userActivityType)
		{
			// Outputs are assigned up front because every return path must leave them set.
			entityName = string.Empty;
			transactionName = string.Empty;
			standardActivityType = string.Empty;
			userActivityType = string.Empty;

			GarroTixInstance garroTixInstance = GetGarroTixInstance();
			RaltaVioInstance promptInstance = GetRaltaVioInstance();

			if (garroTixInstance != null)
			{
				foreach (TransactionElement transaction in garroTixInstance.Transactions)
				{
					foreach (WorkWithElement workWith in transaction.WorkWiths)
					{
						// A work-with only counts when it is flagged to generate standard action
						// security, so a name match alone is not enough.
						if (workWith.GenerateStandardActionsSecurity && workWith.Name == this.Gxobject.Name)
						{
							entityName = workWith.EntitySecurityName;
							transactionName = transaction.TransactionName;
							standardActivityType = "K2BStandardActivityType." + StandardActivityTypeValue.List;
							userActivityType = workWith.UserActivityList;
							return true;
						}
					}

					foreach (EntityManagerElement entityManager in transaction.EntityManagers)
					{
						if (entityManager.GenerateStandardActionsSecurity && entityManager.ObjectName == this.Gxobject.Name)
						{
							entityName = entityManager.EntitySecurityName;
							transactionName = transaction.TransactionName;
							standardActivityType = "K2BStandardActivityType." + StandardActivityTypeValue.Display;
							userActivityType = entityManager.UserActivityDisplay;
							return true;
						}
						else if (entityManager.Components != null)
						{
							foreach (SubWorkWithElement subWorkWith in entityManager.Components.SubWorkWiths)
							{
								// Components match on the "any non-standard action" security flag
								// rather than the standard one used by work-withs and entity
								// managers.
								if (subWorkWith.GenerateAnyNoStandardActionsSecurity && subWorkWith.Name == this.GxobjectName)
								{
									entityName = subWorkWith.EntitySecurityName;
									transactionName = subWorkWith.RelatedTransactionName;
									standardActivityType = "K2BStandardActivityType." + StandardActivityTypeValue.List;
									userActivityType = subWorkWith.UserActivityList;
									return true;
								}
							}

							foreach (ParalelTransactionElement paralelTransaction in entityManager.Components.ParalelTransactions)
							{
								if (paralelTransaction.GenerateAnyNoStandardActionsSecurity && paralelTransaction.Name == this.GxobjectName)
								{
									entityName = paralelTransaction.EntitySecurityName;
									transactionName = paralelTransaction.RelatedTransactionName;
									standardActivityType = "K2BStandardActivityType." + StandardActivityTypeValue.Display;
									userActivityType = paralelTransaction.UserActivityDisplay;
									return true;
								}
							}

							GeneralElement general = entityManager.Components.General;

							// General is read directly from Components, with no per-item loop,
							// because it is a single element.
							if (general.GenerateAnyNoStandardActionsSecurity && general.Name == this.GxobjectName)
							{
								entityName = general.EntitySecurityName;
								transactionName = general.TransactionName;
								standardActivityType = "K2BStandardActivityType." + StandardActivityTypeValue.Display;
								userActivityType = general.UserActivityDisplay;
								return true;
							}
						}
					}
				}
			}
			else if (promptInstance != null)
			{
				foreach (PromptElement prompt in promptInstance.Transaction.Prompts)
				{
					if (prompt.GenerateStandardActionsSecurity && prompt.ObjectName == this.GxobjectName)
					{
						entityName = prompt.EntitySecurityName;
						transactionName = prompt.RelatedTransactionName;
						standardActivityType = "K2BStandardActivityType." + StandardActivityTypeValue.List;
						userActivityType = prompt.UserActivityList;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Takes the security data from the form designer's web form root. The return value is that
		/// node's Security flag, so the outputs are filled even when it returns false. With no
		/// designer web form, everything stays empty and the result is false.
		/// </summary>
		public bool HasSecurityInDesigner(out string entityName, out string transactionName, out string standardActivityType, out string userActivityType)
		{
			entityName = string.Empty;
			transactionName = string.Empty;
			standardActivityType = string.Empty;
			userActivityType = string.Empty;

			WebFormNode designerWebFormNode = GetDesignerWebFormNode();

			if (designerWebFormNode != null)
			{
				entityName = designerWebFormNode.EntityName;
				transactionName = designerWebFormNode.TransactionName;
				// The designer's activity type is converted with ToString, so
				// "K2BStandardActivityType." plus its text, for example
				// "K2BStandardActivityType.Insert".
				standardActivityType = "K2BStandardActivityType." + designerWebFormNode.StandardActivityType.ToString();
				userActivityType = designerWebFormNode.ActivityName;

				return designerWebFormNode.Security;
			}
			return false;
		}

		/// <summary>
		/// Produces the "Do" call and the matching "Sub ... EndSub" body for this entry, and
		/// returns the next free security index. The security source is chosen in priority order:
		/// pattern, then designer, then the element's own menu fields. allSecuritySubroutines is
		/// shared across all menu entries and is updated here, so entries must be processed in a
		/// fixed order to get stable names and indexes.
		/// </summary>
		public override int GetSecurityCode(out string securityCode, out string securitySubroutine, int currentSecurityIndex, BaseCollection<string> allSecuritySubroutines)
		{
			System.Text.StringBuilder sbCode = new System.Text.StringBuilder();
			System.Text.StringBuilder sbSubroutine = new System.Text.StringBuilder();

			string entityName, transactionName, standardType, activityType;
			string gxObjectName = this.GxobjectName;

			bool hasSecurity = false;
			// Designer-sourced security is also marked here, so it shares the reuse rule that
			// pattern-defined security gets when the subroutine name already exists.
			bool isDefinedInPattern = false;

			if (HasSecurityInPattern(out entityName, out transactionName, out standardType, out activityType))
			{
				hasSecurity = true;
				isDefinedInPattern = true;
			}
			else if (HasSecurityInDesigner(out entityName, out transactionName, out standardType, out activityType))
			{
				hasSecurity = true;
				isDefinedInPattern = true;
			}
			else if (HasMenuSecurity(out entityName, out transactionName, out standardType, out activityType))
			{
				hasSecurity = true;
			}

			if (hasSecurity)
			{
				bool createSubroutine = false;
				string securitySubroutineName;

				// First use of the name, for example with an empty list and currentSecurityIndex
				// 5. "CheckSecurityForX" is added, SecurityIndex becomes 5 and 6 is returned.
				if (!allSecuritySubroutines.Contains(this.CandidateSecuritySubroutineName()))
				{
					createSubroutine = true;
					securitySubroutineName = this.CandidateSecuritySubroutineName();
					this._securityIndex = currentSecurityIndex;
					currentSecurityIndex = currentSecurityIndex + 1;
					allSecuritySubroutines.Add(this.CandidateSecuritySubroutineName());
				}
				else if (isDefinedInPattern)
				{
					createSubroutine = false;
					securitySubroutineName = this.CandidateSecuritySubroutineName();
					this._securityIndex = allSecuritySubroutines.IndexOf(this.CandidateSecuritySubroutineName()) + 1;
				}
				else
				{
					createSubroutine = true;

					securitySubroutineName = this.CandidateSecuritySubroutineName() + "1";

					int counter = 1;
					while (allSecuritySubroutines.Contains(securitySubroutineName))
					{
						counter++;
						securitySubroutineName = this.CandidateSecuritySubroutineName() + counter.ToString();
					}

					allSecuritySubroutines.Add(securitySubroutineName);
					this._securityIndex = currentSecurityIndex;
					currentSecurityIndex = currentSecurityIndex + 1;
				}

				// In the reuse case both outputs stay empty, so the caller must not expect code
				// for every secured entry.
				if (createSubroutine)
				{
					sbCode.AppendLine(String.Format("Do '{0}'", securitySubroutineName));

					sbSubroutine.AppendLine(String.Format("Sub '{0}'", securitySubroutineName));
					// The subroutine body comes from SecurityHelper.AddActivityItem, using the
					// entity, transaction, activity types and web panel name resolved above.
					sbSubroutine.Append(SecurityHelper.AddActivityItem(entityName, transactionName, standardType, activityType, gxObjectName));
					sbSubroutine.AppendLine("EndSub");
				}

				securityCode = sbCode.ToString();
				securitySubroutine = sbSubroutine.ToString();
				return currentSecurityIndex;
			}

			// No security for this object
			this._securityIndex = 0;
			securityCode = string.Empty;
			securitySubroutine = string.Empty;
			return currentSecurityIndex;
		}

		/// <summary>
		/// Uses the element's own EntityName, TransactionName and UserActivityType. Any one of them
		/// being non-empty is enough, and the others are passed on as they are, so they may be
		/// empty.
		/// </summary>
		private bool HasMenuSecurity(out string entityName, out string transactionName, out string standardActivityType, out string userActivityType)
		{
			entityName = string.Empty;
			transactionName = string.Empty;
			userActivityType = string.Empty;
			standardActivityType = string.Empty;

			if (!string.IsNullOrEmpty(this.EntityName) || !string.IsNullOrEmpty(this.TransactionName) || !string.IsNullOrEmpty(this.UserActivityType))
			{
				entityName = this.EntityName;
				transactionName = this.TransactionName;
				userActivityType = this.UserActivityType;
				// The standard type comes from the StandardActivityType property, which Initialize
				// sets to "List".
				standardActivityType = "K2BStandardActivityType." + this.StandardActivityType;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Activity type names appended after "K2BStandardActivityType." in generated code. Within
		/// this class only List and Display are used.
		/// </summary>
		public static class StandardActivityTypeValue
		{
			public const string List = "List";
			public const string Display = "Display";
			public const string Insert = "Insert";
			public const string Update = "Update";
			public const string Delete = "Delete";
			public const string None = "None";

		}

		/// <summary>
		/// Both constructors reset every field through Initialize, leaving each property marked as
		/// default.
		/// </summary>
		public WebObjectElement()
		{
			Initialize();
		}

		/// <summary>
		/// Setting Code through its property marks it non-default, so SaveTo writes it.
		/// </summary>
		public WebObjectElement(string code)
		{
			Initialize();
			this.Code = code;
		}

		// Initialize members
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_XProperties = new Dictionary<string, object>();

			m_Gxobject = null;
			m_GxobjectReference = null;
			m_IsGxobjectDefault = true;
			m_Code = "";
			m_IsCodeDefault = true;
			m_Description = "";
			m_IsDescriptionDefault = true;
			m_Image = null;
			m_ImageReference = null;
			m_IsImageDefault = true;
			m_ImageClass = "";
			m_IsImageClassDefault = true;
			m_Condition = "";
			m_IsConditionDefault = true;
			m_EntityName = "";
			m_IsEntityNameDefault = true;
			m_TransactionName = "";
			m_IsTransactionNameDefault = true;
			// "List" is the default standard activity type, matching
			// StandardActivityTypeValue.List.
			m_StandardActivityType = "List";
			m_IsStandardActivityTypeDefault = true;
			m_UserActivityType = "";
			m_IsUserActivityTypeDefault = true;
			m_GeneratedByScanMenu = false;
			m_IsGeneratedByScanMenuDefault = true;
			m_ShowInExtraSmall = false;
			m_IsShowInExtraSmallDefault = true;
			m_ShowInSmall = false;
			m_IsShowInSmallDefault = true;
			m_ShowInMedium = false;
			m_IsShowInMediumDefault = true;
			m_ShowInLarge = false;
			m_IsShowInLargeDefault = true;
			m_Arguments = null;
		}

		/// <summary>
		/// Delegates to the parent element, so it requires Parent to be set. The lazy Gxobject and
		/// Image getters depend on it whenever a stored reference is resolved.
		/// </summary>
		public FendaVioInstance Instance
		{
			get
			{
				return this.Parent.Instance;
			}
		}

		private IFendaVioInstanceElement m_Parent;
		public IFendaVioInstanceElement Parent
		{
			get
			{
				return this.m_Parent;
			}
			// Only code in the same assembly can attach the element to a parent. The explicit
			// interface member below exposes it read-only.
			internal set
			{
				this.m_Parent = value;
			}
		}

		IFendaVioInstanceElement IFendaVioInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}

		private string m_InternalPath;
		/// <summary>
		/// The full path to the object tree node and its children (in dot-separated, name[subscript] format).
		/// </summary>
		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			// Set by LoadFrom and SaveTo from the pattern element they work on.
			internal set
			{
				m_InternalPath = value;
			}
		}

		// The kind of object represented by this WebObjectElement, as specified in the object pattern.
		protected string m_ElementName;
		/// <summary>
		/// Holds the pattern element's Name after LoadFrom. Otherwise it stays "&lt;Unknown&gt;".
		/// </summary>
		internal string ElementName {
			get { return this.m_ElementName; }
		}

		// Objects implementing properties defined only in pattern instances
		// (see the m_XProperties member).
		// WebObject
		protected IDictionary<string, object> m_XProperties;

		/// <summary>
		/// Sets the value of an extended property. If the property has not been defined 
		/// in the pattern instance, the value will be lost when saving the pattern instance.
		/// </summary>
		/// <param name="name">The name of the extended property.</param>
		/// <param name="val">The new value of the property. Use null to erase the value.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="name"/> is null.</exception>
		public void SetPropertyValue(string name, object val)
		{
			// Writing through the indexer adds a new key or overwrites an existing one. SaveTo
			// writes every entry, including those set to null, which SaveAttribute then skips.
			this.m_XProperties[name] = val;
		}

		/// <summary>
		/// Attempts to get the value of an extended property of the element.
		/// </summary>
		/// <param name="name">The name of the extended property.</param>
		/// <param name="val">When the method returns, contains the value of the 
		/// property if the method succeeded.</param>
		/// <returns><see langword="true"/> if the method succeeded, <see langword="false"/> otherwise.</returns>
		public bool TryGetPropertyValue(string name, out object val)
		{
			// Values here come only from SetPropertyValue, because LoadFrom resets the dictionary
			// through Initialize and does not fill it.
			return this.m_XProperties.TryGetValue(name, out val);
		}
		/*
		   In the following property descriptions, X is the property name.
		   * m_XReference      : reference to the object.
		   * m_X       , XName  : instance of the object (type dependent) and its name.
		   * m_IsXDefault      : wether the object must be saved (non-default) or not.

		   For example, for the "WebPanel" property:
		   * m_WebPanel is a Artech.Genexus.Common.Objects.WebPanel instance.
		   * m_WebPanelReference holds a Artech.Architecture.Common.Objects.KBObjectReference instance.
		   * WebPanelName is the name of the object
		   * m_IsWebPanelDefault is true if the property has default value, or false otherwise.
		*/

		// PROPERTY: Gxobject
		
		// WebPanel
		private WebPanel m_Gxobject;
		// WebPanel
		private KBObjectReference m_GxobjectReference;
		// WebPanel
		private bool m_IsGxobjectDefault;
		/// <summary>
		/// Stored as both the object and a KBObjectReference. LoadFrom sets only the reference, and
		/// the object is resolved and cached on first read.
		/// </summary>
		public Artech.Genexus.Common.Objects.WebPanel Gxobject
		{
			get
			{
				// Do not try to retrieve the object unless strictly required
				if (m_Gxobject == null && m_GxobjectReference != null)
				{
					// Resolution goes through the model of the owning instance, and the result is
					// cast to WebPanel.
					m_Gxobject = (WebPanel)m_GxobjectReference.GetKBObject(this.Instance.Model);
				}

				return m_Gxobject;
			}
			set
			{
				m_Gxobject = value;
				// The setter keeps the reference in step with the object, and clears it when the
				// value is null, so SaveTo then skips it.
				m_GxobjectReference = (value != null) ? new KBObjectReference(value) : null;
				m_IsGxobjectDefault = false;
			}
		}

		public string GxobjectName
		{
			get
			{
				// Returns null when no web panel is set, and the name comparisons in the security
				// and menu lookups then match no node with a real name.
				return (Gxobject != null) ? Gxobject.Name : null;
			}
		}

		// PROPERTY: Code
		private string m_Code;
		private bool m_IsCodeDefault;
		public string Code
		{
			get
			{
				return m_Code;
			}
			set
			{
				m_Code = value;
				m_IsCodeDefault = false;
			}
		}

		// PROPERTY: Description
		private string m_Description;
		private bool m_IsDescriptionDefault;
		public string Description
		{
			get
			{
				return m_Description;
			}
			set
			{
				m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}

		// PROPERTY: Image
		
		// Image
		private Image m_Image;
		// Image
		private KBObjectReference m_ImageReference;
		// Image
		private bool m_IsImageDefault;
		/// <summary>
		/// Works like Gxobject: the reference is loaded first and the Image is resolved on first
		/// read.
		/// </summary>
		public Artech.Genexus.Common.Objects.Image Image
		{
			get
			{
				// Do not try to retrieve the object unless strictly required
				if (m_Image == null && m_ImageReference != null)
				{
					m_Image = (Image)m_ImageReference.GetKBObject(this.Instance.Model);
				}

				return m_Image;
			}
			set
			{
				m_Image = value;
				m_ImageReference = (value != null) ? new KBObjectReference(value) : null;
				m_IsImageDefault = false;
			}
		}

		/// <summary>
		/// Null without an image. GetMenuCode only uses it after checking Image.
		/// </summary>
		public string ImageName
		{
			get
			{
				return (Image != null) ? Image.Name : null;
			}
		}

		// PROPERTY: ImageClass
		private string m_ImageClass;
		private bool m_IsImageClassDefault;
		public string ImageClass
		{
			get
			{
				return m_ImageClass;
			}
			set
			{
				m_ImageClass = value;
				m_IsImageClassDefault = false;
			}
		}

		// PROPERTY: Condition
		private string m_Condition;
		private bool m_IsConditionDefault;
		public string Condition
		{
			get
			{
				return m_Condition;
			}
			set
			{
				m_Condition = value;
				m_IsConditionDefault = false;
			}
		}

		// PROPERTY: EntityName
		private string m_EntityName;
		private bool m_IsEntityNameDefault;
		public string EntityName
		{
			get
			{
				return m_EntityName;
			}
			set
			{
				m_EntityName = value;
				m_IsEntityNameDefault = false;
			}
		}

		// PROPERTY: TransactionName
		private string m_TransactionName;
		private bool m_IsTransactionNameDefault;
		public string TransactionName
		{
			get
			{
				return m_TransactionName;
			}
			set
			{
				m_TransactionName = value;
				m_IsTransactionNameDefault = false;
			}
		}

		// PROPERTY: StandardActivityType
		private string m_StandardActivityType;
		private bool m_IsStandardActivityTypeDefault;
		public string StandardActivityType
		{
			get
			{
				return m_StandardActivityType;
			}
			set
			{
				m_StandardActivityType = value;
				m_IsStandardActivityTypeDefault = false;
			}
		}

		// PROPERTY: UserActivityType
		private string m_UserActivityType;
		private bool m_IsUserActivityTypeDefault;
		public string UserActivityType
		{
			get
			{
				return m_UserActivityType;
			}
			set
			{
				m_UserActivityType = value;
				m_IsUserActivityTypeDefault = false;
			}
		}

		// PROPERTY: GeneratedByScanMenu
		private bool m_GeneratedByScanMenu;
		private bool m_IsGeneratedByScanMenuDefault;
		public bool GeneratedByScanMenu
		{
			get
			{
				return m_GeneratedByScanMenu;
			}
			set
			{
				m_GeneratedByScanMenu = value;
				m_IsGeneratedByScanMenuDefault = false;
			}
		}

		// PROPERTY: ShowInExtraSmall
		private bool m_ShowInExtraSmall;
		private bool m_IsShowInExtraSmallDefault;
		public bool ShowInExtraSmall
		{
			get
			{
				return m_ShowInExtraSmall;
			}
			set
			{
				m_ShowInExtraSmall = value;
				m_IsShowInExtraSmallDefault = false;
			}
		}

		// PROPERTY: ShowInSmall
		private bool m_ShowInSmall;
		private bool m_IsShowInSmallDefault;
		public bool ShowInSmall
		{
			get
			{
				return m_ShowInSmall;
			}
			set
			{
				m_ShowInSmall = value;
				m_IsShowInSmallDefault = false;
			}
		}

		// PROPERTY: ShowInMedium
		private bool m_ShowInMedium;
		private bool m_IsShowInMediumDefault;
		public bool ShowInMedium
		{
			get
			{
				return m_ShowInMedium;
			}
			set
			{
				m_ShowInMedium = value;
				m_IsShowInMediumDefault = false;
			}
		}

		// PROPERTY: ShowInLarge
		private bool m_ShowInLarge;
		private bool m_IsShowInLargeDefault;
		public bool ShowInLarge
		{
			get
			{
				return m_ShowInLarge;
			}
			set
			{
				m_ShowInLarge = value;
				m_IsShowInLargeDefault = false;
			}
		}

		// PROPERTY: Arguments
		private ArgumentsElement m_Arguments = null;
		/// <summary>
		/// Not part of the value/default-flag scheme. SaveTo writes it whenever it is non-null.
		/// </summary>
		public ArgumentsElement Arguments
		{
			get
			{
				return this.m_Arguments;
			}
			set
			{
				this.m_Arguments = value;
				// Links the arguments back to this element as their parent, so assigning a fresh
				// ArgumentsElement is enough to attach it.
				if (this.m_Arguments != null)
					this.m_Arguments.Parent = this;
			}
		}

		/// <summary>
		/// Rebuilds the element from a "WebObject" pattern element. Each property reads both its
		/// value and whether the stored attribute is at default, so a later SaveTo writes back only
		/// what was explicitly set. The path is recorded before the type check, so a rejected
		/// element still updates InternalPath.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			// saving the path to this object
			this.InternalPath = element.InternalPath;

			if (element.Type != "WebObject")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "WebObject"));
			}

			Initialize();

			m_ElementName = element.Name;

			// Only the references are loaded for the web panel and the image. The objects
			// themselves are resolved on demand by their getters.
			m_GxobjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("gxobjectReference");
			m_IsGxobjectDefault = element.Attributes.IsPropertyDefault("gxobject");
			m_Code = element.Attributes.GetPropertyValue<String>("code");
			m_IsCodeDefault = element.Attributes.IsPropertyDefault("code");
			m_Description = element.Attributes.GetPropertyValue<String>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			m_ImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("imageReference");
			m_IsImageDefault = element.Attributes.IsPropertyDefault("image");
			m_ImageClass = element.Attributes.GetPropertyValue<String>("imageClass");
			m_IsImageClassDefault = element.Attributes.IsPropertyDefault("imageClass");
			m_Condition = element.Attributes.GetPropertyValue<String>("condition");
			m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");
			m_EntityName = element.Attributes.GetPropertyValue<String>("entityName");
			m_IsEntityNameDefault = element.Attributes.IsPropertyDefault("entityName");
			m_TransactionName = element.Attributes.GetPropertyValue<String>("transactionName");
			m_IsTransactionNameDefault = element.Attributes.IsPropertyDefault("transactionName");
			m_StandardActivityType = element.Attributes.GetPropertyValue<String>("standardActivityType");
			m_IsStandardActivityTypeDefault = element.Attributes.IsPropertyDefault("standardActivityType");
			m_UserActivityType = element.Attributes.GetPropertyValue<String>("userActivityType");
			m_IsUserActivityTypeDefault = element.Attributes.IsPropertyDefault("userActivityType");
			m_GeneratedByScanMenu = element.Attributes.GetPropertyValue<Boolean>("generatedByScanMenu");
			m_IsGeneratedByScanMenuDefault = element.Attributes.IsPropertyDefault("generatedByScanMenu");
			m_ShowInExtraSmall = element.Attributes.GetPropertyValue<Boolean>("showInExtraSmall");
			m_IsShowInExtraSmallDefault = element.Attributes.IsPropertyDefault("showInExtraSmall");
			m_ShowInSmall = element.Attributes.GetPropertyValue<Boolean>("showInSmall");
			m_IsShowInSmallDefault = element.Attributes.IsPropertyDefault("showInSmall");
			m_ShowInMedium = element.Attributes.GetPropertyValue<Boolean>("showInMedium");
			m_IsShowInMediumDefault = element.Attributes.IsPropertyDefault("showInMedium");
			m_ShowInLarge = element.Attributes.GetPropertyValue<Boolean>("showInLarge");
			m_IsShowInLargeDefault = element.Attributes.IsPropertyDefault("showInLarge");
			
			// Only children named "arguments" are used and others are ignored. If several are
			// present, the last one replaces the earlier ones.
			foreach (PatternInstanceElement sourceChildNode in element.Children)
			{
				if (sourceChildNode.Name == "arguments")
				{
					ArgumentsElement argumentsChildNode = new ArgumentsElement();
					argumentsChildNode.LoadFrom(sourceChildNode);
					this.Arguments = argumentsChildNode;
				}
			}
        }
		
		/// <summary>
		/// Writes this element into a "WebObject" pattern element after clearing it with
		/// Initialize. A serializing flag is set on the element for the duration, and it is reset
		/// after the children are written.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "WebObject")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "WebObject"));
			}

			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// Update the XML model with specific object properties and its children
			foreach (var entry in this.m_XProperties)
				SaveAttribute(element, entry.Key, entry.Value, false);
			// Object properties are saved as their KBObjectReference, under the "...Reference"
			// attribute names that LoadFrom reads.
			SaveAttribute(element, "gxobjectReference", this.m_GxobjectReference, this.m_IsGxobjectDefault);
			SaveAttribute(element, "code", this.m_Code, this.m_IsCodeDefault);
			SaveAttribute(element, "description", this.m_Description, this.m_IsDescriptionDefault);
			SaveAttribute(element, "imageReference", this.m_ImageReference, this.m_IsImageDefault);
			SaveAttribute(element, "imageClass", this.m_ImageClass, this.m_IsImageClassDefault);
			SaveAttribute(element, "condition", this.m_Condition, this.m_IsConditionDefault);
			SaveAttribute(element, "entityName", this.m_EntityName, this.m_IsEntityNameDefault);
			SaveAttribute(element, "transactionName", this.m_TransactionName, this.m_IsTransactionNameDefault);
			SaveAttribute(element, "standardActivityType", this.m_StandardActivityType, this.m_IsStandardActivityTypeDefault);
			SaveAttribute(element, "userActivityType", this.m_UserActivityType, this.m_IsUserActivityTypeDefault);
			SaveAttribute(element, "generatedByScanMenu", this.m_GeneratedByScanMenu, this.m_IsGeneratedByScanMenuDefault);
			SaveAttribute(element, "showInExtraSmall", this.m_ShowInExtraSmall, this.m_IsShowInExtraSmallDefault);
			SaveAttribute(element, "showInSmall", this.m_ShowInSmall, this.m_IsShowInSmallDefault);
			SaveAttribute(element, "showInMedium", this.m_ShowInMedium, this.m_IsShowInMediumDefault);
			SaveAttribute(element, "showInLarge", this.m_ShowInLarge, this.m_IsShowInLargeDefault);
			if (this.m_Arguments != null)
			{
				// Arguments are saved as a new "arguments" child element, the same name LoadFrom
				// looks for.
				PatternInstanceElement argumentselement = element.Children.AddNewElement("arguments");
				this.m_Arguments.SaveTo(argumentselement);
			}

			// saving the path to this object
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		// Wrapper to add an attribute if it does not exist yet, or replace if it has to be saved.
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// This automatically fails for default attributes (to avoid saving empty attributes), 
			// and before pattern 00230084: when it failed, the attribute exists
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// Copies every property through its setter, so every property of the clone is marked
		/// non-default and SaveTo writes it. Parent, InternalPath, ElementName and extended
		/// properties are not copied, and the web panel and image are shared rather than
		/// duplicated.
		/// </summary>
		public WebObjectElement Clone()
		{
			WebObjectElement newWebObjectElement = new WebObjectElement();
			newWebObjectElement.Gxobject = this.Gxobject;
			newWebObjectElement.Code = this.Code;
			newWebObjectElement.Description = this.Description;
			newWebObjectElement.Image = this.Image;
			newWebObjectElement.ImageClass = this.ImageClass;
			newWebObjectElement.Condition = this.Condition;
			newWebObjectElement.EntityName = this.EntityName;
			newWebObjectElement.TransactionName = this.TransactionName;
			newWebObjectElement.StandardActivityType = this.StandardActivityType;
			newWebObjectElement.UserActivityType = this.UserActivityType;
			newWebObjectElement.GeneratedByScanMenu = this.GeneratedByScanMenu;
			newWebObjectElement.ShowInExtraSmall = this.ShowInExtraSmall;
			newWebObjectElement.ShowInSmall = this.ShowInSmall;
			newWebObjectElement.ShowInMedium = this.ShowInMedium;
			newWebObjectElement.ShowInLarge = this.ShowInLarge;
			if (this.Arguments != null)
			{
				// Arguments are cloned, and the setter attaches the copy to the new element.
				newWebObjectElement.Arguments = this.Arguments.Clone();
			}
			return newWebObjectElement;
		}
		IFendaVioInstanceElement IFendaVioInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Resolves a child from a path of "name[subscript]" tokens. It consumes the caller's list
		/// by removing the first token before recursing. An empty path returns this element, and
		/// only "arguments" is a known child. The parsed index is not used here.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string tokenName;
			int tokenIndex;

			FendaVioInstance.ParseChildPath(path[0], out tokenName, out tokenIndex);
			path.RemoveAt(0);

			if (tokenName == "arguments")
			{
				if (this.Arguments != null)
				{
					return this.Arguments.GetElement(path);
				}
				// A known child that is not present gives null, whereas an unknown child name
				// throws.
				return null;
			}
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", tokenName, GetType()));
		}

		/// <summary>
		/// Shows the menu description, which is what display lists of these elements see.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0}", this.Description);
		}
	}
}
