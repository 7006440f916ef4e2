/*
 * Models one link element of a GarroTix pattern instance: the target web panel, an optional
 * condition and an argument list, each with a flag that records whether it was left at its
 * default. LoadFrom fills the element from a pattern element of type "Link", and SaveTo writes it
 * back, storing only values that are non-default and non-null. Parent must be set before Instance
 * is read, and before Webpanel is read while only a reference is loaded, because the web panel is
 * resolved lazily against the instance's model. GetElement follows child paths into the arguments.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using LanviRa.Utils.UI;
using LanviRa.Resources;
using System.Globalization;
using Artech.Common;
using Artech.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Resolvers;

namespace GarmeLin.GarroTix
{
   public class LinkElement : CommonLink, IGarroTixInstanceElement
   {
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
      public LinkElement()
      {
         Initialize();
      }


      /// <summary>
      /// Holds "&lt;Unknown&gt;" until LoadFrom copies in the source element's name; Clone does not
      /// copy it.
      /// </summary>
      protected string m_ElementName;

      /// <summary>
      /// Cached web panel object; may be null while m_WebpanelReference is set, and is then filled
      /// on the first read of Webpanel.
      /// </summary>
      private Artech.Architecture.Common.Objects.KBObject m_Webpanel;

      /// <summary>
      /// Stored form of the web panel; SaveTo writes this, not the object.
      /// </summary>
      private Artech.Architecture.Common.Objects.KBObjectReference m_WebpanelReference;

      /// <summary>
      /// True while the web panel has not been assigned; SaveTo skips a value whose flag is still
      /// true.
      /// </summary>
      private bool m_IsWebpanelDefault;

      private string m_Condition;

      private bool m_IsConditionDefault;

      /// <summary>
      /// Arguments element reparented to this link whenever it is replaced; Initialize and the
      /// Arguments setter keep it non-null.
      /// </summary>
      private GarmeLin.GarroTix.ArgumentsElement m_Arguments;

      /// <summary>
      /// Parent is left unset by Initialize and Clone; the code that owns the element has to assign
      /// it through the internal setter.
      /// </summary>
      private IGarroTixInstanceElement m_Parent;

      private string m_InternalPath;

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
         // Appends a new argument element and sets its value, keeping the list in the order of the
         // calls.
         if (Arguments == null)
            Arguments = new ArgumentsElement();
         Arguments.AddArgument().Value = argument;
      }

      /// <summary>
      /// Resets every loaded value and default flag and replaces the arguments; Parent and
      /// InternalPath are kept. LoadFrom calls this first so that nothing from an earlier load
      /// remains.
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

      public GarroTixInstance Instance
      {
         get
         {
            // Throws NullReferenceException when Parent has not been set.
            return Parent.Instance;
         }
      }

      IK2BInstance IK2BInstanceElement.Instance
      {
         get
         {
            // Unlike the public Instance, this returns null when Parent is null or does not
            // implement IK2BInstanceElement.
            return (Parent as IK2BInstanceElement)?.Instance;
         }
      }

      public TData GetInstance<TData>() where TData : class
      {
         // Casts through object, so a TData that the instance cannot be cast to throws
         // InvalidCastException rather than failing at compile time.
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
         return Clone();
      }

      internal string ElementName
      {
         get
         {
            return m_ElementName;
         }
      }

      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
      public Artech.Architecture.Common.Objects.KBObject Webpanel
      {
         get
         {
            // Lazy resolution: the first read after LoadFrom turns the stored reference into an
            // object using the instance's model, which needs Parent to be set.
            if ((m_Webpanel == null) && (m_WebpanelReference != null))
            {
               m_Webpanel = m_WebpanelReference.GetKBObject(Instance.Model);
            }
            return m_Webpanel;
         }
         set
         {
            m_Webpanel = value;
            // Keeps the reference in step with the object and marks the value non-default, even
            // when it is set to null.
            m_WebpanelReference = ((value != null) ? new Artech.Architecture.Common.Objects.KBObjectReference(value) : null);
            m_IsWebpanelDefault = false;
         }
      }

      public string WebpanelName
      {
         get
         {
            return Webpanel == null ? null : Webpanel.Name;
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
            m_Condition = value;
            // Any assignment, including an empty string, marks the condition as set by the user.
            m_IsConditionDefault = false;
         }
      }

      public GarmeLin.GarroTix.ArgumentsElement Arguments
      {
         get
         {
            return m_Arguments;
         }
         set
         {
            // A null list is rejected, so callers can rely on Arguments being non-null after
            // construction.
            if (value == null)
               throw new System.ArgumentNullException("value");

            m_Arguments = value;
            m_Arguments.Parent = this;
         }
      }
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

      internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
      {
         // InternalPath is read here, before element is checked for null.
         InternalPath = element.InternalPath;
         if (element == null)
            throw new System.ArgumentNullException("element");

         if (element.Type != "Link")
            throw new Artech.Packages.Patterns.PatternInstanceException(
                  System.String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                                       this.GetType().FullName,
                                       "Link"));

         // Fields are filled directly rather than through the setters, so the default flags keep
         // the values stored on the element instead of being forced to false.
         Initialize();

         m_ElementName = element.Name;
         m_WebpanelReference = element.Attributes.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("webpanelReference");
         // The default flag is read from "webpanel" while the value is read from
         // "webpanelReference"; the two names differ.
         m_IsWebpanelDefault = element.Attributes.IsPropertyDefault("webpanel");
         m_Condition = element.Attributes.GetPropertyValue<System.String>("condition");
         m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");
 

         foreach (Artech.Packages.Patterns.Objects.PatternInstanceElement child in element.Children)
         {
            // Only a child named "arguments" is loaded and other children are ignored; if there
            // are several, the last one replaces the earlier ones.
            if (child.Name == "arguments")
            {
               GarmeLin.GarroTix.ArgumentsElement newValue = new GarmeLin.GarroTix.ArgumentsElement();
               newValue.LoadFrom(child);
               Arguments = newValue;
            }

         }
      }

      internal void SaveTo(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
      {
         if (element == null)
            throw new System.ArgumentNullException("element");

         if (element.Type != "Link")
            throw new Artech.Packages.Patterns.PatternInstanceException(
                  System.String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                                       this.GetType().FullName,
                                       "Link"));
         // Clears the element, so any attribute that SaveAttribute skips stays unset afterwards.
         element.Initialize();

         //The APM should know if the instance is being serialized to not delete childs with default attribute values
         element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

         SaveAttribute(element, "webpanelReference", m_WebpanelReference, m_IsWebpanelDefault);
         SaveAttribute(element, "condition", m_Condition, m_IsConditionDefault);

         // The arguments are written into the element's "arguments" child, after the attributes.
         if (m_Arguments != null)
         {
            Artech.Packages.Patterns.Objects.PatternInstanceElement child_arguments = element.Children["arguments"];
            m_Arguments.SaveTo(child_arguments);
         }

         // The path is taken after saving, so it matches the element that was just written.
         InternalPath = element.InternalPath;

         //Remove the property before end of serialization so that user changes on this attribute are saved.
         element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
      }

      /// <summary>
      /// Writes attValue only when it was set by the user and is not null; otherwise the cleared
      /// element keeps no value for attName.
      /// </summary>
      private void SaveAttribute(Artech.Packages.Patterns.Objects.PatternInstanceElement element, System.String attName,
                                 System.Object attValue, System.Boolean isAttDefault)
      {
         //Characterization cannot be attempted if the element does not yet exist                                 
         if (!isAttDefault && attValue != null)
         {
            element.Attributes.SilentSetPropertyValue(attName, attValue);
         }
      }

      /// <summary>
      /// The clone has no Parent, and its ElementName is "&lt;Unknown&gt;". The setters mark the
      /// web panel and the condition as non-default, even where the source still had them at their
      /// defaults.
      /// </summary>
      public LinkElement Clone()
      {
         // Create an exact clone of this object
         LinkElement result = new LinkElement();



         result.Webpanel = Webpanel;
         result.Condition = Condition;
         result.Arguments = Arguments.Clone();
         return result;
      }

      IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
      {
         return Clone();
      }


      /// <summary>
      /// Consumes the caller's list from the front. An empty path returns this link. When the first
      /// entry names "arguments", that entry is removed and the rest is passed to
      /// Arguments.GetElement; any other name throws. The parsed child index is not used here.
      /// </summary>
      internal object GetElement(System.Collections.Generic.List<System.String> path)
      {
         if (path.Count == 0)
            return this;

         System.String childName;
         int childIndex;
         GarroTixInstance.ParseChildPath(path[0], out childName, out childIndex);
         path.RemoveAt(0);         

         if (childName == "arguments")
         {
            if (Arguments != null)
               return Arguments.GetElement(path); ;
            return null;
         }
         throw new Artech.Packages.Patterns.PatternInstanceException(System.String.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));         
      }

      public override string ToString()
      {
         // WebpanelName is null when there is no web panel, and string.Format prints null as empty
         // text, giving "Link ()".
         return string.Format(CultureInfo.CurrentCulture, "Link ({0})", this.WebpanelName);
      }
   }
}
