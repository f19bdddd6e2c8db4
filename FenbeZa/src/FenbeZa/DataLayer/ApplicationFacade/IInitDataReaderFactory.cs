
namespace FenbeZa.DataLayer.ApplicationFacade
{
    /// <summary>
    /// Фабрика считывателей XML-файлов со справочными данными
    /// </summary>
    public interface IInitDataReaderFactory
    {
        /// <summary>
        /// Возвращает reader для считывания ОКАТО из файла
        /// </summary>
        IInitDataReader ReaderForOkatos();

        /// <summary>
        /// Возвращает reader для считывания ОКВЭД из файла
        /// </summary>
        IInitDataReader ReaderForOkveds();

        /// <summary>
        /// Возвращает reader для считывания типов нс/вэ из файла
        /// </summary>
        IInitDataReader ReaderForEntypes();

        /// <summary>
        /// Возвращает reader для считывания единиц измерения из файла
        /// </summary>
        IInitDataReader ReaderForUnitMeasures();

        /// <summary>
        /// Возвращает reader для считывания КБК из файла
        /// </summary>
        IInitDataReader ReaderForBudgetClassCodes();

        /// <summary>
        /// Возвращает reader для считывания экономических районов из файла
        /// </summary>
        IInitDataReader ReaderForEconomicRegions();

        /// <summary>
        /// Возвращает reader для считывания коэфф. экономических районов из файла
        /// </summary>
        IInitDataReader ReaderForEconomicRegionCoeffs();

        /// <summary>
        /// Возвращает reader для считывания ОИВ из файла
        /// </summary>
        IInitDataReader ReaderForRPNAgencys();

        /// <summary>
        /// Возвращает reader для считывания кодов ATE из файла
        /// </summary>
        IInitDataReader ReaderForRPN_ATE();

        /// <summary>
        /// Возвращает reader для считывания справочника ИТ из файла
        /// </summary>
        IInitDataReader ReaderForFuels();

        /// <summary>
        /// Возвращает reader для считывания значений платы за ИТ из файла
        /// </summary>
        IInitDataReader ReaderForFuelPays();

        /// <summary>
        /// Возвращает reader для считывания справочника ЗВ для выбросов (старая версия) из файла
        /// </summary>
        IInitDataReader ReaderForAeroPollutions344();

        /// <summary>
        /// Возвращает reader для считывания справочника ЗВ для выбросов из файла
        /// </summary>
        IInitDataReader ReaderForAeroPollutions();

        /// <summary>
        /// Возвращает reader для считывания справочника соотвествия ЗВ для выбросов из файла
        /// </summary>
        IInitDataReader ReaderForAero344Maps();

        /// <summary>
        /// Возвращает reader для считывания значений платы за выбросы из файла
        /// </summary>
        IInitDataReader ReaderForAeroPays();

        /// <summary>
        /// Возвращает reader для считывания справочника ЗВ для сбросов из файла
        /// </summary>
        IInitDataReader ReaderForAquaPollutions();

        /// <summary>
        /// Возвращает reader для считывания справочника ЗВ для сбросов (старая версия) из файла
        /// </summary>
        IInitDataReader ReaderForAquaPollutions344();

        /// <summary>
        /// Возвращает reader для считывания справочника соотвествия ЗВ для сбросов из файла
        /// </summary>
        IInitDataReader ReaderForAqua344Maps();

        /// <summary>
        /// Возвращает reader для считывания значений платы за сбросы из файла
        /// </summary>
        IInitDataReader ReaderForAquaPays();

        /// <summary>
        /// Возвращает reader для считывания справочника отходов из файла
        /// </summary>
        IInitDataReader ReaderForWastes();

        /// <summary>
        /// Возвращает reader для считывания справочника соотв. реконвертации отходов из файла
        /// </summary>
        IInitDataReader ReaderForWasteConvs();

        /// <summary>
        /// Возвращает reader для считывания значений платы за отходы из файла
        /// </summary>
        IInitDataReader ReaderForWastePays();

        /// <summary>
        /// Возвращает reader для считывания справочника бассейновых округов из файла
        /// </summary>
        IInitDataReader ReaderForWaterSheds();

        /// <summary>
        /// Возвращает reader для считывания справочника коэфф. бассейновых округов из файла
        /// </summary>
        IInitDataReader ReaderForWaterShedCoeffs();

        /// <summary>
        /// Возвращает reader для считывания значений платы (ставки) из файла
        /// </summary>
        IInitDataReader ReaderForPayCoeffs();

        /// <summary>
        /// Возвращает reader для считывания значений коэффициентов платы из файла
        /// </summary>
        IInitDataReader ReaderForPayCoeffValues();

        /// <summary>
        /// Возвращает reader для считывания справочника типов ИЗА из файла
        /// </summary>
        IInitDataReader ReaderForIcTypes();

        /// <summary>
        /// Возвращает reader для считывания справочника типов ОРО из файла
        /// </summary>
        IInitDataReader ReaderForOROTypes();

        /// <summary>
        /// Возвращает reader для считывания справочника кодов субъектов РФ из файла
        /// </summary>
        IInitDataReader ReaderForSubjectCodes();

        /// <summary>
        /// Возвращает reader для считывания справочника ОКОПФ из файла
        /// </summary>
        IInitDataReader ReaderForOkopfs();

        /// <summary>
        /// Возвращает reader для считывания справочника оборудования ГОУ ЗВ из файла
        /// </summary>
        IInitDataReader ReaderForGasCleans();

        /// <summary>
        /// Возвращает reader для считывания справочника ОКПД из файла
        /// </summary>
        IInitDataReader ReaderForOkpd();

        /// <summary>
        /// Возвращает reader для считывания справочника ТНВЭ из файла
        /// </summary>
        IInitDataReader ReaderForTnvdBase();

        /// <summary>
        /// Возвращает reader для считывания корректировок справочника ТНВЭ из файла
        /// </summary>
        IInitDataReader ReaderForTnvd();

        /// <summary>
        /// Возвращает reader для справочника ТБО
        /// </summary>
        IInitDataReader ReaderForUtil();

        /// <summary>
        /// Возвращает reader для справочника ставок платы
        /// </summary>
        IInitDataReader ReaderForRateEnvCharge();

        /// <summary>
        /// Возвращает reader для справочника групп ТНВЭ-упаковки
        /// </summary>
        IInitDataReader ReaderForGrpGoodsPack();

        /// <summary>
        /// Возвращает reader для справочника соотвествия ТНВЭ-ОКПД
        /// </summary>
        IInitDataReader ReaderForGrpOkpdTnvdMap();

        /// <summary>
        /// Возвращает reader для справочника материалов упаковок
        /// </summary>
        IInitDataReader ReaderForPackMaterial();

        /// <summary>
        /// Возвращает reader для справочника классификационных критериев объектов
        /// </summary>
        IInitDataReader ReaderForObjCatClassifCriteria();

		/// <summary>
		/// Возвращает reader для справочника целей использования водных ресурсов.
		/// </summary>
		IInitDataReader ReaderForWaterPurpose();

        /// <summary>
        /// Возвращает reader для справочника пользовательских видов использования водных ресурсов.
        /// </summary>
        IInitDataReader ReaderForWaterSpecies();

		/// <summary>
		/// Возвращает reader для справочника морей и морских районов.
		/// </summary>
		IInitDataReader ReaderForSeas();

        /// <summary>
        /// Возвращает устаревший reader для справочника КФ, использовался для работы с КФ до ВС2016
        /// </summary>
        IInitDataReader ReaderForCfWs2016();
    }
}
