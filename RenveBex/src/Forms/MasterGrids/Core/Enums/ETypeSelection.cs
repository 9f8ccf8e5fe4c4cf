namespace RenveBex.Forms.MasterGrids.Core.Enums
{
    /// <summary>
    /// Cell selection state. SetSelection maps each value to a border pen: gray, blue, red.
    /// </summary>
    public enum ETypeSelection
    {
        Default,//Не выбрано
        Selected,//Выбрано
        Error//Ошибка
    }
}
