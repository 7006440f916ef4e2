/*
 * Picks a theme-class helper for an instance element by testing the element's own type and the
 * types of its parent and grandparent, in a fixed order where the first match wins.
 * Attribute-section elements also branch on their Layout text and throw for any value other than
 * the four known layouts. If no rule matches, the method calls itself on the parent, so a deeply
 * nested element gets the helper chosen for its nearest matching ancestor. A root element with no
 * match throws NotImplementedException. Every returned helper is obtained through that helper
 * class's static getInstance method rather than constructed here.
 */
using System;


using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using LanviRa.Resources;
using Artech.Packages.Patterns;


namespace GarmeLin.GarroTix.Helpers.Item
{
   public static class TabularSectionThemeHelperFactory
   {
      /// <summary>
      /// Returns the helper for elem, or throws when the element or its grandparent has an
      /// unexpected shape. Because the checks run top to bottom, an element matching an early rule
      /// never reaches a later one. For example, a FilterElement whose parent is an
      /// AttributesElement under a WorkWithElement gets the grid helper, not the filter helper.
      /// </summary>
      public static ITabularSectionThemeHelper GetItemHelper(IGarroTixInstanceElement elem)
      {
          // Children of an attributes collection use grid helpers chosen by the grandparent. If
          // the grandparent is neither WorkWith nor SubWorkWith, no value is returned here and the
          // later type checks still run.
          if (elem.Parent is AttributesElement)
          {
              if (elem.Parent.Parent is WorkWithElement)
              {
                  return WorkWithGridItemHelper.getInstance();
              }
              
              if (elem.Parent.Parent is SubWorkWithElement)
              {
                  return SubWorkWithGridItemHelper.getInstance();
              }
          }
          
          // Fixed data is resolved by its direct parent; under any other parent it falls through
          // to the remaining checks and, at worst, to the recursion on the parent.
          if( elem is FixedDataElement)
          {
              if (elem.Parent is WorkWithElement)
              {
                  return WorkWithFixedDataItemHelper.getInstance();
              }
              
              if (elem.Parent is EntityManagerElement )
              {
                  return EntityManagerFixedDataItemHelper.getInstance();
              }
          }
          
          if (elem is FilterElement)
          {
              if (elem.Parent is WorkWithElement)
              {
                  return WorkWithFilterItemHelper.getInstance();
              }
              
              if (elem.Parent is SubWorkWithElement)
              {
                  return SubWorkWithFilterItemHelper.getInstance();
              }
          }
          
          // General and parallel-transaction elements map to the tabular attributes helper
          // whatever their parent is.
          if (elem is GeneralElement || elem is ParalelTransactionElement)
          {
              return TabularAttributesItemHelper.getInstance();
          }
          
          // Layout attribute elements share the filter helpers with FilterElement. They are
          // selected by the grandparent, so the element must have a parent; a null Parent makes
          // the Parent.Parent access throw NullReferenceException.
          if (elem is LayoutAttributesElement)
          {
              if (elem.Parent.Parent is WorkWithElement)
              {
                  return WorkWithFilterItemHelper.getInstance();
              }
              
              if (elem.Parent.Parent is SubWorkWithElement)
              {
                  return SubWorkWithFilterItemHelper.getInstance();
              }
          }
          
          // Within each container branch, the Layout string is compared with == and so must match
          // exactly, including case. For example, "top" reaches the else branch and throws
          // PatternApplicationException instead of returning the Top helper.
          if (elem is AttributesSectionElement)
          {
              AttributesSectionElement _elem = (AttributesSectionElement)elem;
              
              if (elem.Parent.Parent is WorkWithElement)
              {
                  if (_elem.Layout == "Top")
                  {
                      return WorkWithAttributesSectionTopItemHelper.getInstance(); 
                  }
                  else if (_elem.Layout == "Bottom")
                  {
                      return WorkWithAttributesSectionBottomItemHelper.getInstance(); 
                  }
                  else if (_elem.Layout == "Left")
                  {
                      return WorkWithAttributesSectionLeftItemHelper.getInstance(); 
                  }
                  else if (_elem.Layout == "Right")
                  {
                      return WorkWithAttributesSectionRightItemHelper.getInstance(); 
                  }
                  else
                  {
                      throw new PatternApplicationException("Argument Error"); 
                  }
              }
              
              if (elem.Parent.Parent is SubWorkWithElement)
              {
                  if (_elem.Layout == "Top")
                  {
                      return SubWorkWithAttributesSectionTopItemHelper.getInstance();
                  }
                  else if (_elem.Layout == "Bottom")
                  {
                      return SubWorkWithAttributesSectionBottomItemHelper.getInstance();
                  }
                  else if (_elem.Layout == "Left")
                  {
                      return SubWorkWithAttributesSectionLeftItemHelper.getInstance();
                  }
                  else if (_elem.Layout == "Right")
                  {
                      return SubWorkWithAttributesSectionRightItemHelper.getInstance();
                  }
                  else
                  {
                      throw new PatternApplicationException("Argument Error"); 
                  }
              }
              
              // Entity manager sections use their own Top, Bottom and Left helpers.
              if (elem.Parent.Parent is EntityManagerElement)
              {
                  if (_elem.Layout == "Top")
                  {
                      return EntityManagerAttributesSectionTopItemHelper.getInstance();
                  }
                  else if (_elem.Layout == "Bottom")
                  {
                      return EntityManagerAttributesSectionBottomItemHelper.getInstance();
                  }
                  else if (_elem.Layout == "Left")
                  {
                      return EntityManagerAttributesSectionLeftItemHelper.getInstance();
                  }
                  else if (_elem.Layout == "Right")
                  {
                      return WorkWithAttributesSectionRightItemHelper.getInstance();
                  }
                  else
                  {
                      throw new PatternApplicationException("Argument Error"); 
                  }
              }
              
              // Sections inside a general or parallel-transaction element use the tabular section
              // helpers, one for each of the four layouts.
              if (elem.Parent.Parent is GeneralElement || elem.Parent.Parent is ParalelTransactionElement)
              {
                  if (_elem.Layout == "Top")
                  {
                      return TabularAttributesSectionTopItemHelper.getInstance();
                  }
                  else if (_elem.Layout == "Bottom")
                  {
                      return TabularAttributesSectionBottomItemHelper.getInstance();
                  }
                  else if (_elem.Layout == "Left")
                  {
                      return TabularAttributesSectionLeftItemHelper.getInstance();
                  }
                  else if (_elem.Layout == "Right")
                  {
                      return TabularAttributesSectionRightItemHelper.getInstance();
                  }
                  else
                  {
                      throw new PatternApplicationException("Argument Error"); 
                  }
              }

              // An attribute section under any other grandparent throws here and does not fall
              // back to the parent recursion below.
              throw new NotImplementedException();
          }
          
          // Walks up one level when nothing above matched. For example, an element of an unlisted
          // type whose parent is a FilterElement under a SubWorkWithElement resolves to
          // SubWorkWithFilterItemHelper on the recursive call.
          if( elem.Parent != null)
          {
             return GetItemHelper(elem.Parent);
          }
          
          // Reached only for an element with no parent that matched no rule.
          throw new NotImplementedException(Messages.NotImplementedItemHelperFactoryExceptionMessage);
      }
   }
}
