namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow {
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Validation;
    using System.Linq;
    using CaltaVia;
    using FenbeZa.BusinessLayer.ApplicationFacade;

    /// <summary>
    ///   Класс для работы со сводкой расчёта платы за НВОС.
    /// </summary>
    public class CpWastePaymentLogic : ICpWastePaymentLogic {
        /// <summary>
        ///   Выбирает и проецирует данные по статье сводки расчётов платы за НВОС.
        /// </summary>
        /// <param name = "cpId">Идентификатор статьи сводки расчётов.</param>
        /// <param name = "projectionMethod">Метод проецирования.</param>
        /// <typeparam name = "T">Тип проекции.</typeparam>
        /// <returns>Результат работы метода проецирования.</returns>
        public T GetCpWastePayment<T>(string cpId, Func<CpWastePaymentEntity, T> projectionMethod) {
            using (MainContext context = new MainContext()) {
                // Change tracking is switched off because the context is read-only and disposed at
                // once; the projection runs on the found entity, which may be null if the id is
                // unknown.
                context.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(context.CpWastePayments.Find(cpId));
            }
        }

        /// <summary>
        ///   Выбирает и проецирует данные по статям сводки расчётов платы за НВОС.
        /// </summary>
        /// <param name = "projectionMethod">Метод проецирования.</param>
        /// <typeparam name = "T">Тип проекции.</typeparam>
        /// <returns>Список результатов работы метода проецирования.</returns>
        public List<T> GetCpWastePayments<T>(Func<IQueryable<CpWastePaymentEntity>, IQueryable<T>> projectionMethod) {
            using (MainContext context = new MainContext()) {
                context.Configuration.AutoDetectChangesEnabled = false;
                // Ordering by LineNum happens before the projection, so the projection receives an
                // ordered query. The query runs inside the using block through ToList, so lazy
                // loads in the projection still have a live context.
                return projectionMethod(context.CpWastePayments.OrderBy(cp => cp.LineNum)).ToList();
            }
        }

        /// <summary>
        ///   Выбирает и проецирует данные по статям сводки расчётов платы за НВОС
        ///   для указанной сводки в зависимости от типа.
        /// </summary>
        /// <param name = "cpTotalOkatoId">Идентификтор ОКАТО сводки.</param>
        /// <param name = "type">Тип ОКАТО сводки.</param>
        /// <param name = "projectionMethod">Метод проецирования.</param>
        /// <typeparam name = "T">Тип проекции.</typeparam>
        /// <returns>Список результатов работы метода проецирования.</returns>
        public List<T> GetCpWastePaymentsByOkato<T>(string cpTotalOkatoId, byte type, Func<IQueryable<CpWastePaymentEntity>, IQueryable<T>> projectionMethod) {
            using (MainContext context = new MainContext()) {
                context.Configuration.AutoDetectChangesEnabled = false;
                // Items are filtered both by the parent summary and by WspTko, so the same summary
                // yields separate lists per type.
                return projectionMethod(context.CpWastePayments.Where(t => t.CpTotalOkato.Id == cpTotalOkatoId && t.WspTko == type).OrderBy(t => t.LineNum)).ToList();
            }
        }

        /// <summary>
        ///   Выбирает и проецирует данные по документам статьи сводки расчётов платы за НВОС.
        /// </summary>
        /// <param name = "id">Идентификатор статьи сводки.</param>
        /// <param name = "projectionMethod">Метод проецирования.</param>
        /// <typeparam name = "T">Тип проекции.</typeparam>
        /// <returns>Список результатов работы метода проецирования.</returns>
        public List<T> GetDocs<T>(string id, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod) {
            using (MainContext context = new MainContext()) {
                context.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(context.Docs.Where(t => t.CpWastePayments.Any(t1 => t1.Id == id))).ToList();
            }
        }

        /// <summary>
        ///   Изменяет список лицензий статьи сводки расчётов платы за НВОС.
        /// </summary>
        /// <param name = "id">Идентификатор статьи сводки.</param>
        /// <param name = "year">Год.</param>
        /// <param name = "period">Период.</param>
        public void UpdateLics(string id, short year, byte period) {
            using (MainContext context = new MainContext()) {
                var cpWastePayment = context.CpWastePayments.Find(id);
                // Existing links are cleared first so the list is rebuilt from scratch; a licence
                // that no longer intersects the period is dropped. Find returns null for an
                // unknown id, and this line then throws.
                cpWastePayment.Lics.Clear();
                var calcPeriod = new BelteVo.CalcPeriod(year, period);
                // Only documents of the organisation that owns the parent calculation and whose
                // IcType is "20170" are candidates. Lics is modified on a tracked entity, so
                // change detection stays on here, unlike in the read methods.
                foreach (var doc in context.Docs.Where(t => t.OrganizationId == cpWastePayment.CpTotalOkato.CalcPayment.OrganizationId && t.IcType == "20170")) {
                    DateTime docBDate = doc.BeginDate ?? DateTime.MinValue;
                    // A permanent document never ends, whatever EndDate holds; a missing begin or
                    // end date widens the range to MinValue or MaxValue, so a document with no
                    // dates intersects every period.
                    DateTime docEDate = !doc.Permanent ? (doc.EndDate ?? DateTime.MaxValue) : DateTime.MaxValue;
                    if (Common.IsPeriodsIntersect(docBDate, docEDate, calcPeriod.Begin, calcPeriod.End))
                        cpWastePayment.Lics.Add(doc);
                }
                // Clearing and re-adding happen in one SaveChanges, so the link table is never
                // left half rebuilt by this method.
                context.SaveChanges();
            }
        }

        /// <summary>
        ///   Проверяет, существует ли статья сводки расчётов платы за НВОС
        ///   для указанной сводки.
        /// </summary>
        /// <param name = "cpTotalOkatoId">Идентификтор ОКАТО сводки.</param>
        /// <returns>Признак.</returns>
        public bool IsExist(string cpTotalOkatoId) {
            using (MainContext context = new MainContext()) {
                context.Configuration.AutoDetectChangesEnabled = false;
                return context.CpWastePayments.Any(t => t.CpTotalOkato.Id == cpTotalOkatoId);
            }
        }

        /// <summary>
        ///   Создаёт или обновляет информацию о статье сводки расчётов
        ///   платы за НВОС.
        /// </summary>
        /// <param name = "cpData">Информация о статье сводки расчётов платы за НВОС.</param>
        public void CreateOrUpdate(ICpWastePaymentData cpData) {
            try {
                // An empty or null Id means the item was never saved, so a new one is created; any
                // other Id must already exist.
                if (string.IsNullOrEmpty(cpData.Id))
                    Create(cpData);
                else
                    Update(cpData);
            } catch (DbEntityValidationException e) { //Вывод ошибки проверки значений свойств
                // Only the first message of the first failed entity is passed on; if there is no
                // validation error at all, First throws InvalidOperationException instead of
                // rethrowing.
                throw new DbEntityValidationException(e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message, e.InnerException);
            } catch (DbUpdateException e) { //Ошибка при сохранении данных в базе данных
                throw new DbUpdateException(e.Message, e.InnerException);
            } catch (Exception e) { //Любая другая ошибка
                // Rethrowing as a plain Exception loses the original exception type and stack;
                // only the message and its inner exception remain.
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        ///   Создаёт новую статью сводки расчётов платы за НВОС.
        /// </summary>
        /// <param name = "cpData">Информация о статье сводки расчётов платы за НВОС.</param>
        public void Create(ICpWastePaymentData cpData) {
            using (MainContext context = new MainContext()) {
                // The key is generated on the client before insert, so the Id is known without a
                // database round trip and is copied back to cpData after saving.
                var cpEntity = new CpWastePaymentEntity { Id = Common.NewGuid() };
                FillFields(cpData, ref cpEntity);
                context.CpWastePayments.Add(cpEntity);
                context.SaveChanges();
                // The caller's data object receives the new key, so a later CreateOrUpdate call
                // with the same object updates instead of inserting again.
                cpData.Id = cpEntity.Id;
            }
        }

        /// <summary>
        ///   Обновляет информацию о статье сводки расчётов платы за НВОС.
        /// </summary>
        /// <param name = "cpData">Информация о статье сводки расчётов платы за НВОС.</param>
        public void Update(ICpWastePaymentData cpData) {
            using (MainContext context = new MainContext()) {
                var cpEntity = context.CpWastePayments.Find(cpData.Id);
                FillFields(cpData, ref cpEntity);
                context.SaveChanges();
            }
        }

        /// <summary>
        ///   Удаляет статью сводки расчётов платы за НВОС.
        /// </summary>
        /// <param name = "cpId">Идентификатор статьи сводки расчётов.</param>
        public void Delete(string cpId) {
            try {
                using (MainContext context = new MainContext()) {
                    var cpEntity = context.CpWastePayments.Find(cpId);
                    context.CpWastePayments.Remove(cpEntity);
                    context.SaveChanges();
                }
            } catch (DbUpdateException e) {
                // The message two levels down usually holds the database error, such as a foreign
                // key conflict; if either level is missing, the outer message is used.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
            }
        }

        /// <summary>
        ///   Возвращает номер следующей строки в сводке расчётов платы
        ///   за НВОС для указанного ОКАТО сводки.
        /// </summary>
        /// <param name = "cpTotalOkatoId">Идентификатор ОКАТО сводки.</param>
        /// <returns>Номер.</returns>
        public short GetNextLineNumberInCpWastePayment(string cpTotalOkatoId) {
            using (MainContext context = new MainContext()) {
                context.Configuration.AutoDetectChangesEnabled = false;
                var query = context.CpWastePayments.Where(t => t.CpTotalOkatoId == cpTotalOkatoId);
                // Numbering starts at 1 for an empty summary; otherwise it is the maximum plus 1,
                // so gaps left by deletions are not reused. Example: existing lines 1, 2, 5 give
                // 6. Two concurrent callers can receive the same number, and a value above 32767
                // overflows the short cast.
                return (short)(query.Any() ? query.Max(t => t.LineNum) + 1 : 1);
            }
        }

        /// <summary>
        ///   Заполняет поля для указанной сущности статьи сводки расчётов
        ///   платы за НВОС.
        /// </summary>
        /// <param name = "cpData">Данные о статье сводки расчётов платы за НВОС.</param>
        /// <param name = "cpEntity">Сущность статьи сводки расчётов платы за НВОС.</param>
        private void FillFields(ICpWastePaymentData cpData, ref CpWastePaymentEntity cpEntity) {
            cpEntity.CObjectId = cpData.CObjectId;
            cpEntity.CObjectTerrId = cpData.CObjectTerrId;
            cpEntity.ObjTerrLocAddr = cpData.ObjTerrLocAddr;
            cpEntity.ObjTerrName = cpData.ObjTerrName;
            cpEntity.CpTotalOkatoId = cpData.CpTotalOkatoId;
            cpEntity.LineNum = cpData.LineNum;
            cpEntity.LocAddr = cpData.LocAddr;
            cpEntity.CfPa = cpData.CfPa;
            cpEntity.CfWf = cpData.CfWf;
            cpEntity.OrganizationId = cpData.OrganizationId;
            cpEntity.OrgSname = cpData.OrgSname;
            cpEntity.ObjName = cpData.ObjName;
            cpEntity.RegnumWso = cpData.RegnumWso;
            cpEntity.IndSpec = cpData.IndSpec;
            cpEntity.IndZone = cpData.IndZone;
            cpEntity.FRof = cpData.FRof;
            cpEntity.InGroro = cpData.InGroro;
            cpEntity.NoEffect = cpData.NoEffect;
            cpEntity.ResNoEffect = cpData.ResNoEffect;
            cpEntity.WspTko = cpData.WspTko;
            cpEntity.RptMspWasteId = cpData.RptMspWasteId;
        }

        /// <summary>
        ///   Возвращает адрес размещения ОНВ/ТКО для статьи платы за НВОС.
        /// </summary>
        /// <param name = "wastePaymentId">Идентификатор статьи платы за НВОС.</param>
        /// <returns>Значение свойства.</returns>
        public string GetLocAddress(string wastePaymentId) {
            using (MainContext context = new MainContext()) {
                context.Configuration.AutoDetectChangesEnabled = false;
                CpWastePaymentEntity cpWastePayment = context.CpWastePayments.Find(wastePaymentId);
                // Order of precedence: object location, then territory object location, then the
                // full address of the item's own organisation, falling back to the organisation of
                // the parent calculation.
                return
                    cpWastePayment.CObject != null ? cpWastePayment.CObject.Location :
                    cpWastePayment.CObjectTerr != null ? cpWastePayment.CObjectTerr.Location :
                    TheBusinessLayer.OrganizationLogic.GetFullAddress(cpWastePayment.Organization != null ? cpWastePayment.Organization.Id : cpWastePayment.CpTotalOkato.CalcPayment.Organization.Id, true);
            }
        }

        /// <summary>
        ///   Загружает статью платы за НВОС в сущность расчётов.
        /// </summary>
        /// <param name = "id">Идентификтор статьи.</param>
        /// <param name = "loadObj">true - загружать сведения об объектах.</param>
        public void CLLoadCalc(string id, bool loadObj) {
            BelteVo.IMainCalc calc = Common.CLMain.GetMainCalc();
            using (MainContext context = new MainContext()) {
                context.Configuration.AutoDetectChangesEnabled = false;
                CpWastePaymentEntity entity = context.CpWastePayments.Find(id);
                BelteVo.ITotalOkato totalOkato = calc.GetTotalOkatoById(entity.CpTotalOkatoId);
                // An existing engine record is looked up only when the summary has any object
                // types; otherwise a new one is created below.
                BelteVo.IObjTypeWaste objTypeWaste = totalOkato.GetObjTypeCount() > 0 ? totalOkato.GetObjTypeWasteById(id) : null;

                // Identity fields are set only when the record is created, while the coefficients
                // below are refreshed on every load.
                if (objTypeWaste == null) {
                    objTypeWaste = totalOkato.AddNewObjTypeWaste();
                    objTypeWaste.OBT_ID = id;
                    objTypeWaste.MC_ID = entity.CpTotalOkato.CalcPaymentId;
                    objTypeWaste.WSP_TKO = entity.WspTko;
                }

                objTypeWaste.CF_PA = Convert.ToDouble(entity.CfPa);
                objTypeWaste.CF_WF = Convert.ToDouble(entity.CfWf);
                objTypeWaste.IND_SPEC = entity.IndSpec;
                objTypeWaste.IND_ZONE = entity.IndZone;
                objTypeWaste.FROF = entity.FRof;
                objTypeWaste.NO_EFFECT = entity.NoEffect;

                // Clearing OBJ_ID when there is no object removes a stale link left from an
                // earlier load; TOK_ID is not cleared in that case.
                if (entity.CObject == null) {
                    objTypeWaste.OBJ_ID = null;
                } else {
                    objTypeWaste.OBJ_ID = entity.CObjectId;
                    objTypeWaste.TOK_ID = entity.CObject.OkatoId;
                    if (loadObj)
                        TheBusinessLayer.CalculateLogic.CLLoadCObject(entity.CObjectId);
                }

                if (entity.CObjectTerr == null) {
                    objTypeWaste.OBJ_TERID = null;
                } else {
                    objTypeWaste.OBJ_TERID = entity.CObjectTerr.Id;
                    if (loadObj)
                        TheBusinessLayer.CalculateLogic.CLLoadCObject(entity.CObjectTerrId);
                }
            }
        }

        /// <summary>
        ///   Загружает документы указанной статьи платы за НВОС в сущность расчетов.
        /// </summary>
        /// <param name = "docs">Список документов.</param>
        public void CLLoadDocs(List<ICpFactDocumentData> docs) {
            BelteVo.IMainCalc calc = Common.CLMain.GetMainCalc();
            // The engine's document list is emptied first so repeated loads do not accumulate
            // documents from earlier items.
            calc.ClearDocs();
            using (MainContext context = new MainContext()) {
                context.Configuration.AutoDetectChangesEnabled = false;
                foreach (ICpFactDocumentData cpDocData in docs) {
                    BelteVo.IDocument document = calc.AddNewDocument();
                    document.DOC_ID = cpDocData.Id;
                    document.DOC_NUMBER = cpDocData.Number;
                    document.DOC_DATE = cpDocData.Date;
                    document.DOC_BEGIN_DATE = cpDocData.BeginDate ?? DateTime.MinValue;
                    // A missing end date becomes DateTime.MinValue here, not MaxValue as in
                    // UpdateLics, so the calculation engine receives MinValue for an open-ended
                    // document.
                    document.DOC_END_DATE = cpDocData.EndDate ?? DateTime.MinValue;
                    // With no extension start but an extension end, the extension is taken to
                    // begin the day after the main end date. If EndDate is null, DOC_END_DATE is
                    // already DateTime.MinValue and AddDays(1) yields the day after MinValue; the
                    // order matters because DOC_END_DATE must be assigned first.
                    document.DOC_EXT_BDATE = cpDocData.ExtBDate ?? (cpDocData.ExtEDate == null ? DateTime.MinValue : document.DOC_END_DATE.AddDays(1));
                    document.DOC_EXT_EDATE = cpDocData.ExtEDate ?? DateTime.MinValue;
                    document.DOC_STOP_DATE = cpDocData.StopDate ?? DateTime.MinValue;
                    document.IS_RECALC = cpDocData.IsReCalc;
                    
                    var wps =
                        context.WastePollutants.Where(
                            t =>
                            (t.Doc != null && t.DocId == cpDocData.Id) ||
                            (t.DocObj != null && t.DocObj.DocId == cpDocData.Id && t.DocObj.CObjectId == cpDocData.CobjectTerrId));

                    foreach (var WastePollutantEntity in wps) {
                        // The yearly WsNormY entry is added without a year, followed by one entry
                        // per year from WasteNormies.
                        BelteVo.IDocWasteNormy WasteNormyByYear = document.AddNewWasteNormy();
                        WasteNormyByYear.POL_ID = WastePollutantEntity.OrgPollutant.Id;
                        WasteNormyByYear.WsNormy = Convert.ToDouble(WastePollutantEntity.WsNormY);

                        foreach (WasteNormyEntity wne in WastePollutantEntity.WasteNormies) {
                            BelteVo.IDocWasteNormy WasteNormyByYear1 = document.AddNewWasteNormy();
                            WasteNormyByYear1.POL_ID = WastePollutantEntity.OrgPollutant.Id;
                            WasteNormyByYear1.WsNormy = Convert.ToDouble(wne.WsNormy);
                            WasteNormyByYear1.WsnYear = wne.Year;
                        }

                        foreach (WasteLimitYearEntity wl in WastePollutantEntity.WasteLimitYears) {
                            BelteVo.IDocWasteLimitYear krLimitByYear = document.AddNewWasteLimitYear();
                            krLimitByYear.POL_ID = WastePollutantEntity.OrgPollutantId;
                            krLimitByYear.OBJ_ID = wl.CObjectId;
                            krLimitByYear.LimYear = wl.LimYear;
                            krLimitByYear.LimitSY = Convert.ToDouble(wl.LimitSY);
                            krLimitByYear.LimitSE = Convert.ToDouble(wl.LimitSE);
                            krLimitByYear.LimitTP = Convert.ToDouble(wl.LimitTP);
                        }

                        foreach (WasteTrLimitYearEntity wtl in WastePollutantEntity.WasteTrLimitYears) {
                            BelteVo.IDocWasteTrLimitYear zlLimitByYear = document.AddNewWasteTrLimitYear();
                            zlLimitByYear.POL_ID = WastePollutantEntity.OrgPollutantId;
                            zlLimitByYear.OBJ_ID = wtl.CObjectId;
                            zlLimitByYear.LimYear = wtl.TrLimYear;
                            zlLimitByYear.LimitTR = Convert.ToDouble(wtl.LimitTr);
                        }
                    }
                }

                // Technical reports are cleared even when the document list is empty, and the
                // method then returns early, so the engine is left with no reports.
                calc.ClearTechReports();
                if (!docs.Any())
                    return;
                List<string> DocIdList = docs.Select(t1 => t1.Id).ToList();
                // The ids are materialised into a list first because Entity Framework can
                // translate Contains on a local list into SQL IN, but not a lambda over the
                // interface objects.
                var techReports = context.RptTechWasteDocs.Where(t => DocIdList.Contains(t.DocId));
                foreach (RptTechWasteDocEntity TechReportEntity in techReports) {
                    BelteVo.IDocTechReport TechReport = calc.AddNewTechReport();
                    TechReport.Id = TechReportEntity.Id;
                    TechReport.RptId = TechReportEntity.RptTechWaste.Id;
                    TechReport.DocId = TechReportEntity.Doc.Id;
                    TechReport.ExtBDate = TechReportEntity.ExtBDate ?? DateTime.MinValue;
                    TechReport.ExtEDate = TechReportEntity.ExtEDate ?? DateTime.MinValue;
                    TechReport.SignConst = TechReportEntity.SignConst;
                }
            }
        }
    }
}
