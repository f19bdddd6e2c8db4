using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Business operations on an organisation and the data it owns: OKVED codes, pollutants,
    /// wastes, specific indicators, production volumes, fuel sulphur and waste report objects.
    /// Create-or-update methods that return a string give the record id back to the caller.
    /// </summary>
    public interface IOrganizationLogic
    {
        /// <summary>
        /// Получить все организации
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        List<T> GetOrganizations<T>(Func<IQueryable<OrganizationEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить организацию
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="orgId">Код организации</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        T GetOrganization<T>(string orgId, Func<OrganizationEntity, T> projectionMethod);

        /// <summary>
        /// Добавить / редактировать организацию
        /// </summary>
        /// <param name="orgData"></param>
        void CreateOrUpdate(IOrganizationData orgData);

        /// <summary>
        /// Удалить организацию
        /// </summary>
        /// <param name="orgId">Код организации</param>
        void Delete(string orgId);

        /// <summary>
        /// Получить ОКВЭД организации
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="orgId">Код организации</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        List<T> GetOkveds<T>(string orgId, Func<IQueryable<OrgOkvedEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить выбросы / отходы и сбросы
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="orgId">Код организации</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        List<T> GetPollutionsOrWastes<T>(string orgId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>> projectionMethod);
        
        /// <summary>
        /// Получить выбросы
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="orgId">Код организации</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        List<T> GetOrgAeroPollutant<T>(string orgId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить сбросы
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="orgId">Код организации</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        List<T> GetOrgAquaPollutant<T>(string orgId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить отходы
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="orgId">Код организации</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        List<T> GetOrgWastePollutant<T>(string orgId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>> projectionMethod);
        
        /// <summary>
        /// Получить удельные показатели
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="orgId">Код организации</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        List<T> GetSpecificEmiss<T>(string orgId, Func<IQueryable<SpecificEmissEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить объёмы производства / проекцию объмов производства
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="id"></param>
        /// <param name="type">0:Объём / 1:Проекция объёма /</param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        List<T> GetProductionValue<T>(string id, byte type, Func<IQueryable<ProductionValueEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить содержание серы в топливе
        /// </summary>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="orgId"></param>
        /// <param name="projectionMethod">Метод для построения проекции (проецирование результата)</param>
        /// <returns></returns>
        List<T> GetFuelSulfur<T>(string orgId, Func<IQueryable<FuelSulfurEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Waste objects of the organisation used in the 2-TP waste report.
        /// </summary>
        List<T> GetObjWastes<T>(string orgId, Func<IQueryable<RptObjWasteEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Organisation pollutants bound to a single report waste object. The parameter name is
        /// spelled this way in the code.
        /// </summary>
        List<T> GetObjWasteOrgPols<T>(string rptObjWsateId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// A single waste pollutant of the organisation, shaped by the projection.
        /// </summary>
        T GetOrgWastePol<T>(string polId, Func<OrgPollutantEntity, T> projectionMethod);

        /// <summary>
        /// The waste type byte of a waste pollutant. Null means no type is set or the record does
        /// not exist.
        /// </summary>
        byte? GetOrgWastePollutantWSType(string polId);

        /// <summary>
        /// Добавление / редактирование ОКВЭД
        /// </summary>
        /// <param name="orgId">Код организации</param>
        /// <param name="okvedId">Код ОКВЭД</param>
        /// <returns></returns>
        void CreateOrUpdateOkved(string orgId, string okvedId, string okvedOldId, bool IsMain);

        /// <summary>
        /// Удаление ОКВЭД
        /// </summary>
        /// <param name="orgId">Код организации</param>
        /// <param name="okvedId">Код ОКВЭД</param>
        void DeleteOkved(string orgId, string okvedId);

        /// <summary>
        /// Добавление / редактирование загрязняющего вещества в атмосферный воздух
        /// </summary>
        /// <param name="orgId">Код организации</param>
        /// <param name="aeroPol">Объект класса с интерфейсом IPollutant, описывающий загрязняющее вещество</param>
        string CreateOrUpdateAeroOrgPollutant(string orgId, IPollutant aeroPol);

        /// <summary>
        /// Добавление / редактирование загрязняющего вещества в сточные воды
        /// </summary>
        /// <param name="orgId">Код организации</param>
        /// <param name="aquaPol">Объект класса с интерфейсом IPollutant, описывающий загрязняющее вещество</param>
        string CreateOrUpdateAquaOrgPollutant(string orgId, IPollutant aquaPol);

        /// <summary>
        /// Добавление / редактирование отхода
        /// </summary>
        /// <param name="orgId">Код организации</param>
        /// <param name="pol">Объект класса с интерфейсом IPollutant, описывающий загрязняющее вещество</param>
        string CreateOrUpdateWaste(string orgId, string polId, IPollutant pol);

        /// <summary>
        /// Добавление / редактирование удельного показателя
        /// </summary>
        /// <param name="id">код</param>
        /// <param name="orgId">Код организации</param>
        /// <param name="okvedId">Код ОКВЭД</param>
        /// <param name="poo">Значение</param>
        string CreateOrUpdateSpecificEmiss(string id, string orgId, string orgPold, string okvedId, Decimal? poo);

        /// <summary>
        /// Добавление / редактирование данных об объёмах производства
        /// </summary>
        /// <param name="oId">код</param>
        /// <param name="type">0-объём, 1-проекция</param>
        /// <param name="id"></param>
        /// <param name="okpdId">Код ОКПД</param>
        /// <param name="value">Объём</param>
        /// <returns></returns>
        string CreateOrUpdateProductionValue(string oId, byte type, string id, string okpdId, decimal? value, string UnitMeasureId, decimal? projValue, string ProjUMId);

        /// <summary>
        /// Добавление / редактирование данных содержания серы в топливе
        /// </summary>
        /// <param name="orgId">Код организации</param>
        /// <param name="fuelId">Код топлива</param>
        /// <param name="sulfur">Значение</param>
        /// <param name="heat">Значение</param>
        /// <param name="ware">Значение</param>
        string CreateOrUpdateFuelSulfur(string id, string orgId, string fuelId, Decimal? sulfur, Decimal? heat, Decimal? ware);

        /// <summary>
        /// Adds or edits a waste object of the 2-TP report.
        /// </summary>
        void CreateOrUpdateObjWaste(IRptObjWasteData data);

        /// <summary>
        /// Binds an organisation pollutant to a waste object. oldId identifies the link being
        /// replaced when an existing binding is edited.
        /// </summary>
        void CreateOrUpdateObjWasteOrgPol(string objWasteId, string orgPolId, string oldId);

        /// <summary>
        /// Удаление аэрополлютанта
        /// </summary>
        /// <param name="id">Код Id</param>
        void DeleteAeroPollutant(string id);

        /// <summary>
        /// Удаление загрязняющего вещества в сточные воды
        /// </summary>
        /// <param name="id">Код Id</param>
        void DeleteAquaPollutant(string id);

        /// <summary>
        /// Удалить отход
        /// </summary>
        /// <param name="polId">Код Id</param>
        void DeleteWaste(string polId);

        /// <summary>
        /// Удаление удельного показателя
        /// </summary>
        /// <param name="Id">Код Id</param>
        void DeleteSpecificEmiss(string Id);

        /// <summary>
        /// Удаление данных об объёмах производства
        /// </summary>
        /// <param name="Id">Код Id</param>
        void DeleteProductionValue(string Id);

        /// <summary>
        /// Удаление данных содержания серы в топливе
        /// </summary>
        /// <param name="Id">Код Id</param>
        void DeleteFuelSulfur(string Id);

        /// <summary>
        /// Удаление вида отхода нарпдном. отчете 2-тп (отходы)
        /// </summary>
        /// <param name="Id">Код Id</param>
        void DeleteObjWaste(string Id);
        
        /// <summary>
        /// Removes only the link between a waste object and an organisation pollutant. The id pair
        /// identifies the link.
        /// </summary>
        void DeleteObjWasteOrgPol(string objWasteId, string orgPolId);

        /// <summary>
        /// Builds one address string. isFactAddr chooses the factual address fields over the legal
        /// ones.
        /// </summary>
        string GetFullAddress(string orgId, bool isFactAddr);

        /// <summary>
        /// Проверяет организации на то, к какому масштабу на относится
        /// </summary>
        /// <param name="orgId">Код организации</param>
        /// <returns></returns>
        bool IsOrgScale(string orgId);

        /// <summary>
        /// Получает наиболее выгодную дату пересчета нормативов платежей в каждом из справочников (300, 344, 913)
        /// </summary>
        /// <param name="aeroPol344Id"></param>
        /// <param name="aeroPolId"></param>
        /// <param name="aeroPol913Id"></param>
        /// <returns></returns>
        IPollutant GetOrgPollutantAeroNormativeDate(string aeroPol344Id, string aeroPolId, string aeroPol913Id);

        /// <summary>
        /// Получает наиболее выгодную дату пересчета нормативов платежей в каждом из справочников (300, 344, 913)
        /// </summary>
        /// <param name="aquaPol344Id"></param>
        /// <param name="aquaPolId"></param>
        /// <param name="aquaPol913Id"></param>
        /// <returns></returns>
        IPollutant GetOrgPollutantAquaNormativeDate(string aquaPol344Id, string aquaPolId, string aquaPol913Id);

         /// <summary>
         /// Returns error text for a record. CheckType selects which check is run.
         /// </summary>
         string GetError(string Id, byte CheckType);
    }

    /// <summary>
    /// A pollutant described against several reference books at once. PolId, PolId2002, Pol344Id
    /// and Pol913Id refer to different books, so keep each one paired with its own code and name
    /// fields.
    /// </summary>
    public interface IPollutant
    {
        string Id { get; set; }

        /// <summary>
        /// 913
        /// </summary>
        string PolId { get; set; }

        /// <summary>
        /// 300
        /// </summary>
        string PolId2002 { get; set; }

        /// <summary>
        /// 344
        /// </summary>
        string Pol344Id { get; set; }

        /// <summary>
        /// The id from the 913 book. Note that PolId is also documented as 913.
        /// </summary>
        string Pol913Id { get; set; }

        int? PolCode { get; set; }

        string PolCodeStr { get; set; }

        string PolName { get; set; }

        string PolCode2002Str { get; set; }

        string PolName2002 { get; set; }

        /// <summary>
        /// Pdv, Vsv and NPdv are non-nullable decimals, so an unset value reads as 0 and cannot be
        /// told apart from a real zero.
        /// </summary>
        decimal Pdv { get; set; }

        decimal Vsv { get; set; }

        decimal NPdv { get; set; }

        int? PolCode344 { get; set; }

        string PolName344 { get; set; }

        /// <summary>
        /// The normative date returned by GetOrgPollutant*NormativeDate.
        /// </summary>
        DateTime? Date { get; set; }

        /// <summary>
        /// Класс опасности
        /// </summary>
        byte? Class { get; set; }
    }

    /// <summary>
    /// A row of a pollutant search list, joining the base entry with its 344 and 913 matches.
    /// </summary>
    public interface IPollutionFinder
    {
        string Id { get; set; }

        string Id344 { get; set; }

        string Id913 { get; set; }

        /// <summary>
        /// Code is non-nullable, while Code344 and Code913 may be null when no mapping exists.
        /// </summary>
        int Code { get; set; }

        string CodeStr { get; set; }

        string Name { get; set; }

        int? Code344 { get; set; }

        string Name344 { get; set; }

        int? Code913 { get; set; }

        string Name913 { get; set; }

        /// <summary>
        /// The date from which the mapping between books applies.
        /// </summary>
        DateTime? MapBeginDate { get; set; }

        /// <summary>
        /// Класс опасности
        /// </summary>
        byte? Class { get; set; }

        /// <summary>
        /// UI state: the row is selected by the user.
        /// </summary>
        bool IsChecked { get; set; }

        /// <summary>
        /// The pollutant is already attached to the organisation.
        /// </summary>
        bool IsExists { get; set; }
    }
}
