using System;
using System.Windows.Forms;
using System.Runtime.Serialization;

using log4net;

namespace ElbeTo
{
  //=====================================
  /// <summary>Методы по использованию горячих клавиш</summary>
  [Serializable()]
  public class ShortKeyItem : IEquatable<ShortKeyItem>
                              , ISerializable
  {
    #region Конструкторы и деструкторы

    /// <summary>Конструктор по умолчанию</summary>
    public ShortKeyItem()
    {
      Name = "";
      Text = "";
      Note = "";
      Keys = System.Windows.Forms.Keys.None;
    }
    
    /// <summary>Конструктор с заполнением свойств</summary>
    /// <param name="name">Название</param>
    /// <param name="text">Текст</param>
    /// <param name="keys">Значения OR для горячих клавиш</param>
    public ShortKeyItem(String name, String text, Int32 keys, String note = "")
      : this(name, text, (Keys)keys, note) 
    { }

    public ShortKeyItem(String name, String text, Keys keys, String note = "")
    {
      Name = name;
      Text = text;
      Keys = keys;
      Note = note;
    }

    /// <summary>
    /// The special constructor is used to deserialize values.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="ctxt"></param>
    public ShortKeyItem(SerializationInfo info, StreamingContext ctxt)
    {
      // Извлекаем свойства из SerializationInfo контейнера
      Name = (String)info.GetValue("Name", typeof(String));
      Text = (String)info.GetValue("Text", typeof(String));
      Note = (String)info.GetValue("Note", typeof(String));
      Keys = (System.Windows.Forms.Keys)info.GetValue("Keys", typeof(System.Windows.Forms.Keys));
    }
    #endregion

    #region Свойства

    /// <summary>Имя элемента</summary>
    public String Name { get; set; }
    
    /// <summary>Текст(для Меню item-а)</summary>
    public String Text { get; set; }

    public String Note { get; set; }
    
    /// <summary>Горячая клавиша</summary>
    public Keys Keys { get; set; }
    
    #endregion

    #region Вспомогательные методы

    public override string ToString()
    {
      return Text;
    }

    #region IEquatable<ShortKeyItem>
    public bool Equals(ShortKeyItem other)
    {
      return other == null ? false : Name == other.Name;
    }
    #endregion

    #region ISerializable Members
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Name", this.Name);
      info.AddValue("Text", this.Text);
      info.AddValue("Note", this.Note);
      info.AddValue("Keys", this.Keys);
    }

    #endregion
    #endregion

  }
}
