/*
 * Checks a calculation before submission or closing. GetCpWarning returns warning text about the
 * reporting agency and vehicle emissions, or an empty string. CheckCloseCalcPayment collects
 * organization errors, objects without a code, OKATO mismatches, waste facts lacking an FKKO code
 * and empty totals. The mismatches it checks lie between the totals, the agency and the objects in
 * air, water and waste rows, and it returns everything as one text or null. Both methods open
 * their own MainContext with change detection off and only read from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using DalsaZo;
using FenbeZa.BusinessLayer.BusinessLogic;
using FenbeZa.BusinessLayer.ApplicationFacade;
using BelteVo;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public partial class CalculateLogic
    {
        //Проверка отчета на соответствие условиям сдачи через портал
        public string GetCpWarning(string cpId, bool CheckVehiclesEmissOnly)
        {
            string result = string.Empty;

            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                CalcPaymentEntity calcPayment = context.CalcPayments.Find(cpId);

                // This check is skipped when only vehicle emissions are checked; a Code with no
                // value from GetRPNAgency counts as an inactive agency.
                if (!CheckVehiclesEmissOnly)
                {
                    //проверка на действующий орган РПН
                    //(разрешена передача через портал для не действующих органов если только пересчет из выбросов передвижный объектов)
                    if (!TheBusinessLayer.GeneralLogic.GetRPNAgency(calcPayment.RPN.Id, t => t.Code).HasValue)
                    {
                        result += "Указанный орган Росприроднадзора не действует!" + Environment.NewLine +
                        "Для передачи отчета через портал приема отчетности выберите действующий орган Росприроднадзора.";

                    }
                }

                //Проверка на пересчет из выбросов передвижных объектов
                //письмо Минприроды от 23.07.2015 № 02-12-44/17039
                if (calcPayment.RptYear >= 2015)
                {
                    // With the flag set, the notice is added without querying; otherwise it needs
                    // at least one vehicle emission row under any totals row of this payment.
                    // Reports before 2015 never get it.
                    if (CheckVehiclesEmissOnly || context.CpVehiclesEmisses.Where(t => t.CpTotalOkato.CalcPayment.Id == cpId).Any())
                    {
                        // Example: an inactive agency and a 2016 report with vehicle rows give
                        // both messages, separated by one blank line.
                        if (!String.IsNullOrEmpty(result))
                        {
                            result += Environment.NewLine + Environment.NewLine;
                        }

                        result += "В соответствии с письмом Минприроды от 23.07.2015 № 02-12-44/17039" +
                             " плата за выбросы в атмосферный воздух передвижными объектами не взимается.";
                    }
                }

                // An empty string, not null, means there are no warnings.
                return result;
            }
        }

        /// <summary>
        /// Returns null when every check passes, otherwise the combined text. Its sections come in
        /// this order: organization errors, objects without a code, missing totals, OKATO
        /// mismatches, missing FKKO codes, empty totals.
        /// </summary>
        public string CheckCloseCalcPayment(string calcPaymentId, string rpnId)
        {
            string errorRegObj = string.Empty;
            string errorOkato = string.Empty;
            string errorOkatoInCp = string.Empty;

            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;

                var rpnAgency = context.RPNAgencys.Find(rpnId);
                // Title OKATOs are the agency's top-level entries (ParentId null), excluding the
                // one with Id "0". An agency with none ends the check with an exception instead of
                // returning text.
                var listTitleOkato = rpnAgency.Okatos.Where(o => o.ParentId == null && o.Id != "0").Distinct().Select(o => o.Id).ToList();
                if (!listTitleOkato.Any())
                {
                    throw new Exception("По Органу Росприроднадзора из титула отчета не найдено субъектов РФ. Контроль при закрытии отменен.");
                }
                
                List<string> listHierachy;
                var listCpOkatoSmallNames = new List<string>();

                List<CpTotalOkatoEntity> listOkatoInCp =
                    context.CpTotalOkatos.Where(o => o.CalcPaymentId == calcPaymentId).ToList();
                var cp = context.CalcPayments.Find(calcPaymentId);
                // Kind 3 pollutants of the organization are loaded once and then searched in
                // memory for every waste fact.
                var listOrgPollutant = context.OrgPollutants.Where(t => t.Kind == 3 && t.OrganizationId == cp.OrganizationId).ToList();
                //objects without code
                foreach (var cObjEnt in context.CObjects.Where(t => t.OrganizationId == cp.OrganizationId && t.Type == 1 && t.Code == null && t.NotRegObj != true))
                {
                    // Objects of type 1 with no code, and with NotRegObj null or false, are listed
                    // one per line.
                    errorRegObj += Environment.NewLine + String.Format("Наименование объекта: {0} Местонахождение: {1}", cObjEnt.Name, cObjEnt.Location);
                }

                foreach (var cpTotalOkato in listOkatoInCp)
                {
                    // A totals row passes if any Id in its OKATO hierarchy is one of the title
                    // OKATOs. For example, a lower-level OKATO whose hierarchy includes a listed
                    // top-level Id passes; one whose hierarchy reaches no listed Id is reported.
                    listHierachy = TheBusinessLayer.GeneralLogic.GetOkatosHierachyNameById(cpTotalOkato.OkatoId);
                    if (!listHierachy.Intersect(listTitleOkato).Any())
                    {
                        errorOkato += Environment.NewLine + "ОКАТО: " + cpTotalOkato.Okato.Code + " - " + cpTotalOkato.Okato.Name;
                    }

                    //Air
                    foreach (var cpStatObjEmiss in context.CpStatObjEmisses.Where(t => t.CpTotalOkato.Id == cpTotalOkato.Id).ToList())
                    {
                        if (cpStatObjEmiss.CObject != null)
                        {
                            // Air, water and waste rows are checked the other way round: the
                            // object's OKATO hierarchy must contain the totals row's OKATO, so an
                            // object located outside that total's territory is reported. Rows
                            // without an object are not checked.
                            listHierachy = TheBusinessLayer.GeneralLogic.GetOkatosHierachyNameById(cpStatObjEmiss.CObject.OkatoId);
                            if (!listHierachy.Contains(cpTotalOkato.OkatoId))
                            {
                                errorOkatoInCp += Environment.NewLine + String.Format("Воздух ОКАТО: {0} Наименование объекта: {1} Местонахождение: {2}",
                                cpStatObjEmiss.CpTotalOkato.Okato.Code, cpStatObjEmiss.CObject.Name, cpStatObjEmiss.CObject.Location);
                            }
                        }
                    }
                    //Water
                    foreach (var cpWaterPayment in context.CpWaterPayments.Where(t => t.CpTotalOkato.Id == cpTotalOkato.Id).ToList())
                    {
                        if (cpWaterPayment.CObject != null)
                        {
                            listHierachy = TheBusinessLayer.GeneralLogic.GetOkatosHierachyNameById(cpWaterPayment.CObject.OkatoId);
                            if (!listHierachy.Contains(cpTotalOkato.OkatoId))
                            {
                                errorOkatoInCp += Environment.NewLine + String.Format("Вода ОКАТО: {0} Наименование объекта: {1} Местонахождение: {2}",
                                cpWaterPayment.CpTotalOkato.Okato.Code, cpWaterPayment.CObject.Name, cpWaterPayment.CObject.Location);
                            }
                        }
                    }
                    //Waste
                    foreach (var cpWastePayment in context.CpWastePayments.Where(t => t.CpTotalOkato.Id == cpTotalOkato.Id).ToList())
                    {
                        if (cpWastePayment.CObject != null)
                        {
                            listHierachy = TheBusinessLayer.GeneralLogic.GetOkatosHierachyNameById(cpWastePayment.CObject.OkatoId);
                            if (!listHierachy.Contains(cpTotalOkato.OkatoId))
                            {
                                errorOkatoInCp += Environment.NewLine + String.Format("Отходы ОКАТО: {0} Наименование объекта: {1} Местонахождение: {2}",
                                cpWastePayment.CpTotalOkato.Okato.Code, cpWastePayment.CObject.Name, cpWastePayment.CObject.Location);
                            }
                        }
                        //waste facts
                        bool isFkko2002 = CommonHelper.IsFKKO2002(cp.RptYear, cp.RptPeriod);
                        foreach (var cpWasteFactEnt in cpWastePayment.CpWasteFacts)
                        {
                            // Which classification field must be filled depends on IsFKKO2002 for
                            // the report year and period, and the reported name comes from the
                            // matching name field. Repeated names are removed only when printed.
                            if (isFkko2002
                                ? listOrgPollutant.Find(t => t.Id == cpWasteFactEnt.OrgPollutant.Id).Waste2002 == null
                                : listOrgPollutant.Find(t => t.Id == cpWasteFactEnt.OrgPollutant.Id).Waste == null)
                            {
                                listCpOkatoSmallNames.Add(isFkko2002 ? cpWasteFactEnt.OrgPollutant.FKKO2002Name : cpWasteFactEnt.OrgPollutant.NoneFKKOName);
                            }
                        }
                    }
                }

                // Organization errors from GetError start the text; each later section is preceded
                // by a blank line only when text already exists.
                var errors = TheBusinessLayer.OrganizationLogic.GetError(cp.Organization.Id, 0);
                if (!String.IsNullOrEmpty(errorRegObj))
                {
                    if (!String.IsNullOrEmpty(errors))
                    {
                        errors += Environment.NewLine + Environment.NewLine;
                    }
                    errors += "Не указан код объекта или не подтверждено что объект не включен в реестр НВОС Росприроднадзора:"
                     + errorRegObj;
                }
                if (listOkatoInCp.Count == 0)
                {
                    // This message always gets a single leading line break, even when errors is
                    // still empty.
                    errors += Environment.NewLine + "Расчет не содержит итогов по ОКАТО.";
                }
                if (!String.IsNullOrEmpty(errorOkatoInCp) || !String.IsNullOrEmpty(errorOkato))
                {
                    if (!String.IsNullOrEmpty(errors))
                    {
                        errors += Environment.NewLine + Environment.NewLine;
                    }
                    // One heading covers both OKATO lists; each entry in them starts with its own
                    // line break.
                    errors += "Несоответствия по ОКАТО в введенных расчетных данных:\n";
                }

                if (!String.IsNullOrEmpty(errorOkato))
                {
                    // Title-mismatch entries are introduced with the agency's short name.
                    errors += "не соответствуют '" + rpnAgency.SName + "', указанному в титуле расчета" + errorOkato;
                }
                if (!String.IsNullOrEmpty(errorOkatoInCp))
                {
                    errors += "из \"Объекты контроля/производственная территория\"" + errorOkatoInCp;
                }

                if (listCpOkatoSmallNames.Count > 0)
                {
                    if (!String.IsNullOrEmpty(errors))
                    {
                        errors += Environment.NewLine + Environment.NewLine;
                    }
                    errors += "Не указаны коды ФККО для следующих отходов:" + Environment.NewLine;
                    foreach (string sn in listCpOkatoSmallNames.Distinct())
                    {
                        errors += "  " + sn + Environment.NewLine;
                    }
                    errors += "Если отход не имеет утвержденного кода ФККО, то необходимо выбрать ближайшую группу (с кодом оканчивающимся на 0) из классификатора.";
                }

                // A totals row with no air, vehicle, water or waste rows counts as empty; one such
                // row is enough to add the message.
                if (listOkatoInCp.Any(t => t.CpStatObjEmisses.Count == 0 && t.CpVehiclesEmisses.Count == 0 && t.CpWaterPayments.Count == 0 && t.CpWastePayments.Count == 0))
                {
                    if (!String.IsNullOrEmpty(errors))
                    {
                        errors += Environment.NewLine + Environment.NewLine;
                    }
                    errors += "Расчет содержит итоги по ОКАТО без расчетов.";
                }

                // Null, not an empty string, means no errors were found.
                return !String.IsNullOrEmpty(errors) ? errors : null;
            }
        }
    }
}
