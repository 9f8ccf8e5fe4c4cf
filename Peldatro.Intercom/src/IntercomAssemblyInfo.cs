//Для объединения отдельных сборок в одну необходимо добавить класс для создания информации о версиях.
//По сути, он эквивалентен файлу AssemblyInfo.cs, но имя ему нужно давать команду.
//Файл содержит инфу о каждой сборке в виде набора констант.
internal class IntercomAssemblyInfo
{
    public const string Version = "2.2.10.5";
    public const string NeutralCulture = "ru";
}
