/*
 * Describes one keyboard shortcut entry, made of a command name, display text, note and key
 * combination. Entries can be stored through .NET serialization and are compared by name.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace ElbeTo
{
  [Serializable]
  public class ShortKeyItem : IEquatable<ShortKeyItem>, ISerializable
  {
    public string Name { get; set; }
    public string Text { get; set; }
    public string Note { get; set; }
    public Keys Keys { get; set; }

    public ShortKeyItem()
    {
      this.Name = "";
      this.Text = "";
      this.Note = "";
      this.Keys = Keys.None;
    }

    /// <summary>
    /// The integer is cast to Keys without any check.
    /// </summary>
    public ShortKeyItem(string name, string text, int keys, string note = "")
      : this(name, text, (Keys)keys, note)
    { }

    public ShortKeyItem(string name, string text, Keys keys, string note = "")
    {
      this.Name = name;
      this.Text = text;
      this.Keys = keys;
      this.Note = note;
    }

    /// <summary>
    /// Reads the four values under the same names that GetObjectData writes, so stored items load
    /// only while those names match.
    /// </summary>
    public ShortKeyItem(SerializationInfo info, StreamingContext ctxt)
    {
      this.Name = (string)info.GetValue("Name", typeof(string));
      this.Text = (string)info.GetValue("Text", typeof(string));
      this.Note = (string)info.GetValue("Note", typeof(string));
      this.Keys = (Keys)info.GetValue("Keys", typeof(Keys));
    }

    public override string ToString()
    {
      return Text;
    }

    /// <summary>
    /// Equality uses Name alone and ignores Text, Note and Keys, which lets list lookups match a
    /// stored item to a default one by name.
    /// </summary>
    public bool Equals(ShortKeyItem other)
    {
      if (null != other && this.Name == other.Name)
      {
        return true;
      }
      return false;
    }

    #region ISerializable Members

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Name", this.Name);
      info.AddValue("Text", this.Text);
      info.AddValue("Note", this.Note);
      info.AddValue("Keys", this.Keys);
    }

    #endregion
  }
}
