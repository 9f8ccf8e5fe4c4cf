namespace RenveBex.WPF.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class InterfaceLocalization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal InterfaceLocalization() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RenveBex.WPF.Resources.InterfaceLocalization", typeof(InterfaceLocalization).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string btCancel {
            get {
                return ResourceManager.GetString("btCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ok.
        /// </summary>
        public static string btOk {
            get {
                return ResourceManager.GetString("btOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Масштаб с сохранением пропорций:.
        /// </summary>
        public static string lb_ImageScale {
            get {
                return ResourceManager.GetString("lb_ImageScale", resourceCulture);
            }
        }

		/// <summary>
		///   Ищет локализованную строку, похожую на Профиль видеокодирования для воспроизведения на нескольких каналах:.
		/// </summary>
		public static string lb_MultiChannelProfile
		{
			get
			{
				return ResourceManager.GetString("lb_MultiChannelProfile", resourceCulture);
			}
		}

		/// <summary>
		///   Ищет локализованную строку, похожую на Протокол для настройки отображения видеопотока:.
		/// </summary>
		public static string lb_Protocol
		{
			get
			{
				return ResourceManager.GetString("lb_Protocol", resourceCulture);
			}
		}

		/// <summary>
		///   Ищет локализованную строку, похожую на Профиль видеокодирования для воспроизведения на одном канале:.
		/// </summary>
		public static string lb_SingleChanelProfile
		{
			get
			{
				return ResourceManager.GetString("lb_SingleChanelProfile", resourceCulture);
			}
		}
		
		/// <summary>
		///   Ищет локализованную строку, похожую на Способ доставки потока до рабочего места:.
		/// </summary>
		public static string lb_Transmission {
			get {
				return ResourceManager.GetString("lb_Transmission", resourceCulture);
			}
		}
		
		/// <summary>
		///   Ищет локализованную строку, похожую на Параметры отображения потоков.
		/// </summary>
		public static string MediaStreamSettingsWindowTitle {
			get {
				return ResourceManager.GetString("MediaStreamSettingsWindowTitle", resourceCulture);
			}
		}
	}
}
