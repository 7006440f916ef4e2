/*
 * Walks every style of a theme and yields a tuple for each property that points at a palette
 * color: the color's name, the style holding the property, and the property name. When a style
 * references another theme class, that class's style is followed through an explicit stack.
 * GxClassThemeStyle entries are tracked by entity key across the whole call, so each class style
 * is expanded once. Other style kinds are not tracked. Results are produced lazily as the caller
 * enumerates.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Themes;
using Artech.Genexus.Common.Objects.Themes.CustomTypes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace LanviRa.Utils.ThemesManagement
{
    public class Helpers
    {
        public static IEnumerable<(string C, ThemeStyle ThemeStyle, string Property)> GetColorReferences(Theme Theme)
        {
            // Recorre la colección de propiedades buscando los colores que referencia y devuelve su nombre.
            KBModel Model = Theme.Model;
            // Shared by all top-level styles. A class already reached through another style's
            // reference is skipped when its own turn comes, so its colors are not reported twice.
            HashSet<EntityKey> visitedStyles = new HashSet<EntityKey>();
            foreach (ThemeStyle currentStyle in Theme.ThemeStyles.GetAllStyles())
            {
                // Per-style stack for following class references depth-first without recursion.
                Stack<ThemeStyle> StylesStack = new Stack<ThemeStyle>();
                StylesStack.Push(currentStyle);

                while (StylesStack.Count > 0)
                {
                    ThemeStyle currentStyle2 = StylesStack.Pop();
                    if (currentStyle2 is GxClassThemeStyle)
                    {
                        //Do not visit two times the same class: to avoid conflicts when a class reference another class
                        if (visitedStyles.Contains(currentStyle2.Entity.Key))
                            continue;

                        visitedStyles.Add(currentStyle2.Entity.Key);
                    }
                    // Each reference from the style is handled by target type: a color reference
                    // yields the matching properties, and a class reference queues the referenced
                    // class style.
                    foreach (EntityReference rel in KBObjectUtils.ThemeStyleReferences(Theme, currentStyle2))
                    {
                        if (rel.To.Type == ObjClass.ThemeColor)
                        {
                            // Every non-default property whose ColorType2 value carries this
                            // palette id yields once. A color used by two properties of the same
                            // style therefore produces two tuples.
                            foreach (Property currentProp in currentStyle2.Properties)
                            {
                                if (!currentProp.IsDefault)
                                {
                                    ColorType2 colorType = currentProp.Value as ColorType2;
                                    if (colorType != null && colorType.PaletteId == rel.To.Id)
                                    {
                                        Artech.Genexus.Common.Objects.ThemeColor themeColor = Artech.Genexus.Common.Objects.ThemeColor.Get(Model, rel.To.Id);
                                        // Colors that cannot be resolved in the model are skipped
                                        // silently.
                                        if (themeColor != null)
                                        {
                                            // Only these three style kinds yield; a style of any
                                            // other kind produces nothing even when its property
                                            // matches.
                                            if (currentStyle2 is GxClassThemeStyle)
                                            {
                                                yield return (themeColor.Name, currentStyle2, currentProp.Name);
                                            }
                                            else if (currentStyle2 is ClassThemeStyle)
                                            {
                                                yield return (themeColor.Name, currentStyle2, currentProp.Name);
                                            }
                                            else if (currentStyle2 is ElementThemeStyle)
                                            {
                                                yield return (themeColor.Name, currentStyle2, currentProp.Name);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        else if (rel.To.Type == ObjClass.ThemeClass)
                        {
                            ThemeClass themeClass = ThemeClass.Get(Model, rel.To.Id);
                            if (themeClass != null)
                            {
                                // Resolved by class name within this theme. A result that is not a
                                // GxClassThemeStyle is ignored.
                                GxClassThemeStyle thisThemeStyle = Theme.ThemeStyles.GetStyle(themeClass.Name) as GxClassThemeStyle;
                                if (thisThemeStyle != null)
                                {
                                    // The visited check at pop time breaks cycles. If A references
                                    // B and B references A: A is marked, B is pushed, popped and
                                    // marked, A is pushed again, then popped and skipped.
                                    StylesStack.Push(thisThemeStyle);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
