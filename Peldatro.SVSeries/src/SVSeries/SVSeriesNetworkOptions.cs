namespace Peldatro.SVSeries
{
    using VideoSource;

    /// <summary>
    /// Параметры сетевых настроек для семейства SV.
    /// </summary>
    public class SVSeriesNetworkOptions : NetworkOptions
    {
        #region SVSeriesNetworkOptions

        #region Constructor

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SVSeriesNetworkOptions"/>.
        /// </summary>
        public SVSeriesNetworkOptions()
        {
        }

        #endregion Constructor

        #endregion
    }
}
