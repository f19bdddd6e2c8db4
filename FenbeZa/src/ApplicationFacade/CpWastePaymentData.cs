/*
 * Carries the values of one waste payment line as a plain data object implementing
 * ICpWastePaymentData. It holds no logic: other code fills and reads its settable properties, and
 * it links to the organization, object and territory through string ids.
 */
using System;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public class CpWastePaymentData : ICpWastePaymentData
    {
        #region Реализации свойств по шаблону

        public String Id { get; set; }

        /// <summary>
        /// Int16 caps line numbers at 32767.
        /// </summary>
        public Int16 LineNum { get; set; }

        public Decimal CfPa { get; set; }

        public Decimal CfWf { get; set; }

        public String OrgSname { get; set; }

        public String ObjName { get; set; }

        public String RegnumWso { get; set; }

        public String LocAddr { get; set; }

        public Boolean IndZone { get; set; }

        public Boolean IndSpec { get; set; }

        /// <summary>
        /// This is a non-nullable byte, so an unset value reads as 0 and cannot be told apart from
        /// an explicit 0.
        /// </summary>
        public Byte FRof { get; set; }

        public String OrganizationId { get; set; }

        public String CpTotalOkatoId { get; set; }

        public String CObjectId { get; set; }

        public String CObjectTerrId { get; set; }

        public String ObjTerrName { get; set; }

        public String ObjTerrLocAddr { get; set; }

        public Decimal CfEsWs { get; set; }

        /// <summary>
        /// Unlike FRof and WspTko, this is nullable, so an unset category stays null instead of 0.
        /// </summary>
        public Byte? ObjCategory { get; set; }

        public String ObjCode { get; set; }

        /// <summary>
        /// Включение объекта в список ГРОРО
        /// </summary>
        public Boolean InGroro { get; set; }

        /// <summary>
        /// Объект лишен воздействия
        /// </summary>
        public Boolean NoEffect { get; set; }

        /// <summary>
        /// Причина лишения
        /// </summary>
        public String ResNoEffect { get; set; }

        /// <summary>
        /// Метод захоронения ТБО
        /// </summary>
        public Byte WspTko { get; set; }

        /// <summary>
        /// Ссылка на исходные данные отчета - Отходы
        /// </summary>
        public String RptMspWasteId { get; set; }

        #endregion
    }
}
