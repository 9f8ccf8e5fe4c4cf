using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Peldatro.Camera;
using System;

namespace Peldatro.TemplateRepositor
{
    /// <summary>
    /// Saves and loads camera templates, either as raw description nodes or as
    /// SettingsItemDescription lists, and exports lists as descriptions.
    /// </summary>
    public interface ITemplateRepositoryProvider
    {
        /// <summary>
        /// Сохраняет параметры шаблона в репозиторий
        /// </summary>
        void SaveToRepository(List<XmlNode> parameters, string model, string firmware, Guid id, bool isProtected, string password);
        /// <summary>
        /// Fills the given list with description nodes whose Value is set from the template; model,
        /// firmware, protection flag and password come back through ref.
        /// </summary>
        void LoadFromRepository(List<XmlNode> parameters, ref string model, ref string firmware, Guid id, ref bool isProtected, ref string password);

        /// <summary>
        /// Загружает параметры шаблона из репозитория в параметры
        /// </summary>
        void LoadParamsFromRepository(List<SettingsItemDescription> parameters, ref string model, ref string firmware, Guid id, ref bool isProtected, ref string password);

        /// <summary>
        /// Сохраняет параметры из списка в репозиторий
        /// </summary>
        void SaveParamsToRepository(List<SettingsItemDescription> parameters, string model, string firmware);

        /// <summary>
        /// The document is returned through out; it always holds the declaration, Model and
        /// Firmware even when parameters fail.
        /// </summary>
        void SaveParamsAsTemplate(List<SettingsItemDescription> parameters, string model, string firmware, out XmlDocument camDescription);
    }
}
