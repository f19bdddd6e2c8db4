using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// A receiving organization is stored per report through RptMSPWasteId. OrgId is a separate
    /// field.
    /// </summary>
    public interface IRptMSPTrOrgData
    {
        string Id { get; set; }
        string FName { get; set; }
        string Location { get; set; }
        string Inn { get; set; }
        string RptMSPWasteId { get; set; }
        string OrgId { get; set; }
        string DocId { get; set; }
        string OkatoId { get; set; }
    }

    /// <summary>
    /// The list is filtered by report id, so receiving organizations are kept per report.
    /// </summary>
    public interface IRptMSPTrOrgLogic
    {
        /// <summary>
        /// Список принимающих орг-ций
        /// </summary>
        List<T> GetRptMSPTrOrgs<T>(string RptMSPId, Func<IQueryable<RptMspTrOrgEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Создать или обновить
        /// </summary>
        /// <param name="trOrgData">Данные</param>                
        void CreateOrUpdate(IRptMSPTrOrgData trOrgData);

        /// <summary>
        /// Создать
        /// </summary>
        /// <param name="trOrgData">Данные</param>
        void Create(IRptMSPTrOrgData trOrgData);

        /// <summary>
        /// Обновить
        /// </summary>
        /// <param name="trOrgData">Данные</param>
        void Update(IRptMSPTrOrgData trOrgData);

        /// <summary>
        /// Удалить 
        /// </summary>
        /// <param name="trOrgId">Код</param>
        void Delete(string trOrgId);
    }
}
