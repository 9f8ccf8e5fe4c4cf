using System;
using System.ComponentModel;
using Peldatro.Camera;

namespace Peldatro.Attributes
{
    /// <summary>
    /// Описание свойства, взятое из Messages по ключу; если ключа нет, показывается сам ключ.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string resourceKey)
            : base(resourceKey)
        {
        }

        public override string Description => Messages.ResourceManager.GetString(DescriptionValue) ?? DescriptionValue;
    }
}
