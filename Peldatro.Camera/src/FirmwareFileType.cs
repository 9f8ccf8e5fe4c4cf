namespace Peldatro.Camera
{
    public struct FirmwareFileType
    {
        /// <summary>
        /// Наименование типа
        /// </summary>
        public string TypeTitle { get; set; }

        /// <summary>
        /// Шаблон файла в формате регулярного выражения (используется опция regex - IgnoreCase)
        /// </summary>
        public string FileTemplate { get; set; }


        public FirmwareFileType(string typeTitle, string fileTemplate)
        {
            TypeTitle = typeTitle;
            FileTemplate = fileTemplate;
        }
    }
}
