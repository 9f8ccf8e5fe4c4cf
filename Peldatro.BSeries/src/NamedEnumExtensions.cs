/*
 * Turns values of several camera enums into display names. Each GetName overload passes its value
 * to one shared lookup. The lookup reads the NameAttribute on the enum member and uses its Name as
 * a key into the Messages resources. When there is no attribute or no resource string, it falls
 * back to the member's ToString text.
 */
using System;
using System.Linq;
using System.Reflection;
using Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.BSeries
{
  public class NameAttribute : Attribute
  {
    public string Name { get; private set; }

    public NameAttribute(string name)
    {
      Name = name;
    }
  }

  public static class NamedEnumExtensions
  {
    public static string GetName(this ColorTextOverlay control)
    {
      return GetNameByAttribute(control);
    }

    public static string GetName(this StreamQuality control)
    {
      return GetNameByAttribute(control);
    }

    public static string GetName(this StreamDeviation control)
    {
      return GetNameByAttribute(control);
    }

    public static string GetName(this EncoderMode control)
    {
      return GetNameByAttribute(control);
    }

    public static string GetName(this PowerFrequency control)
    {
      return GetNameByAttribute(control);
    }

    private static string GetNameByAttribute(Enum control)
    {
      var defaultName = control.ToString();
        try
        {
        var t = typeof (NameAttribute);
        // GetMember looks up the ToString text as a member name. An undefined numeric value or a
        // flags combination such as "A, B" matches no member, so indexing [0] throws and the catch
        // returns the plain text.
        var attr = control.GetType().GetMember(defaultName)[0].GetCustomAttributes(t, false).FirstOrDefault(a=>a.GetType() == t);
        if(attr != null)
        {
          var messageKey = ((NameAttribute) attr).Name;
          var localizedString = Messages.ResourceManager.GetString(messageKey);
          if(localizedString != null)
            return localizedString;
        }
        return defaultName;
      }
        catch (Exception ex)
        {
            ExceptionManager.Publish(ex);
            return defaultName;
        }
    }
	}
}
