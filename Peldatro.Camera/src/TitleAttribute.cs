/*
 * Attribute whose Name is used as a resource key by the title lookup in TitledEnumExtensions.
 */
using System;

namespace Peldatro.Camera
{
  public class TitleAttribute : Attribute
  {
    public string Name { get; private set; }

    public TitleAttribute(string name)
    {
      this.Name = name;
    }
  }
}
