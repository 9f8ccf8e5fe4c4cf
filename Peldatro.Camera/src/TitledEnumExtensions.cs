/*
 * Turns a TypeContact value into display text. The TitleAttribute on the enum member names a
 * string in the Messages resources, looked up for one culture or for Russian and English together.
 * A missing attribute, a missing entry or any failure falls back to the member name.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Peldatro.Camera
{
  public static class TitledEnumExtensions
  {
    /// <summary>
    /// With no culture given, ResourceManager uses the current UI culture.
    /// </summary>
    public static string GetTitle(this TypeContact control)
    {
      return GetTitleByAttribute(control);
    }

    public static Dictionary<CultureInfo, string> GetDictCultureTitle(this TypeContact control)
    {
      // Fixed culture pair; each culture appears once, so Add cannot hit a duplicate key.
      CultureInfo[] cultures = { CultureInfo.GetCultureInfo("ru-RU"), CultureInfo.GetCultureInfo("en-US") };
      Dictionary<CultureInfo, string> retDict = new Dictionary<CultureInfo, string>();

      foreach (CultureInfo culture in cultures)
        retDict.Add(culture, GetTitleByAttribute(control, culture));

      return retDict;
    }

    /// <summary>
    /// Survey for attribute 'TitleAttribute' in value field
    /// </summary>
    /// <param name="control">Value field</param>
    /// <returns>Localized text from the Messages resources for the 'Name' of 'TitleAttribute', otherwise the value name</returns>
    private static string GetTitleByAttribute(Enum control, CultureInfo culture = null)
    {
      string controlAsStr = control.ToString();
      try
      {
        Type attType = typeof(TitleAttribute);
        // A value with no named member, such as an undefined number, makes GetMember return an
        // empty array. Indexing [0] then throws, and the catch publishes the error and returns the
        // plain string.
        var attObj = control
          .GetType()
          .GetMember(controlAsStr)[0]
          .GetCustomAttributes(attType, false)
          .FirstOrDefault(a => a.GetType() == attType);

        if (attObj != null)
        {
          string valueMessageName = (attObj as TitleAttribute).Name;
          string retValue = Messages.ResourceManager.GetString(valueMessageName, culture);
          // A key missing for the culture and its fallbacks gives null, so the member name is used
          // instead.
          if (retValue != null)
            return retValue;
        }
        return controlAsStr;
      }
      catch (Exception x)
      {
        ExceptionManager.Publish(x);
        return controlAsStr;
      }
    }
  }
}
