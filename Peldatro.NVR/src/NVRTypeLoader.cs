using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Peldatro.ApplicationEnviroment;
using OEMResources;

namespace Peldatro.NVR
{
    /// <summary>
    /// Базовый класс стратегии регистрации реализаций интерфейсов в TypeLoader
    /// </summary>
    public abstract class NVRTypeLoader
    {
        /// <summary>
        /// Журнал сообщений класса
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Извлечение полного набора имен реализаций указанного интерфейса
        /// </summary>
        /// <param name="interfaceName">Имя интерфейса</param>
        /// <returns>Полный набор имен реализаций указанного интерфейса</returns>
        public static List<Type> GetInterfaceImplementsTypes(string interfaceName)
        {
            return TypeLoader.GetInterfaceImplementsTypes(interfaceName, ApplicationEnviroment.ApplicationEnviroment.AppCulture, new AssemblySelector(), log);
        }

        /// <summary>
        /// Стратегия выборки подходящих модулей
        /// </summary>
        private class AssemblySelector : TypeLoader.IAssemblySelector
        {
            public bool IsAssemblySuitable(string assemblyName)
            {
                return (Path.GetFileName(assemblyName).StartsWith(Items.TradeMark + ".", StringComparison.InvariantCultureIgnoreCase) &&
                        assemblyName.IndexOf(Items.TradeMark + ".setupsupport.dll", StringComparison.InvariantCultureIgnoreCase) < 0);
            }
        }

    }
}
