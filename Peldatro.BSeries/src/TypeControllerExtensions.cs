namespace Peldatro.BSeries
{
    /// <summary>
    /// Расширения типа контроллера.
    /// </summary>
    public static class TypeControllerExtensions
    {
        /// <summary>
        /// Поддерживает ли контроллер одновременное замыкание выходных контактов.
        /// </summary>
        public static bool SupportsSimultaneousClosure(this TypeController type)
        {
            return type.In(TypeController.ThreeChannelNC311P);
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Возвращает количество выводных контактов для типа контроллера.
        /// </summary>
        public static int GetNumberOfOutputContacts(this TypeController typeController)
        {
            int count = 0;
            switch (typeController)
            {
                case TypeController.OneChannel:
                case TypeController.SingleChannelNC:
                    count = 1;
                    break;
                case TypeController.ThreeChannel:
                case TypeController.ThreeChannelNC311P:
                    count = 3;
                    break;
            }
            return count;
        }
    }
}
