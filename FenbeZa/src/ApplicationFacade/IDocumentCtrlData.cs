using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Contract for a permit or control document, with its validity dates, issuer and receiving
    /// organization.
    /// </summary>
    public interface IDocumentCtrlData
    {
         /// <summary>
         /// id
         /// </summary>
         string Id { get; set; }

        string IcType { get; set; }
         
         /// <summary>
         /// Номер
         /// </summary>
         string Number { get; set; }

         /// <summary>
         /// All validity dates are nullable; IsWrk on IDocumentCtrlLogic takes each one as a
         /// separate argument.
         /// </summary>
         DateTime? Date { get; set; }

         DateTime? BeginDate { get; set; }

         DateTime? EndDate { get; set; }

         /// <summary>
         /// Stored flag; IDocumentCtrlLogic.IsWrk works the same status out from the dates and a
         /// check date.
         /// </summary>
         bool IsWrk { get; set; }

         DateTime? ExtBDate { get; set; }

         DateTime? ExtEDate { get; set; }

        DateTime? StopDate { get; set; }
       
        string IssuedName { get; set; }

        /// <summary>
        /// ЮЛ которому принадлежит документ
        /// <para>ORGANIZATION_ID</para>
        /// </summary>
        string OrganizationId { get; set; }

        string RecOrgId { get; set; }

        /// <summary>
        /// Id of another document this one is linked to.
        /// </summary>
        string LnkDocId { get; set; }

        /// <summary>
        /// Бессрочно
        /// </summary>
        bool Permanent { get; set; }

        /// <summary>
        /// основание расчета платежа true - уже использовалось в расчетах
        /// </summary>
        bool IsReCalc { get; set; }

        /// <summary>
        /// актиируем ли документ в указанном расчете платежа.  null - не явл. cpId
        /// </summary>
        string CpId { get; set; }
    }
}
