namespace Peldatro.ErrorHandling
{
    /// <summary>
    /// ErrorLogParameters - класс с описанием параметров журнала ошибок.
    /// </summary>
    public class ErrorLogParameters
    {
        #region CtorDtor
        //Конструктор
        public ErrorLogParameters()
        {
        }
        #endregion

        #region Члены - Статические
        //Максимальный размер файла журнала
        public static int maxLogSize = 204800;
        //Максимальное количество старых журналов
        public static int maxOldLogs = 10;
        #endregion
    }
}
