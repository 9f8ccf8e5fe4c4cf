/*
 * Attribute that holds one string, set once through its constructor.
 */
using System;

namespace Peldatro.Camera
{
  public class NameAttribute : Attribute
  {
    public string Name { get; private set; }

    public NameAttribute(string name)
    {
      this.Name = name;
    }
  }
}
