namespace Peldatro.FilePlayer
{
    using Peldatro.DifferentPublishExceptions;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.FilePlayer.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Сохранить изменения?.
        /// </summary>
        internal static string ChangeSavingConfirmation
        {
            get
            {
                return ResourceManager.GetString("ChangeSavingConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Изменения конфигурации не были сохранены.
        /// </summary>
        internal static string ChangeSavingQuestion
        {
            get
            {
                return ResourceManager.GetString("ChangeSavingQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Редактируемое поле не может быть пустым.
        /// </summary>
        internal static string EmptyValueForbidden
        {
            get
            {
                return ResourceManager.GetString("EmptyValueForbidden", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Выберите папку с видеофайлами.
        /// </summary>
        internal static string FolderDescription
        {
            get
            {
                return ResourceManager.GetString("FolderDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Удалить папку {0}?.
        /// </summary>
        internal static string FolderRemoveConfirmation
        {
            get
            {
                return ResourceManager.GetString("FolderRemoveConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Удалить '{0}'?.
        /// </summary>
        internal static string RemoveFolderQuestion
        {
            get
            {
                return ResourceManager.GetString("RemoveFolderQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Удерживайте левую кнопку мыши для скольжения по таймшкале чтобы установить текущее время..
        /// </summary>
        internal static string TimeScaleFingerToolTipText
        {
            get
            {
                return ResourceManager.GetString("TimeScaleFingerToolTipText", resourceCulture);
            }
        }
    }
}
