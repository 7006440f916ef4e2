/*
 * Turns a form designer position into readable text and exposes its node, property name and
 * position type as read-only properties.
 */
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
namespace Jalnora.SELDAZO.ObjectDesigner
{
	  public   partial   class FormDesignerPosition    :    Jalnora.Architecture.Common.Location.KBObjectPosition
	  {
	  	  /// <summary>
	  	  /// Joins up to three parts with ", ": the position string, a name and the property name.
	  	  /// For example, "Row 3", "Grid1" and "Caption" give "Row 3, Grid1, Caption".
	  	  /// </summary>
	  	  public   override   string   ToString()   
	  	  	  {
	  	  	  	  string   position   =   PositionString;
	  	  	  	  string   internalName2   =   _node.InternalName;
	  	  	  	  // An empty internal name falls back to the base class text.
	  	  	  	  if   (   string.IsNullOrEmpty(internalName2)   )   
	  	  	  	  	  {
	  	  	  	  	  	  internalName2   =   base.ToString();
	  	  	  	  	  }   
	  	  	  	  // A name that is blank or only whitespace is left out, so the text never gets a
	  	  	  	  // trailing ", ".
	  	  	  	  if   (   !string.IsNullOrWhiteSpace(internalName2)   )   
	  	  	  	  	  {
	  	  	  	  	  	  position   =   position   +   ", "   +   internalName2;
	  	  	  	  	  }   
	  	  	  	  if   (   !string.IsNullOrWhiteSpace(PropertyName)   )   
	  	  	  	  	  {
	  	  	  	  	  	  position   =   position   +   ", "   +   PropertyName;
	  	  	  	  	  }   
	  	  	  	  return   position;
	  	  	  }   
	  	  public   Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode   Node   
	  	  	  {
	  	  	  	  get   
	  	  	  	  	  {
	  	  	  	  	  	  return   _node;
	  	  	  	  	  }   
	  	  	  }   
	  	  public   string   PropertyName   
	  	  	  {
	  	  	  	  get   
	  	  	  	  	  {
	  	  	  	  	  	  return   _propertyName;
	  	  	  	  	  }   
	  	  	  }   
	  	  public   Jalnora.Architecture.Common.Objects.PositionType   PositionType   
	  	  	  {
	  	  	  	  get   
	  	  	  	  	  {
	  	  	  	  	  	  return   _positionType;
	  	  	  	  	  }   
	  	  	  }   
	  }
}
