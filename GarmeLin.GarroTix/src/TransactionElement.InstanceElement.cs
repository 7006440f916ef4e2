using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Represents transaction element.
	/// </summary>
	/// <remarks>
	/// <para>A <see cref="TransactionElement"/> object is the parent object for each instance used in <b>GarroTix Pattern</b> and its methods and properties are used to access its
	/// children and attributes.</para>
	/// <para><see cref="TransactionElement"/> objects are created internally by the classes of the GarroTix pattern and it is unlikely you need to create new instances of
	/// this class yourself.</para>
	/// </remarks>
	/// <seealso cref="IGarroTixInstanceElement"/>
	/// <seealso cref="GarroTixInstance"/>
	/// <seealso cref="WorkWithElement"/>
	public partial class TransactionElement : IGarroTixInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement, GarmeLin.SELDAZO.Common.ISetProperties, IEnumerable<IGarroTixInstanceElement>
	{
    #region Provisional contents.

    /// <summary>
    /// Initializes a new instance of the <see cref="TransactionElement"/> class
    /// </summary>
    public TransactionElement()
    {
      // Initialize sets every option to its default and marks it as default, so a new element
      // saves none of them until a setter is called.
      Initialize();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TransactionElement"/> class
    /// </summary>
    /// <param name="transaction">A value of type <see cref="Transaction"/> indicating the Transaction to associate with this element.</param>
    /// <remarks>
    /// <para>This constructor is equivalent to:</para>
    /// <code lang="cs">
    /// TransactionElement transactionElementObj = new TransactionElement();
    /// transactionElementObj.Transaction = transaction;
    /// </code>
    /// </remarks>
    public TransactionElement(Transaction transaction)
    {
      Initialize();
      // Setting the transaction after Initialize clears its default flag, so the reference is
      // written on save.
      this.Transaction = transaction;
    }
    #endregion
    
    #region Traits/Properties

		public string ActivityLogClass => Jalnora.SELDAZO.Common.ActivityLogProperties.ActivityLogClass(Transaction);
		public ActivityLogValue ActivityLogValue => Jalnora.SELDAZO.Common.ActivityLogProperties.ActivityLogValue(Transaction);
		public ActivityLogDefaultItems ActivityLogDefaultItems => Jalnora.SELDAZO.Common.ActivityLogProperties.ActivityLogDefaultItems(Transaction);
		public ActivityLogItemsCollection ActivityLogItemsCollection => Jalnora.SELDAZO.Common.ActivityLogProperties.ActivityLogItemsCollection(Transaction);

    /// <summary>
    /// Gets the properties object that contains the properties associated with this item.
    /// </summary>
    /// <value>
    /// A value of type <see cref="IPropertyBag"/>. The default value is <b>null</b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get or set properties associated with an item of this pattern instance.</para>
    /// <include file="PropertyBagUsageRemarks.xml" path="remarks"/>
    /// <include file="PropertyInheritanceRemarks.xml" path="remarks"/>
    /// </remarks>
    public IPropertyBag ItemProperties { get { return m_element.Attributes; } }

    #endregion

    #region Methods

    /// <summary>
    /// Copies the permission prefix onto a generated object, but only when the general setting to
    /// apply it to all objects is on. If the entity security name is used as the prefix, it is
    /// applied only when it passes validation; otherwise the object keeps its current prefix.
    /// </summary>
    public void SetProperties(KBObject kbObject, PatternObject patternObject, Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings generalSettings)
		{
			if (generalSettings.GetPropertyValue<bool>("SetPermissionPrefixInAllObjects"))
			{
				if (generalSettings.GetPropertyValue<bool>("EntitySecurityNameAsPermissionPrefix"))
				{
					string entitySecurityName = EntitySecurityName;
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.ValidatePermissionPrefix(entitySecurityName))
					{
						kbObject.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
					}
				}
				else
				{
					// Without the entity security name option, the prefix is taken over from the
					// transaction's own IntegratedSecurityPermissionPrefix.
					kbObject.SetPropertyValue("IntegratedSecurityPermissionPrefix", Transaction.GetPropertyValue<string>("IntegratedSecurityPermissionPrefix"));
				}
			}
		}
    #endregion

    #region Provisional contents

    #region Fields

    /// <summary>
    /// Represents an object of type <see cref="PatternInstanceElement"/> associated to an XML element in the pattern instance file.
    /// </summary>
    private PatternInstanceElement m_element;
    #endregion

    #region Constructors and Initializers

    /// <summary>
    /// Called internally from the class constructors to initialize a new instance of <see cref="TransactionElement"/>.
    /// </summary>
    public void Initialize()
    {
      // Each option is paired with an Is...Default flag set to true here. SaveTo writes an option
      // only when its flag is false, so this list and the save list must stay aligned.
      m_ElementName = "<Unknown>";
      m_Transaction = null;
      m_TransactionReference = null;
      m_IsTransactionDefault = true;
      m_UpdateTransaction = "Apply ES Style";
      m_IsUpdateTransactionDefault = true;
      m_GenerateSlotsForFK = "<default>";
      m_IsGenerateSlotsForFKDefault = true;
      m_Searchable = false;
      m_IsSearchableDefault = true;
      m_SearchResultTitle = null;
      m_SearchResultTitleReference = null;
      m_IsSearchResultTitleDefault = true;
      m_SearchResultDisplayedImage = "PreferObject";
      m_IsSearchResultDisplayedImageDefault = true;
      m_SearchResultImageAttribute = null;
      m_SearchResultImageAttributeReference = null;
      m_IsSearchResultImageAttributeDefault = true;
      m_ShowBCHTMLPreviewAsResultDescription = true;
      m_IsShowBCHTMLPreviewAsResultDescriptionDefault = true;
      m_SearchResultDescription = null;
      m_SearchResultDescriptionReference = null;
      m_IsSearchResultDescriptionDefault = true;
      m_AfterInsertMessage = "";
      m_IsAfterInsertMessageDefault = true;
      m_AfterUpdateMessage = "";
      m_IsAfterUpdateMessageDefault = true;
      m_AfterDeleteMessage = "";
      m_IsAfterDeleteMessageDefault = true;
      m_IgnoredRuleTemplates = "";
      m_IsIgnoredRuleTemplatesDefault = true;
      m_GeneratePromptRules = false;
      m_IsGeneratePromptRulesDefault = true;
      m_AllowEventSubscription = false;
      m_IsAllowEventSubscriptionDefault = true;
      m_AllowUserComments = false;
      m_IsAllowUserCommentsDefault = true;
      m_EntitySummary = null;
      m_GeneXus90ErrorToFixInConversion = null;
      m_GeneXus90WaringInConversion = null;
      // Every element added to m_Items goes through Items_ItemAdded, which sets the parent or
      // rejects an unknown type. A new collection therefore needs the handler attached again.
      m_Items = new BaseCollection<IGarroTixInstanceElement>();
      m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IGarroTixInstanceElement>>(Items_ItemAdded);
    }
    #endregion

    #region Implementation of IGarroTixInstanceElement

    /// <summary>
    /// Gets the <see cref="GarroTixInstance"/> object that contains this element.
    /// </summary>
    /// <value>
    /// A object of type <see cref="GarroTixInstance"/>. The default value is <b>null</b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get the pattern instance containing the current element.</para>
    /// </remarks>
    public GarroTixInstance Instance { get { return ((IGarroTixInstanceElement)Parent).Instance; } }

    /// <summary>
    /// This explicit implementation tolerates a null parent and returns null. The public Instance
    /// property casts the parent without a check and fails when it is null.
    /// </summary>
    GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance { get { return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)Parent)?.Instance; } }


    /// <summary>
    /// Gets an object of type TData that contains this element.
    /// </summary>
    public TData GetInstance<TData>() where TData : class
    {
      // The cast through object throws InvalidCastException when TData is not compatible with the
      // instance type.
      return (TData)(object)Instance;
    }

    private GarroTixInstance m_Parent;
    /// <summary>
    /// Gets the <see cref="GarroTixInstance"/> object that contains this element.
    /// </summary>
    /// <value>
    /// A object of type <see cref="GarroTixInstance"/>. The default value is <b>null</b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get the pattern instance containing the current element.</para>
    /// </remarks>
    public GarroTixInstance Parent
    {
      get { return m_Parent; }
      // Only code inside the assembly can set the parent. Items_ItemAdded sets it whenever a child
      // is added.
      internal set { m_Parent = value; }
    }
    
    IGarroTixInstanceElement IGarroTixInstanceElement.Parent
    {
      get { return Parent; }
    }

    GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
    {
      get { return Parent; }
    }

    /// <summary>
    /// Returns the typed Clone so that a copy made through the interface is still a
    /// TransactionElement.
    /// </summary>
    GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
    {
      return Clone();
    }

    #endregion
    #endregion

    #region Implementation of object: .NET classes

    #region Methods

    /// <summary>
    /// Creates a new <see cref="TransactionElement"/> that is a copy of the current instance.
    /// </summary>
    /// <returns>
    /// A new <see cref="TransactionElement"/> that is a copy of this instance.
    /// </returns>
    public TransactionElement Clone()
    {
      TransactionElement transactionElement = new TransactionElement();
      // This goes through the getter, which may first resolve the reference against the instance
      // model, so the source needs a parent at this point.
      transactionElement.Transaction = Transaction;
      transactionElement.UpdateTransaction = UpdateTransaction;
      transactionElement.GenerateSlotsForFK = GenerateSlotsForFK;
      transactionElement.Searchable = Searchable;
      transactionElement.SearchResultTitle = SearchResultTitle;
      transactionElement.SearchResultDisplayedImage = SearchResultDisplayedImage;
      transactionElement.SearchResultImageAttribute = SearchResultImageAttribute;
      transactionElement.ShowBCHTMLPreviewAsResultDescription = ShowBCHTMLPreviewAsResultDescription;
      transactionElement.SearchResultDescription = SearchResultDescription;
      transactionElement.AfterInsertMessage = AfterInsertMessage;
      transactionElement.AfterUpdateMessage = AfterUpdateMessage;
      transactionElement.AfterDeleteMessage = AfterDeleteMessage;
      transactionElement.IgnoredRuleTemplates = IgnoredRuleTemplates;
      transactionElement.GeneratePromptRules = GeneratePromptRules;
      transactionElement.AllowEventSubscription = AllowEventSubscription;
      transactionElement.AllowUserComments = AllowUserComments;
      if (EntitySummary != null)
      {
        transactionElement.EntitySummary = this.EntitySummary.Clone();
      }
      if (GeneXus90ErrorToFixInConversion != null)
      {
        transactionElement.GeneXus90ErrorToFixInConversion = this.GeneXus90ErrorToFixInConversion.Clone();
      }
      if (GeneXus90WaringInConversion != null)
      {
        transactionElement.GeneXus90WaringInConversion = this.GeneXus90WaringInConversion.Clone();
      }
      foreach (IGarroTixInstanceElement item in this)
      {
        // Add raises ItemAdded, which sets the copy's parent to the new element.
        transactionElement.Add(item.Clone());
      }
      return transactionElement;
    }

    IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
    {
      return Clone();
    }
    #endregion
    #endregion

    #region Delegated contents

    #region Fields
    /// <summary>
    /// See the <see cref="ElementName"/> property.
    /// </summary>
    protected string m_ElementName;
    #endregion
    
    #region Properties

    /// <summary>
    /// Gets a value of type <see cref="String"/> containing the pattern part element name for this element.
    /// </summary>
    /// <value>
    /// A value of type <see cref="String"/>. The default value is empty.
    /// </value>
    /// <remarks>
    /// <para>
    /// <b>GarroTix Pattern</b> instances are represented in text format (XML file) as tree structures of
    /// the element <c>Part</c> (that can be found as <see cref="PatternObject.Parts">Parts</see> in a <see cref="PatternObject"/>).
    /// Both the elements - which will be referred to as <i>parts</i> to the end of this topic - and the element representing a pattern instance - which in this topic will be referred
    /// to as <i>pattern part</i> - have an attribute named <c>Type</c> whose value is a string corresponding to the description of the pattern part.
    /// </para>
    /// <para>
    /// The parts <b>hierarchy</b> described in the part is represented for pattern parts by the <c>PartProperty</c> child elements. Each type of part can be the child of one
    /// other or more kinds of parts, depending on how the parts are structured and allowed within <b>GarroTix Pattern</b>. In the API exposed within the
    /// <b>Pattern Designer Extension</b> each known type of part in a specific pattern part representation will have a dedicated class. New types of
    /// elements may appear in the pattern part tree that will not be known by an specific <b>Pattern Designer Extension</b> version - they are generically represented by
    /// the API with objects of type <see cref="PatternInstanceElement"/>.
    /// </para>
    /// <para>
    /// The element name attribute used in the XML file to represent the parts serves as an <b>identification</b> mean and it is the same that is used to identify the part
    /// in the part definition (with 1 to 1 mapping between both).
    /// </para>
    /// <para>
    /// Also, each part that has child parts has a distinct <b>iteration attribute</b> that identifies a specific child part. The element iteration attribute used in the XML
    /// file to represent the parts, together with the element name attribute, serves as a mean to <b>uniquely address an specific pattern part</b> in an instance
    /// representation.
    /// </para>
    /// </remarks>
    /// <seealso cref="PatternInstanceElement"/>
    /// <seealso cref="PatternInstanceElement.InternalPath"/>
    internal string ElementName
    {
      get { return m_ElementName; }
    }
    #endregion

    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.Transaction"/> property.
    /// </summary>
    private Transaction m_Transaction;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.Transaction"/> property.
    /// </summary>
    private KBObjectReference m_TransactionReference;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsTransactionDefault"/> property.
    /// </summary>
    private bool m_IsTransactionDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about the Transaction associated with this element.
    /// </summary>
    /// <value>
    /// An object of class <see cref="Transaction"/>. The default value is <b>null</b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get the Transaction information to be used by the instance represented by this element.</para>
    /// </remarks>
    public Transaction Transaction
    {
      // The transaction is resolved lazily from the stored reference and cached. The lookup needs
      // Instance, so it only works once the element has a parent.
      get 
      { 
        if (m_Transaction == null && m_TransactionReference != null)
        {
          m_Transaction = (Transaction)m_TransactionReference.GetKBObject(this.Instance.Model);
        }
        return m_Transaction; 
      }
      set 
      { 
        m_Transaction = value;
        // The reference is rebuilt from the object so that a later save stores the new
        // transaction. Setting null clears both the object and the reference.
        m_TransactionReference = value != null ? new KBObjectReference(value) : null;
        m_IsTransactionDefault = false;
      }
    }

    /// <summary>
    /// Gets the name of the Transaction associated with this element
    /// </summary>
    /// <value>
    /// An object of type <see cref="String"/> with the name of the Transaction associated with this element, or null if
    /// no Transaction is associated with this element.
    /// </value>
    public string TransactionName
    {
      get
      {
        // Gives null, not an empty string, when no transaction is set. ToString and the generated
        // code then show it as empty.
        return (this.Transaction != null) ? this.Transaction.Name : null;
      }
    }
    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.UpdateTransaction"/> property.
    /// </summary>
    private string m_UpdateTransaction;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsUpdateTransactionDefault"/> property.
    /// </summary>
    private bool m_IsUpdateTransactionDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about the Update transaction associated with this element.
    /// </summary>
    /// <value>
    /// An object of class <see cref="String"/>.
    /// The default value is <b>"<see cref="UpdateTransactionValue.ApplyESStyle">Apply ES Style</see>"</b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to associate parameter information to be used by the instance represented by this element.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public string UpdateTransaction
    {
      get { return m_UpdateTransaction; }
      set 
      { 
        // Any assignment, even one equal to the default, marks the option as set, so it is written
        // explicitly on save.
        m_UpdateTransaction = value;
        m_IsUpdateTransactionDefault = false;
      }
    }
    #endregion
    #region Enumerated Values

    /// <summary>
    /// Defines constants representing possible values for the <see cref="GarmeLin.GarroTix.TransactionElement.UpdateTransaction"/> property.
    /// </summary>
    public static class UpdateTransactionValue
    {

    /// <summary>
    /// Represents the option 'Do not update' of <see cref="GarmeLin.GarroTix.TransactionElement.UpdateTransaction"/>.
    /// </summary>
    public const string DoNotUpdate = "Do not update";

    /// <summary>
    /// Represents the option 'Only rules and events' of <see cref="GarmeLin.GarroTix.TransactionElement.UpdateTransaction"/>.
    /// </summary>
    public const string OnlyRulesAndEvents = "Only rules and events";

    /// <summary>
    /// Represents the option 'Apply ES Style' of <see cref="GarmeLin.GarroTix.TransactionElement.UpdateTransaction"/>.
    /// </summary>
    public const string ApplyESStyle = "Apply ES Style";

      /// <summary>
      /// Represents the option 'Create default' of <see cref="GarmeLin.GarroTix.TransactionElement.UpdateTransaction"/>.
      /// </summary>
      public const string CreateDefault = "Create default";
    }
    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.GenerateSlotsForFK"/> property.
    /// </summary>
    private string m_GenerateSlotsForFK;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsGenerateSlotsForFKDefault"/> property.
    /// </summary>
    private bool m_IsGenerateSlotsForFKDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about whether or not using Generate Slots for this element's instance foreign keys.
    /// </summary>
    /// <value>
    /// An object of class <see cref="String"/>.
    /// The default value is <b>"<see cref="GenerateSlotsForFKValue.Default">Default</see>"</b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to know what is the foreign keys Generate Slots mechanism used by the instance represented by this element.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public string GenerateSlotsForFK
    {
      get { return m_GenerateSlotsForFK; }
      set 
      { 
        // The value is stored as given and is not checked against the GenerateSlotsForFKValue
        // constants.
        m_GenerateSlotsForFK = value;
        m_IsGenerateSlotsForFKDefault = false;
      }
    }
    #endregion
    #region Enumerated Values

    /// <summary>
    /// Defines constants representing possible values for the <see cref="GarmeLin.GarroTix.TransactionElement.GenerateSlotsForFK"/> property.
    /// </summary>
    public static class GenerateSlotsForFKValue
    {

    /// <summary>
    /// Represents the default option for Generate Slots for foreign keys at <see cref="TransactionElement.GenerateSlotsForFK"/>.
    /// </summary>
    public const string Default = "<default>";

    /// <summary>
    /// Represents the option 'True' of <see cref="GarmeLin.GarroTix.TransactionElement.GenerateSlotsForFK"/>.
    /// </summary>
    public const string True = "True";

    /// <summary>
    /// Represents the option 'False' of <see cref="GarmeLin.GarroTix.TransactionElement.GenerateSlotsForFK"/>.
    /// </summary>
    public const string False = "False";
    }
    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.Searchable"/> property.
    /// </summary>
    private bool m_Searchable;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsSearchableDefault"/> property.
    /// </summary>
    private bool m_IsSearchableDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about whether this element's instance is Searchable.
    /// </summary>
    /// <value>
    /// An object of class <see cref="Boolean"/>.
    /// The default value is <b><see cref="System.Boolean.False">False</see></b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to know whether this element's instance is Searchable or not.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public bool Searchable
    {
      get { return m_Searchable; }
      set 
      { 
        // A true value alone does not make the element searchable; IsSearchableTransaction also
        // requires a business component.
        m_Searchable = value;
        m_IsSearchableDefault = false;
      }
    }
    #endregion

    #region Enumerated Values

    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.SearchResultTitle"/> property.
    /// </summary>
    private Attribute m_SearchResultTitle;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.SearchResultTitle"/> property.
    /// </summary>
    private KBObjectReference m_SearchResultTitleReference;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsSearchResultTitleDefault"/> property.
    /// </summary>
    private bool m_IsSearchResultTitleDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about the Search result title Attribute to be used by this element's instance.
    /// </summary>
    /// <value>
    /// An object of class <see cref="Attribute"/>. The default value is <b>null</b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get the Search result title Attribute to be used by this element's instance.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public Attribute SearchResultTitle
    {
      get 
      { 
        // Resolved lazily like Transaction. A null reference leaves the title null, and the search
        // data code then falls back to the transaction name.
        if (m_SearchResultTitle == null && m_SearchResultTitleReference != null)
        {
          m_SearchResultTitle = (Attribute)m_SearchResultTitleReference.GetKBObject(this.Instance.Model);
        }
        return m_SearchResultTitle; 
      }
      set 
      { 
        m_SearchResultTitle = value;
        // The reference is kept alongside the object because only the reference is saved.
        m_SearchResultTitleReference = value != null ? new KBObjectReference(value) : null;
        m_IsSearchResultTitleDefault = false;
      }
    }

    /// <summary>
    /// Gets the name of the Search result title Attribute associated with this element
    /// </summary>
    /// <value>
    /// An object of type <see cref="String"/> with the name of the Search result title Attribute associated with this element, or null if
    /// no Search result title Attribute is associated with this element.
    /// </value>
    public string SearchResultTitleName
    {
      get
      {
        return (this.SearchResultTitle != null) ? this.SearchResultTitle.Name : null;
      }
    }
    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.SearchResultDisplayedImage"/> property.
    /// </summary>
    private string m_SearchResultDisplayedImage;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsSearchResultDisplayedImageDefault"/> property.
    /// </summary>
    private bool m_IsSearchResultDisplayedImageDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about the choice of Search result displayed image for this element's instance.
    /// </summary>
    /// <value>
    /// An object of class <see cref="String"/>.
    /// The default value is <b>"<see cref="SearchResultDisplayedImageValue.PreferObject">PreferObject</see>"</b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to know the search result displayed image option for this element's instance.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public string SearchResultDisplayedImage
    {
      get { return m_SearchResultDisplayedImage; }
      set 
      { 
        // Only "ObjectOnly", "PreferObject" and "EntityOnly" take part in the image rules of the
        // search data code. Any other string leads to an empty image.
        m_SearchResultDisplayedImage = value;
        m_IsSearchResultDisplayedImageDefault = false;
      }
    }
    #endregion
    #region Enumerated Values

    /// <summary>
    /// Defines constants representing possible values for the <see cref="GarmeLin.GarroTix.TransactionElement.SearchResultDisplayedImage"/> property.
    /// </summary>
    public static class SearchResultDisplayedImageValue
    {

    /// <summary>
    /// Represents the option 'Object only' of <see cref="GarmeLin.GarroTix.TransactionElement.SearchResultDisplayedImage"/>.
    /// </summary>
    public const string ObjectOnly = "ObjectOnly";

    /// <summary>
    /// Represents the option 'Prefer object' of <see cref="GarmeLin.GarroTix.TransactionElement.SearchResultDisplayedImage"/>.
    /// </summary>
    public const string PreferObject = "PreferObject";

    /// <summary>
    /// Represents the option 'Entity only' of <see cref="GarmeLin.GarroTix.TransactionElement.SearchResultDisplayedImage"/>.
    /// </summary>
    public const string EntityOnly = "EntityOnly";
    }
    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.SearchResultImageAttribute"/> property.
    /// </summary>
    private Attribute m_SearchResultImageAttribute;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.SearchResultImageAttribute"/> property.
    /// </summary>
    private KBObjectReference m_SearchResultImageAttributeReference;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsSearchResultImageAttributeDefault"/> property.
    /// </summary>
    private bool m_IsSearchResultImageAttributeDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about the Search result image Attribute to be used by this element's instance.
    /// </summary>
    /// <value>
    /// An object of class <see cref="Attribute"/>. The default value is <b>null</b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get the Search result image Attribute to be used by this element's instance.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public Attribute SearchResultImageAttribute
    {
      get 
      { 
        if (m_SearchResultImageAttribute == null && m_SearchResultImageAttributeReference != null)
        {
          // Resolved lazily from the reference. It needs a parent instance to reach the model.
          m_SearchResultImageAttribute = (Attribute)m_SearchResultImageAttributeReference.GetKBObject(this.Instance.Model);
        }
        return m_SearchResultImageAttribute; 
      }
      set 
      { 
        m_SearchResultImageAttribute = value;
        m_SearchResultImageAttributeReference = value != null ? new KBObjectReference(value) : null;
        m_IsSearchResultImageAttributeDefault = false;
      }
    }

    /// <summary>
    /// Gets the name of the Search result image Attribute associated with this element
    /// </summary>
    /// <value>
    /// An object of type <see cref="String"/> with the name of the Search result image Attribute associated with this element, or null if
    /// no Search result image Attribute is associated with this element.
    /// </value>
    public string SearchResultImageAttributeName
    {
      get
      {
        return (this.SearchResultImageAttribute != null) ? this.SearchResultImageAttribute.Name : null;
      }
    }
    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.ShowBCHTMLPreviewAsResultDescription"/> property.
    /// </summary>
    private bool m_ShowBCHTMLPreviewAsResultDescription;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsShowBCHTMLPreviewAsResultDescriptionDefault"/> property.
    /// </summary>
    private bool m_IsShowBCHTMLPreviewAsResultDescriptionDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about whether this element's instance is ShowBCHTMLPreviewAsResultDescription.
    /// </summary>
    /// <value>
    /// An object of class <see cref="Boolean"/>.
    /// The default value is <b><see cref="System.Boolean.True">True</see></b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to know whether this element's instance is ShowBCHTMLPreviewAsResultDescription or not.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public bool ShowBCHTMLPreviewAsResultDescription
    {
      get { return m_ShowBCHTMLPreviewAsResultDescription; }
      set 
      { 
        // When true, the description attribute is ignored in the generated search data code.
        m_ShowBCHTMLPreviewAsResultDescription = value;
        m_IsShowBCHTMLPreviewAsResultDescriptionDefault = false;
      }
    }
    #endregion

    #region Enumerated Values

    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.SearchResultDescription"/> property.
    /// </summary>
    private Attribute m_SearchResultDescription;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.SearchResultDescription"/> property.
    /// </summary>
    private KBObjectReference m_SearchResultDescriptionReference;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsSearchResultDescriptionDefault"/> property.
    /// </summary>
    private bool m_IsSearchResultDescriptionDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about the Search result description Attribute to be used by this element's instance.
    /// </summary>
    /// <value>
    /// An object of class <see cref="Attribute"/>. The default value is <b>null</b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get the Search result description Attribute to be used by this element's instance.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public Attribute SearchResultDescription
    {
      get 
      { 
        if (m_SearchResultDescription == null && m_SearchResultDescriptionReference != null)
        {
          // Resolved lazily from the reference. It is used only when the HTML preview is turned
          // off.
          m_SearchResultDescription = (Attribute)m_SearchResultDescriptionReference.GetKBObject(this.Instance.Model);
        }
        return m_SearchResultDescription; 
      }
      set 
      { 
        m_SearchResultDescription = value;
        m_SearchResultDescriptionReference = value != null ? new KBObjectReference(value) : null;
        m_IsSearchResultDescriptionDefault = false;
      }
    }

    /// <summary>
    /// Gets the name of the Search result description Attribute associated with this element
    /// </summary>
    /// <value>
    /// An object of type <see cref="String"/> with the name of the Search result description Attribute associated with this element, or null if
    /// no Search result description Attribute is associated with this element.
    /// </value>
    public string SearchResultDescriptionName
    {
      get
      {
        return (this.SearchResultDescription != null) ? this.SearchResultDescription.Name : null;
      }
    }
    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.AfterInsertMessage"/> property.
    /// </summary>
    private string m_AfterInsertMessage;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsAfterInsertMessageDefault"/> property.
    /// </summary>
    private bool m_IsAfterInsertMessageDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about the After insert message associated with this element.
    /// </summary>
    /// <value>
    /// An object of class <see cref="String"/>. The default value is empty.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get or set the After insert message for this element's instance.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public string AfterInsertMessage
    {
      get { return m_AfterInsertMessage; }
      set 
      { 
        m_AfterInsertMessage = value;
        m_IsAfterInsertMessageDefault = false;
      }
    }
    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.AfterUpdateMessage"/> property.
    /// </summary>
    private string m_AfterUpdateMessage;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsAfterUpdateMessageDefault"/> property.
    /// </summary>
    private bool m_IsAfterUpdateMessageDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about the After update message associated with this element.
    /// </summary>
    /// <value>
    /// An object of class <see cref="String"/>. The default value is empty.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get or set the After update message for this element's instance.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public string AfterUpdateMessage
    {
      get { return m_AfterUpdateMessage; }
      set 
      { 
        m_AfterUpdateMessage = value;
        m_IsAfterUpdateMessageDefault = false;
      }
    }
    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.AfterDeleteMessage"/> property.
    /// </summary>
    private string m_AfterDeleteMessage;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsAfterDeleteMessageDefault"/> property.
    /// </summary>
    private bool m_IsAfterDeleteMessageDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about the After delete message associated with this element.
    /// </summary>
    /// <value>
    /// An object of class <see cref="String"/>. The default value is empty.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get or set the After delete message for this element's instance.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public string AfterDeleteMessage
    {
      get { return m_AfterDeleteMessage; }
      set 
      { 
        m_AfterDeleteMessage = value;
        m_IsAfterDeleteMessageDefault = false;
      }
    }
    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IgnoredRuleTemplates"/> property.
    /// </summary>
    private string m_IgnoredRuleTemplates;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsIgnoredRuleTemplatesDefault"/> property.
    /// </summary>
    private bool m_IsIgnoredRuleTemplatesDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about Ignored rule templates associated with this element.
    /// </summary>
    /// <value>
    /// An object of class <see cref="String"/>. The default value is empty.
    /// </value>
    /// <remarks>
    /// <para>Use this property to know what Rule Templates, if any, to be ignored when generating page rules for this element's instance.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public string IgnoredRuleTemplates
    {
      get { return m_IgnoredRuleTemplates; }
      set 
      { 
        // The string is stored unparsed, and its format is interpreted elsewhere.
        m_IgnoredRuleTemplates = value;
        m_IsIgnoredRuleTemplatesDefault = false;
      }
    }
    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.GeneratePromptRules"/> property.
    /// </summary>
    private bool m_GeneratePromptRules;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsGeneratePromptRulesDefault"/> property.
    /// </summary>
    private bool m_IsGeneratePromptRulesDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about whether the prompt rules will be generated for the supported attributes of this element's instance or not.
    /// </summary>
    /// <value>
    /// An object of class <see cref="Boolean"/>.
    /// The default value is <b><see cref="System.Boolean.False">False</see></b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get or set whether the prompt rules will be generated for the supported attributes of this element's instance or not.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public bool GeneratePromptRules
    {
      get { return m_GeneratePromptRules; }
      set 
      { 
        m_GeneratePromptRules = value;
        m_IsGeneratePromptRulesDefault = false;
      }
    }
    #endregion

    #region Enumerated Values

    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.AllowEventSubscription"/> property.
    /// </summary>
    private bool m_AllowEventSubscription;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsAllowEventSubscriptionDefault"/> property.
    /// </summary>
    private bool m_IsAllowEventSubscriptionDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about whether this element's instance allows other objects to subscribe for object events or not.
    /// </summary>
    /// <value>
    /// An object of class <see cref="Boolean"/>.
    /// The default value is <b><see cref="System.Boolean.False">False</see></b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get or set whether this element's instance allows other objects to subscribe for object events or not.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public bool AllowEventSubscription
    {
      get { return m_AllowEventSubscription; }
      set 
      { 
        m_AllowEventSubscription = value;
        m_IsAllowEventSubscriptionDefault = false;
      }
    }
    #endregion

    #region Enumerated Values

    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.AllowUserComments"/> property.
    /// </summary>
    private bool m_AllowUserComments;

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.IsAllowUserCommentsDefault"/> property.
    /// </summary>
    private bool m_IsAllowUserCommentsDefault;
    #endregion

    #region Enumerated Values

    /// <summary>
    /// Provides information about whether User comment will be stored or not for this element's instance.
    /// </summary>
    /// <value>
    /// An object of class <see cref="Boolean"/>.
    /// The default value is <b><see cref="System.Boolean.False">False</see></b>.
    /// </value>
    /// <remarks>
    /// <para>Use this property to get or set whether User comment will be stored or not for this element's instance.</para>
    /// </remarks>
    /// <include file="PropertyValueStorageRemarks.xml" path="remarks" />
    /// <include file="AutomationBestPracticesWarningRemarks.xml" path="remarks" />
    public bool AllowUserComments
    {
      get { return m_AllowUserComments; }
      set 
      { 
        m_AllowUserComments = value;
        m_IsAllowUserCommentsDefault = false;
      }
    }
    #endregion

    #region Enumerated Values

    #endregion
    #endregion
    #region Provisional contents

    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.EntitySummary"/> element.
    /// </summary>
    private EntitySummaryElement m_EntitySummary;
    #endregion

    #endregion

    #region Provisional contents

    #region Properties

    /// <summary>
    /// Gets or sets the EntitySummaryElement that is the collection of children of this element.
    /// </summary>
    /// <value>
    /// An object of type <see cref="EntitySummaryElement"/>.
    /// The default value is <b>null</b>.
    /// </value>
    /// <remarks>
    /// <para>
    /// Use this property to get or set this element's instance EntitySummaryElement.
    /// </para>
    /// </remarks>
    /// <seealso cref="EntitySummaryElement"/>
    public EntitySummaryElement EntitySummary
    {
      // Assigning a summary makes this element its parent. The element previously assigned keeps
      // its old parent link.
      get { return m_EntitySummary; }
      set
      {
        m_EntitySummary = value;
        if (m_EntitySummary != null)
        {
          m_EntitySummary.Parent = this;
        }
      }
    }
    #endregion
    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.GeneXus90ErrorToFixInConversion"/> element.
    /// </summary>
    private GeneXus90ErrorToFixInConversionElement m_GeneXus90ErrorToFixInConversion;
    #endregion

    #endregion

    #region Provisional contents

    #region Properties

    /// <summary>
    /// Gets or sets the GeneXus90ErrorToFixInConversionElement that is the collection of children of this element.
    /// </summary>
    /// <value>
    /// An object of type <see cref="GeneXus90ErrorToFixInConversionElement"/>.
    /// The default value is <b>null</b>.
    /// </value>
    /// <remarks>
    /// <para>
    /// Use this property to get or set this element's instance GeneXus90ErrorToFixInConversionElement.
    /// </para>
    /// </remarks>
    /// <seealso cref="GeneXus90ErrorToFixInConversionElement"/>
    public GeneXus90ErrorToFixInConversionElement GeneXus90ErrorToFixInConversion
    {
      get { return m_GeneXus90ErrorToFixInConversion; }
      set
      {
        // The parent is set only for a non-null value, and assigning null simply drops the child.
        m_GeneXus90ErrorToFixInConversion = value;
        if (m_GeneXus90ErrorToFixInConversion != null)
        {
          m_GeneXus90ErrorToFixInConversion.Parent = this;
        }
      }
    }
    #endregion
    #region Fields

    /// <summary>
    /// See the <see cref="GarmeLin.GarroTix.TransactionElement.GeneXus90WaringInConversion"/> element.
    /// </summary>
    private GeneXus90WaringInConversionElement m_GeneXus90WaringInConversion;
    #endregion

    #endregion

    #region Provisional contents

    #region Properties

    /// <summary>
    /// Gets or sets the GeneXus90WaringInConversionElement that is the collection of children of this element.
    /// </summary>
    /// <value>
    /// An object of type <see cref="GeneXus90WaringInConversionElement"/>.
    /// The default value is <b>null</b>.
    /// </value>
    /// <remarks>
    /// <para>
    /// Use this property to get or set this element's instance GeneXus90WaringInConversionElement.
    /// </para>
    /// </remarks>
    /// <seealso cref="GeneXus90WaringInConversionElement"/>
    public GeneXus90WaringInConversionElement GeneXus90WaringInConversion
    {
      get { return m_GeneXus90WaringInConversion; }
      set
      {
        // The parent is set only for a non-null value, as with the other single children.
        m_GeneXus90WaringInConversion = value;
        if (m_GeneXus90WaringInConversion != null)
        {
          m_GeneXus90WaringInConversion.Parent = this;
        }
      }
    }
    #endregion

    #endregion

    #region Provisional contents

    #region Properties

    /// <summary>
    /// Gets a IBaseCollection&lt;WorkWithElement&gt; of children of this element.
    /// </summary>
    /// <value>
    /// An object of type <see cref="IBaseCollection&lt;WorkWithElement&gt;"/>. The default value is <c>null</c>.
    /// </value>
    /// <remarks>
    /// <para>
    /// Use this collection to add objects of type <see cref="WorkWithElement"/> to the instance.
    /// It is automatically populated when the pattern instance is parsed.
    /// </para>
    /// </remarks>
    /// <seealso cref="WorkWithElement"/>
    public IBaseCollection<WorkWithElement> WorkWiths
    {
      // Builds a new read-only snapshot on each call, filtered from the shared item list. Adding
      // to the result is not possible; use AddWorkWith or Add. Each call also costs a full pass
      // over the items.
      get
      {
        IBaseCollection<WorkWithElement> result = new BaseCollection<WorkWithElement>();
        foreach (IGarroTixInstanceElement child in m_Items)
        {
          if (child is WorkWithElement)
          {
            result.Add((WorkWithElement)child);
          }
        }
        return result.AsReadOnly();
      }
    }
    #endregion
    #region Methods

    /// <summary>
    /// Creates a new <see cref="WorkWithElement"/> object and adds it to the collection.
    /// </summary>
    /// <returns>The newly created <see cref="WorkWithElement"/> item.</returns>
    public WorkWithElement AddWorkWith()
    {
      WorkWithElement result = new WorkWithElement();
      // Adding goes through m_Items so that Items_ItemAdded sets the parent.
      this.m_Items.Add(result);
      return result;
    }

    private void WorkWiths_ItemAdded(object sender, CollectionItemEventArgs<WorkWithElement> e)
    {
      e.Data.Parent = this;
    }
    #endregion

    #endregion

    #region Provisional contents

    #region Properties

    /// <summary>
    /// Gets a IBaseCollection&lt;EntityManagerElement&gt; of children of this element.
    /// </summary>
    /// <value>
    /// An object of type <see cref="IBaseCollection&lt;EntityManagerElement&gt;"/>. The default value is <c>null</c>.
    /// </value>
    /// <remarks>
    /// <para>
    /// Use this collection to add objects of type <see cref="EntityManagerElement"/> to the instance.
    /// It is automatically populated when the pattern instance is parsed.
    /// </para>
    /// </remarks>
    /// <seealso cref="EntityManagerElement"/>
    public IBaseCollection<EntityManagerElement> EntityManagers
    {
      // Builds a new read-only snapshot on each call, filtered from the shared item list. Its
      // index order is the order that GetChildIndex and GetElement rely on.
      get
      {
        IBaseCollection<EntityManagerElement> result = new BaseCollection<EntityManagerElement>();
        foreach (IGarroTixInstanceElement child in m_Items)
        {
          if (child is EntityManagerElement)
          {
            result.Add((EntityManagerElement)child);
          }
        }
        return result.AsReadOnly();
      }
    }
    #endregion
    #region Methods

    /// <summary>
    /// Creates a new <see cref="EntityManagerElement"/> object and adds it to the collection.
    /// </summary>
    /// <returns>The newly created <see cref="EntityManagerElement"/> item.</returns>
    public EntityManagerElement AddEntityManager()
    {
      EntityManagerElement result = new EntityManagerElement();
      // Adding goes through m_Items so that Items_ItemAdded sets the parent.
      this.m_Items.Add(result);
      return result;
    }

    private void EntityManagers_ItemAdded(object sender, CollectionItemEventArgs<EntityManagerElement> e)
    {
      e.Data.Parent = this;
    }
    #endregion

    #endregion

    #region Provisional contents

    #region Fields

    /// <summary>
    /// Represents a collection of objects of type <see cref="IGarroTixInstanceElement"/>.
    /// </summary>
    private BaseCollection<IGarroTixInstanceElement> m_Items;
    #endregion

    #region Properties

    /// <summary>
    /// Gets the collection of children of this element.
    /// </summary>
    public IBaseCollection<IGarroTixInstanceElement> Items
    {
      // This is the live list, so anything added through it is checked and given a parent by
      // Items_ItemAdded.
      get { return m_Items; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Returns an enumerator to iterate within the instance using a <b>foreach</b>.
    /// </summary>
    /// <returns>
    /// An enumerator that contains objects of type <see cref="IGarroTixInstanceElement"/>.
    /// </returns>
    public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
    {
      return m_Items.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return ((System.Collections.IEnumerable)m_Items).GetEnumerator();
    }

    /// <summary>
    /// Adds an object to the collection.
    /// </summary>
    /// <param name="item">An object of type <see cref="IGarroTixInstanceElement"/> to add.</param>
    public void Add(IGarroTixInstanceElement item)
    {
      this.m_Items.Add(item);
    }

    /// <summary>
    /// Enforces that only work-with and entity manager elements can be children. Any other type
    /// throws after it has already been raised as added.
    /// </summary>
    private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
    {
      if (e.Data is WorkWithElement)
      {
        ((WorkWithElement)e.Data).Parent = this;
        return;
      }
      if (e.Data is EntityManagerElement)
      {
        ((EntityManagerElement)e.Data).Parent = this;
        return;
      }

      throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
    }
    #endregion

    #endregion

    #region Provisional contents

    #region Fields

    /// <summary>
    /// Represents the field associated with <see cref="GarmeLin.GarroTix.TransactionElement.InternalPath"/> property.
    /// </summary>
    private string m_InternalPath;
    #endregion

    #region Constructors and Initializers

    /// <summary>
    /// Called internally from the class constructors to initialize a new instance of <see cref="TransactionElement"/>
    /// by loading information from a <see cref="PatternInstanceElement"/>.
    /// </summary>
    /// <param name="element">The <see cref="PatternInstanceElement"/> object to load information from</param>
    internal void LoadFrom(PatternInstanceElement element)
    {
      this.InternalPath = element.InternalPath;
      if (element == null)
      {
        throw new ArgumentNullException("element");
      }

      // The element must be of type "Transaction"; loading from any other part type throws.
      if (element.Type != "Transaction")
      {
        throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Transaction"));
      }

      // Initialize runs before any value is read, so options missing from the element keep their
      // defaults and existing children are replaced by a fresh list.
      this.Initialize();
      this.m_ElementName = element.Name;
      // Only the reference is loaded; the transaction object is resolved on first access. Its
      // default flag is read under "transaction" while the value key is "transactionReference".
      this.m_TransactionReference = element.Attributes.GetPropertyValue<KBObjectReference>("transactionReference");
      this.m_IsTransactionDefault = element.Attributes.IsPropertyDefault("transaction");
      this.m_UpdateTransaction = element.Attributes.GetPropertyValue<string>("updateTransaction");
      this.m_IsUpdateTransactionDefault = element.Attributes.IsPropertyDefault("updateTransaction");
      this.m_GenerateSlotsForFK = element.Attributes.GetPropertyValue<string>("generateSlotsForFK");
      this.m_IsGenerateSlotsForFKDefault = element.Attributes.IsPropertyDefault("generateSlotsForFK");
      this.m_Searchable = element.Attributes.GetPropertyValue<bool>("searchable");
      this.m_IsSearchableDefault = element.Attributes.IsPropertyDefault("searchable");
      this.m_SearchResultTitleReference = element.Attributes.GetPropertyValue<KBObjectReference>("searchResultTitleReference");
      this.m_IsSearchResultTitleDefault = element.Attributes.IsPropertyDefault("searchResultTitle");
      this.m_SearchResultDisplayedImage = element.Attributes.GetPropertyValue<string>("searchResultDisplayedImage");
      this.m_IsSearchResultDisplayedImageDefault = element.Attributes.IsPropertyDefault("searchResultDisplayedImage");
      this.m_SearchResultImageAttributeReference = element.Attributes.GetPropertyValue<KBObjectReference>("searchResultImageAttributeReference");
      this.m_IsSearchResultImageAttributeDefault = element.Attributes.IsPropertyDefault("searchResultImageAttribute");
      this.m_ShowBCHTMLPreviewAsResultDescription = element.Attributes.GetPropertyValue<bool>("showBCHTMLPreviewAsResultDescription");
      this.m_IsShowBCHTMLPreviewAsResultDescriptionDefault = element.Attributes.IsPropertyDefault("showBCHTMLPreviewAsResultDescription");
      this.m_SearchResultDescriptionReference = element.Attributes.GetPropertyValue<KBObjectReference>("searchResultDescriptionReference");
      this.m_IsSearchResultDescriptionDefault = element.Attributes.IsPropertyDefault("searchResultDescription");
      this.m_AfterInsertMessage = element.Attributes.GetPropertyValue<string>("AfterInsertMessage");
      this.m_IsAfterInsertMessageDefault = element.Attributes.IsPropertyDefault("AfterInsertMessage");
      this.m_AfterUpdateMessage = element.Attributes.GetPropertyValue<string>("AfterUpdateMessage");
      this.m_IsAfterUpdateMessageDefault = element.Attributes.IsPropertyDefault("AfterUpdateMessage");
      this.m_AfterDeleteMessage = element.Attributes.GetPropertyValue<string>("AfterDeleteMessage");
      this.m_IsAfterDeleteMessageDefault = element.Attributes.IsPropertyDefault("AfterDeleteMessage");
      this.m_IgnoredRuleTemplates = element.Attributes.GetPropertyValue<string>("ignoredRuleTemplates");
      this.m_IsIgnoredRuleTemplatesDefault = element.Attributes.IsPropertyDefault("ignoredRuleTemplates");
      this.m_GeneratePromptRules = element.Attributes.GetPropertyValue<bool>("GeneratePromptRules");
      this.m_IsGeneratePromptRulesDefault = element.Attributes.IsPropertyDefault("GeneratePromptRules");
      this.m_AllowEventSubscription = element.Attributes.GetPropertyValue<bool>("allowEventSubscription");
      this.m_IsAllowEventSubscriptionDefault = element.Attributes.IsPropertyDefault("allowEventSubscription");
      this.m_AllowUserComments = element.Attributes.GetPropertyValue<bool>("allowUserComments");
      this.m_IsAllowUserCommentsDefault = element.Attributes.IsPropertyDefault("allowUserComments");
      // Child names that are not listed are skipped silently. A repeated single child such as
      // entitySummary leaves the last one loaded in place.
      foreach (PatternInstanceElement child in element.Children)
      {
        string name = child.Name;
        switch (name)
        {
          case "entitySummary":
            EntitySummaryElement safetypedchildentitysummary = new EntitySummaryElement();
            safetypedchildentitysummary.LoadFrom(child);
            this.EntitySummary = safetypedchildentitysummary;
            break;

          case "workWith":
            WorkWithElement safetypedchildworkWith = new WorkWithElement();
            safetypedchildworkWith.LoadFrom(child);
            this.Add(safetypedchildworkWith);
            break;

          case "entityManager":
            EntityManagerElement safetypedchildentityManager = new EntityManagerElement();
            safetypedchildentityManager.LoadFrom(child);
            this.Add(safetypedchildentityManager);
            break;

          case "GeneXus90ErrorToFixInConversion":
            GeneXus90ErrorToFixInConversionElement safetypedchildgeneXus90ErrorToFixInConversion = new GeneXus90ErrorToFixInConversionElement();
            safetypedchildgeneXus90ErrorToFixInConversion.LoadFrom(child);
            this.GeneXus90ErrorToFixInConversion = safetypedchildgeneXus90ErrorToFixInConversion;
            break;

          case "GeneXus90WaringInConversion":
            GeneXus90WaringInConversionElement safetypedchildgeneXus90WaringInConversion = new GeneXus90WaringInConversionElement();
            safetypedchildgeneXus90WaringInConversion.LoadFrom(child);
            this.GeneXus90WaringInConversion = safetypedchildgeneXus90WaringInConversion;
            break;
        }
      }
      // Keeps the source element so that ItemProperties can read its attributes.
      OnLoadedFrom(element);
    }
    #endregion

    #region Methods

    /// <summary>
    /// See the <see cref="IK2BInstanceElement.InternalPath"/> property.
    /// </summary>
    public string InternalPath
    {
      get { return m_InternalPath; }
      internal set { m_InternalPath = value; }
    }

    /// <summary>
    /// Called internally when this instance is loaded from a pattern instance file.
    /// </summary>
    /// <param name="element">
    /// The <see cref="PatternInstanceElement"/> containing the information that was loaded into this instance.
    /// </param>
    private void OnLoadedFrom(PatternInstanceElement element)
    {
      m_element = element;
    }

    /// <summary>
    /// Called internally when serializing this object the its corresponding <see cref="PatternInstanceElement"/>.
    /// </summary>
    /// <param name="element">The <see cref="PatternInstanceElement"/> object to load information to</param>
    internal void SaveTo(PatternInstanceElement element)
    {
      if (element == null)
      {
        throw new ArgumentNullException("element");
      }
      if (element.Type != "Transaction")
      {
        throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Transaction"));
      }

      // The target is cleared first so that options or children left from an earlier save do not
      // remain.
      element.Initialize();

      // The serializing flag is set for the duration of the writes and reset at the end. An
      // exception thrown in between leaves it set.
      element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
      SaveAttribute(element, "transactionReference", this.m_TransactionReference, this.m_IsTransactionDefault);
      SaveAttribute(element, "updateTransaction", this.m_UpdateTransaction, this.m_IsUpdateTransactionDefault);
      SaveAttribute(element, "generateSlotsForFK", this.m_GenerateSlotsForFK, this.m_IsGenerateSlotsForFKDefault);
      SaveAttribute(element, "searchable", this.m_Searchable, this.m_IsSearchableDefault);
      SaveAttribute(element, "searchResultTitleReference", this.m_SearchResultTitleReference, this.m_IsSearchResultTitleDefault);
      SaveAttribute(element, "searchResultDisplayedImage", this.m_SearchResultDisplayedImage, this.m_IsSearchResultDisplayedImageDefault);
      SaveAttribute(element, "searchResultImageAttributeReference", this.m_SearchResultImageAttributeReference, this.m_IsSearchResultImageAttributeDefault);
      SaveAttribute(element, "showBCHTMLPreviewAsResultDescription", this.m_ShowBCHTMLPreviewAsResultDescription, this.m_IsShowBCHTMLPreviewAsResultDescriptionDefault);
      SaveAttribute(element, "searchResultDescriptionReference", this.m_SearchResultDescriptionReference, this.m_IsSearchResultDescriptionDefault);
      SaveAttribute(element, "AfterInsertMessage", this.m_AfterInsertMessage, this.m_IsAfterInsertMessageDefault);
      SaveAttribute(element, "AfterUpdateMessage", this.m_AfterUpdateMessage, this.m_IsAfterUpdateMessageDefault);
      SaveAttribute(element, "AfterDeleteMessage", this.m_AfterDeleteMessage, this.m_IsAfterDeleteMessageDefault);
      SaveAttribute(element, "ignoredRuleTemplates", this.m_IgnoredRuleTemplates, this.m_IsIgnoredRuleTemplatesDefault);
      SaveAttribute(element, "GeneratePromptRules", this.m_GeneratePromptRules, this.m_IsGeneratePromptRulesDefault);
      SaveAttribute(element, "allowEventSubscription", this.m_AllowEventSubscription, this.m_IsAllowEventSubscriptionDefault);
      SaveAttribute(element, "allowUserComments", this.m_AllowUserComments, this.m_IsAllowUserCommentsDefault);
      if (this.m_EntitySummary != null)
      {
        PatternInstanceElement elemententitySummary = element.Children.AddNewElement("entitySummary");
        this.m_EntitySummary.SaveTo(elemententitySummary);
      }
      if (this.m_GeneXus90ErrorToFixInConversion != null)
      {
        PatternInstanceElement elementGeneXus90ErrorToFixInConversion = element.Children.AddNewElement("GeneXus90ErrorToFixInConversion");
        this.m_GeneXus90ErrorToFixInConversion.SaveTo(elementGeneXus90ErrorToFixInConversion);
      }
      if (this.m_GeneXus90WaringInConversion != null)
      {
        PatternInstanceElement elementGeneXus90WaringInConversion = element.Children.AddNewElement("GeneXus90WaringInConversion");
        this.m_GeneXus90WaringInConversion.SaveTo(elementGeneXus90WaringInConversion);
      }
      // Work-with and entity manager children are written interleaved in their list order, so a
      // reload gives back the same order and indices.
      foreach (IGarroTixInstanceElement child in this.m_Items)
      {
        if (child is WorkWithElement)
        {
          PatternInstanceElement elementworkWith = element.Children.AddNewElement("workWith");
          ((WorkWithElement)child).SaveTo(elementworkWith);
        }
        else
        if (child is EntityManagerElement)
        {
          PatternInstanceElement elemententityManager = element.Children.AddNewElement("entityManager");
          ((EntityManagerElement)child).SaveTo(elemententityManager);
        }
      }
      // The internal path is refreshed from the element that was just written, since the element's
      // position may have changed.
      InternalPath = element.InternalPath;
      element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
    }

    /// <summary>
    /// An option is written only if it was explicitly set and is not null. An option set to an
    /// empty string is still written.
    /// </summary>
    private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
    {
      if ((!isAttDefault) && (attValue != null))
      {
        element.Attributes.SilentSetPropertyValue(attName, attValue);
      }
    }

    /// <summary>
    /// Retrieves a child <see cref="IGarroTixInstanceElement"/> by specifying a <i>path</i>.
    /// </summary>
    /// <param name="path">
    /// A list of type <c>List</c> with the name of child elements to get.
    /// </param>
    /// <returns>
    /// An object of type <see cref="IGarroTixInstanceElement" /> if <paramref name="path"/> is a list of one
    /// element name (unique part element name for each <c>Part</c> of this element type in the pattern specification);
    /// an object of type <see cref="GarmeLin.GarroTix.TransactionElement"/> if <paramref name="path"/> is an empty list;
    /// or <b>null</b> if <paramref name="path"/> is longer than <c>1</c> or no object found in the path.
    /// </returns>
    internal object GetElement(List<string> path)
    {
      if (path.Count == 0)
      {
        return this;
      }
      else
      {
        string childName;
        int childIndex;
        // The index is zero-based here, unlike the one-based index in
        // InternalPatternInstancePartPath.
        GarroTixInstance.ParseChildPath(path[0], out childName, out childIndex);
        path.RemoveAt(0);
        switch (childName)
        {
          case "entitySummary":
            if (this.EntitySummary != null)
            {
              return this.EntitySummary.GetElement(path);
            }
            break;
          case "workWith":
            if (this.WorkWiths != null && childIndex >= 0 && childIndex < this.WorkWiths.Count)
            {
              return this.WorkWiths[childIndex].GetElement(path);
            }
            break;
          case "entityManager":
            if (this.EntityManagers != null && childIndex >= 0 && childIndex < this.EntityManagers.Count)
            {
              return this.EntityManagers[childIndex].GetElement(path);
            }
            break;
          case "GeneXus90ErrorToFixInConversion":
            if (this.GeneXus90ErrorToFixInConversion != null)
            {
              return this.GeneXus90ErrorToFixInConversion.GetElement(path);
            }
            break;
          case "GeneXus90WaringInConversion":
            if (this.GeneXus90WaringInConversion != null)
            {
              return this.GeneXus90WaringInConversion.GetElement(path);
            }
            break;
          default:
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
        }
      }
      return null;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Return the object as a string.
    /// </summary>
    /// <returns>
    /// A value of type <see cref="string"/> containing a description of the value of the current object.
    /// </returns>
    /// <remarks>
    /// <para>
    /// This method overrides <see cref="Object.ToString"/>.
    /// Because all <see cref="ToString()"/> implementations provide specific string representation of an object, all classes should override the existing method.
    /// </para>
    /// <include file="OverrideStandardMethodRemarks.xml" path="remarks"/>
    /// </remarks>
    public override string ToString()
    {
      // Uses the current culture. With no transaction set, it yields "Transaction ()".
      return string.Format(System.Globalization.CultureInfo.CurrentCulture, "Transaction ({0})", this.TransactionName);
    }

    #endregion

    #endregion
	}
}
