/*
 * Reads, writes and recalculates the per-pollutant emission records of a stationary object, along
 * with the document links attached to each record, through Entity Framework contexts of type
 * MainContext. Each public method opens its own short-lived context and disposes it before
 * returning, so no tracked entity is shared between calls. Read methods turn off change detection
 * and pass the filtered IQueryable to a projection supplied by the caller before materialising it.
 * CreateOrUpdate chooses Create or Update by whether the incoming Id is empty. RecalcFact loads
 * one record into the calculation engine from Common.CLMain, runs it, and writes the computed
 * values back onto the same data object without saving them.
 */
using CaltaVia;
using BelteVo;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Бизнес-логика - модуль стационарные объекты
    /// </summary>
    public class CpStatObjEmissFactLogic : ICpStatObjEmissFactLogic
    {
        #region Загрузка списка по выбранному объекту

        /// <summary>
        /// Загрузка данных выбросов загрязняющего вещества стационарным объектом с фильтром по внутреннему идентификатору стационарного объекта, организующему процесс определения объема выбросов, переданному аргументом, о фактических выбросах и лимитах за загрязняющие вещества
        /// </summary>
        /// <param name="cpEmissId">Внутренний идентификатор стационарного объекта, организующего процесс определения объема выбросов</param>
        /// <param name="projectionMethod">Метод проекции</param>
        /// <returns>Список данных выбросов загрязняющего вещества стационарным объектом с фильтром по внутреннему идентификатору стационарного объекта, организующему процесс определения объема выбросов</returns>
        public List<T> GetCpStatObjEmissFactsFilter<T>(string cpEmissId, Func<IQueryable<CpStatObjEmissFactEntity>, IQueryable<T>> projectionMethod)
        {
            // Each call gets its own context, and the using block disposes it, so entities
            // returned through the projection are no longer tracked.
            using (var dataContext = new MainContext())
            {
                // Nothing is modified here, so automatic change scanning is switched off to avoid
                // its cost on a read-only query.
                dataContext.Configuration.AutoDetectChangesEnabled = false;
                // Rows are filtered by parent and sorted by LineNum before the projection runs, so
                // the projection receives them in line order. ToList runs inside the using block
                // because a deferred query would otherwise execute after the context had been
                // disposed.
                return projectionMethod(dataContext.CpStatObjEmissFacts
                                                   .Where(a => a.CpStatObjEmiss.Id == cpEmissId)
                                                   .OrderBy(f => f.LineNum))
                                                   .ToList();
            }
        }
        #endregion

        #region Загрузка в соответствии с условиями

        /// <summary>
        /// Загрузка данных выбросов загрязняющего вещества стационарным объектом с дополнительными условиями (подразделениями организации)
        /// </summary>
        /// <param name="projectionMethod">Метод проекции</param>
        /// <returns>Список данных выбросов загрязняющего вещества стационарным объектом</returns>
        public List<T> GetCpStatObjEmissFacts<T>(Func<IQueryable<CpStatObjEmissFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (var dataContext = new MainContext())
            {
                dataContext.Configuration.AutoDetectChangesEnabled = false;
                // No filter is applied here; all restriction and shaping is left to the projection
                // function, which receives the whole set.
                return projectionMethod(dataContext.CpStatObjEmissFacts)
                                                   .ToList();
            }
        }
        #endregion

        #region Загрузка списка по выбранному объекту

        /// <summary>
        /// Загрузка данных выбросов загрязняющего вещества стационарным объектом с фильтром по внутреннему идентификатору расчета платы за негативное воздействие по всем объектам по выбранному окато, признаку выбросов АПГ
        /// </summary>
        /// <param name="cpOkatoId">Внутренний идентификатор расчета платы за негативное воздействие по всем объектам на окато</param>
        /// <param name="ApgEmiss">Признак выбросов АПГ</param>
        /// <param name="projectionMethod">Метод проекции</param>
        /// <returns>Список данных выбросов загрязняющего вещества стационарным объектом с фильтром по внутреннему идентификатору расчета платы за негативное воздействие по всем объектам по выбранному окато, признаку выбросов АПГ</returns>
        public List<T> GetCpStatObjEmissFactsFilterOkatoId<T>(string cpOkatoId, byte ApgEmiss, Func<IQueryable<CpStatObjEmissFactEntity>, IQueryable<T>> projectionMethod)
        {

            using (var dataContext = new MainContext())
            {
                dataContext.Configuration.AutoDetectChangesEnabled = false;
                // An ApgEmiss argument of 0 selects parents whose flag is 0, and any other value
                // selects every parent with a nonzero flag. For example, passing 2 also matches
                // parents flagged 1. Results are ordered by the linked pollutant name.
                return projectionMethod(dataContext.CpStatObjEmissFacts
                                                   .Where(a => a.CpStatObjEmiss.CpTotalOkato.Id == cpOkatoId 
                                                               && (ApgEmiss == 0 ? a.CpStatObjEmiss.ApgEmiss == 0 : a.CpStatObjEmiss.ApgEmiss != 0))
                                                   .OrderBy(f => f.OrgPollutant.AeroPollution.Name))
                                                   .ToList();
            }
        }
        #endregion

        #region Загрузка данных выбросов загрязняющего вещества стационарным объектом

        /// <summary>
        /// Загрузка данных выбросов загрязняющего вещества стационарным объектом
        /// </summary>
        /// <param name="cpEmissFactId">Внутренний идентификатор данных выбросов загрязняющего вещества</param>
        /// <param name="projectionMethod">Метод проекции</param>
        /// <returns>Данные выбросов загрязняющего вещества стационарным объектом</returns>
        public T GetCpStatObjEmissFact<T>(string cpEmissFactId, Func<CpStatObjEmissFactEntity, T> projectionMethod)
        {
            using (var dataContext = new MainContext())
            {
                dataContext.Configuration.AutoDetectChangesEnabled = false;
                // Find looks in the context cache first and then queries by primary key; when no
                // row matches it returns null, and the projection receives that null.
                return projectionMethod(dataContext.CpStatObjEmissFacts.Find(cpEmissFactId));
            }
        }
        #endregion

        #region Создание или обновление выбросов от стационарного объекта

        /// <summary>
        /// Создание или обновление выбросов от стационарного объекта
        /// </summary>
        /// <param name="data">Данные выбросов загрязняющего вещества стационарным объектом</param>
        public void CreateOrUpdate(ICpStatObjEmissFactData data)
        {
            // The handlers below rethrow each failure as a new exception with a more readable
            // message and pass on the original's InnerException, not the original exception
            // itself.
            try
            {
                // A null or empty Id marks a new record; Create then writes the generated Id back
                // into data.
                if (string.IsNullOrEmpty(data.Id))
                    Create(data);
                else
                    Update(data);
            }
            catch (DbEntityValidationException ex)
            {
                // When the first validation result has a first error, its message replaces the
                // general one, so the caller sees the specific field error.
                throw new DbEntityValidationException(ex.EntityValidationErrors.First() != null && ex.EntityValidationErrors.First().ValidationErrors.First() != null ? ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message, ex.InnerException);
            }
            catch (DbUpdateException ex)
            {
                // The constraint name is looked for two inner levels deep, where the database
                // error message sits. On a match the user gets a fixed message about the
                // uniqueness rule; otherwise the original message is kept.
                throw new DbUpdateException((ex.InnerException != null && ex.InnerException.InnerException != null && ex.InnerException.InnerException.Message.Contains("UK_CP_STATOBJ_EMISS_FACT") ? "Нарушение уникальности в выбросе загрязняющего вещества стационарным объектом: Промлощадка, Наименование загрязняющего вещества. Изменение будет отменено." : ex.Message), ex.InnerException);
            }
            catch (Exception ex)
            {
                // Every other exception is rethrown as a plain Exception, so callers cannot catch
                // these by their original type.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        #endregion

        #region Создание выбросов от стационарного объекта

        /// <summary>
        /// Создание выбросов от стационарного объекта
        /// </summary>
        /// <param name="data">Данные выбросов загрязняющего вещества стационарным объектом</param>
        public void Create(ICpStatObjEmissFactData data)
        {
            using (var dataContext = new MainContext())
            {
                // The key is generated on the client before saving, so no value is needed back
                // from the database.
                var cpStatObjEmissFactEntity = new CpStatObjEmissFactEntity() { Id = Common.NewGuid() };
                // The line number is read in a separate context and overwrites any value the
                // caller set. For example, if existing lines are 1 to 3, the new line gets 4.
                // Storing it on data lets FillFields copy it and leaves the caller holding the new
                // number.
                data.LineNum = GetNextLineNumberInCpStatObjEmissFacts(data.CpStatObjEmissId);
                FillFields(data, ref cpStatObjEmissFactEntity);

                dataContext.CpStatObjEmissFacts.Add(cpStatObjEmissFactEntity);
                dataContext.SaveChanges();
                // The Id is copied back only after a successful save, so a later CreateOrUpdate
                // with the same object performs an update rather than a second insert.
                data.Id = cpStatObjEmissFactEntity.Id;
            }
        }
        #endregion

        #region Обновление выбросов от стационарного объекта

        /// <summary>
        /// Обновление выбросов от стационарного объекта
        /// </summary>
        /// <param name="data">Данные выбросов загрязняющего вещества стационарным объектом</param>
        public void Update(ICpStatObjEmissFactData data)
        {
            using (var dataContext = new MainContext())
            {
                // The entity found here is tracked with change detection on, so the values
                // FillFields assigns are found and written by SaveChanges.
                var cpStatObjEmissFactEntity = dataContext.CpStatObjEmissFacts.Find(data.Id);
                // LineNum is also copied from data, so an update keeps whatever line number the
                // caller supplies.
                FillFields(data, ref cpStatObjEmissFactEntity);
                dataContext.SaveChanges();
            }
        }
        #endregion

        #region Удаление выбросов от стационарного объекта

        /// <summary>
        /// Удаление выбросов от стационарного объекта
        /// </summary>
        /// <param name="cpFactId">Внутренний идентификатор данных выбросов загрязняющего вещества</param>
        public void Delete(string cpFactId)
        {
            try
            {
                using (var dataContext = new MainContext())
                {
                    // The record is first loaded by key, because Remove needs an entity that the
                    // context tracks.
                    dataContext.CpStatObjEmissFacts.Remove(dataContext.CpStatObjEmissFacts.Find(cpFactId));
                    dataContext.SaveChanges();
                }
            }
            catch (DbUpdateException ex)
            {
                // When two levels of inner exception exist, the innermost message, usually the
                // database's own text, replaces the outer one.
                throw new DbUpdateException((ex.InnerException != null && ex.InnerException.InnerException != null ? ex.InnerException.InnerException.Message : ex.Message), ex.InnerException);
            }
        }
        #endregion

        /// <summary>
        /// Заполнение атрибутов
        /// </summary>
        /// <param name="data">Данные выбросов загрязняющего вещества стационарным объектом</param>
        /// <param name="cpStatObjEmissFactEntity">Данные выбросов загрязняющего вещества стационарным объектом</param>
        private void FillFields(ICpStatObjEmissFactData data, ref CpStatObjEmissFactEntity cpStatObjEmissFactEntity)
        {
            // Only the fields listed here are persisted by Create and Update. Values that
            // RecalcEmissFact also sets, such as Eu, NPlataSL, SumSL, Dp and the Calc copies, are
            // not copied to the entity.
            cpStatObjEmissFactEntity.PDV = data.PDV;
            cpStatObjEmissFactEntity.VSV = data.VSV;
            cpStatObjEmissFactEntity.MOG = data.MOG;
            cpStatObjEmissFactEntity.Rsg1 = data.Rsg1;
            cpStatObjEmissFactEntity.Rsg2 = data.Rsg2;
            cpStatObjEmissFactEntity.LimG = data.LimG;
            cpStatObjEmissFactEntity.NPlataPDV = data.NPlataPDV;
            cpStatObjEmissFactEntity.NPlataVSV = data.NPlataVSV;
            cpStatObjEmissFactEntity.CfSp = data.CfSp;
            cpStatObjEmissFactEntity.CfFb = data.CfFb;
            cpStatObjEmissFactEntity.CfSr = data.CfSr;
            cpStatObjEmissFactEntity.SumRsg1 = data.SumRsg1;
            cpStatObjEmissFactEntity.SumRsg2 = data.SumRsg2;
            cpStatObjEmissFactEntity.SumLimG = data.SumLimG;
            cpStatObjEmissFactEntity.SEmiss = data.SEmiss;
            // References are set through foreign key ids rather than navigation properties, so no
            // related entity has to be loaded.
            cpStatObjEmissFactEntity.CpStatObjEmissId = data.CpStatObjEmissId;
            cpStatObjEmissFactEntity.UnitMeasureId = data.UnitMeasureId;
            // The pollutant key on the data object is named OrgPolId, while the entity names it
            // OrgPollutantId.
            cpStatObjEmissFactEntity.OrgPollutantId = data.OrgPolId;
            cpStatObjEmissFactEntity.LineNum = data.LineNum;
            cpStatObjEmissFactEntity.CalcMode = data.CalcMode;
        }

        #region Создание или обновление документа, подтверждающего выбросы

        /// <summary>
        /// Создание или обновление документа, подтверждающего выбросы
        /// </summary>
        /// <param name="cpFactId">Внутренний идентификатор данных выбросов загрязняющего вещества</param>
        /// <param name="docId">Внутренний идентификатор документа</param>
        /// <param name="rsg1">Выбросы (текущие)</param>
        /// <param name="rsg2">Выбросы (максимальные)</param>
        public void CreateOrUpdateDoc(string cpFactId, string docId, decimal rsg1, decimal rsg2)
        {
            using (var dataContext = new MainContext())
            {
                // The link is identified by the pair of fact id and document id. The context
                // opened here serves only this existence check; UpdateDoc and AddDoc each open
                // their own.
                if (dataContext.CpStatObjEmissFactDocs.Any(t => t.CpStatObjEmissFact.Id == cpFactId && t.Doc.Id == docId))
                    UpdateDoc(cpFactId, docId, rsg1, rsg2);
                else
                    AddDoc(cpFactId, docId, rsg1, rsg2);
            }
        }
        #endregion

        #region Добавление документа, подтверждающего выбросы

        /// <summary>
        /// Добавление документа, подтверждающего выбросы
        /// </summary>
        /// <param name="cpFactId">Внутренний идентификатор данных выбросов загрязняющего вещества</param>
        /// <param name="docId">Внутренний идентификатор документа</param>
        /// <param name="rsg1">Выбросы (текущие)</param>
        /// <param name="rsg2">Выбросы (максимальные)</param>
        public void AddDoc(string cpFactId, string docId, decimal rsg1, decimal rsg2)
        {
            using (var dataContext = new MainContext())
            {
                // The parent fact and the document are loaded by id, and the new link is attached
                // to the parent's collection so that SaveChanges inserts it with both references
                // set.
                var cpStatObjEmissFactEntity = dataContext.CpStatObjEmissFacts.Find(cpFactId);
                var cpFactDocs = cpStatObjEmissFactEntity.CpStatObjEmissFactDocs;
                var cpFactDoc = new CpStatObjEmissFactDocEntity
                {
                    Doc = dataContext.Docs.Find(docId),
                    CpStatObjEmissFact = cpStatObjEmissFactEntity,
                    Rsg1 = rsg1,
                    Rsg2 = rsg2
                };
                // Rsg1 and Rsg2 of the link are stored as passed, with no calculation applied.
                cpFactDocs.Add(cpFactDoc);
                dataContext.SaveChanges();
            }
        }
        #endregion

        #region Обновления документа, подтверждающего выбросы

        /// <summary>
        /// Обновления документа, подтверждающего выбросы
        /// </summary>
        /// <param name="cpFactId">Внутренний идентификатор данных выбросов загрязняющего вещества</param>
        /// <param name="docId">Внутренний идентификатор документа</param>
        /// <param name="rsg1">Выбросы (текущие)</param>
        /// <param name="rsg2">Выбросы (максимальные)</param>
        public void UpdateDoc(string cpFactId, string docId, decimal rsg1, decimal rsg2)
        {
            using (var dataContext = new MainContext())
            {
                // Find takes the composite key values in the order the entity's key is configured:
                // fact id first, then document id.
                var cpStatObjEmissFactDocEntity = dataContext.CpStatObjEmissFactDocs.Find(cpFactId, docId);
                cpStatObjEmissFactDocEntity.Rsg1 = rsg1;
                cpStatObjEmissFactDocEntity.Rsg2 = rsg2;
                dataContext.SaveChanges();
            }
        }
        #endregion

        /// <summary>
        /// Проверить документ, подтверждающий выбросы
        /// </summary>
        /// <param name="cpFactId">Внутренний идентификатор данных выбросов загрязняющего вещества</param>
        /// <param name="docId">Внутренний идентификатор документа</param>
        /// <returns>Существует ли запись</returns>
        public bool ExistsDoc(string cpFactId, string docId)
        {
            using (var dataContext = new MainContext())
            {
                dataContext.Configuration.AutoDetectChangesEnabled = false;
                // The same existence test as in CreateOrUpdateDoc, offered separately for callers
                // that need only the answer.
                return dataContext.CpStatObjEmissFactDocs.Any(t => t.CpStatObjEmissFact.Id == cpFactId && t.Doc.Id == docId);
            }
        }

        #region Удаление документа, подтверждающего выбросы

        /// <summary>
        /// Удаление документа, подтверждающего выбросы
        /// </summary>
        /// <param name="cpFactId">Внутренний идентификатор данных выбросов загрязняющего вещества</param>
        /// <param name="docId">Внутренний идентификатор документа</param>
        public void DeleteDoc(string cpFactId, string docId)
        {
            using (var dataContext = new MainContext())
            {
                // The link is loaded by its composite key, fact id then document id, before it is
                // removed.
                dataContext.CpStatObjEmissFactDocs.Remove(dataContext.CpStatObjEmissFactDocs.Find(cpFactId, docId));
                dataContext.SaveChanges();
            }
        }
        #endregion

        #region Удаление невалидных документов, подтверждающих выбросы
        /// <summary>
        /// Удаление невалидных документов, подтверждающих выбросы
        /// </summary>
        /// <param name="cpFactId">Внутренний идентификатор данных выбросов загрязняющего вещества</param>
        /// <param name="DocIdList">Список идентификаторов документов</param>
        public void DeleteInvalidDocs(string cpFactId, List<string> DocIdList)
        {
            using (var dataContext = new MainContext())
            {
                // Every link of this fact whose document id is not in DocIdList is removed, and
                // the list check is translated into the SQL query. For example, with links to A, B
                // and C and a list holding only A, the links to B and C are removed; an empty list
                // removes every link of the fact.
                foreach (var el in dataContext.CpStatObjEmissFactDocs.Where(t => t.CpStatObjEmissFact.Id == cpFactId && !DocIdList.Contains(t.Doc.Id)))
                    dataContext.CpStatObjEmissFactDocs.Remove(el);
                // A single SaveChanges commits all removals together after the loop.
                dataContext.SaveChanges();
            }
        }
        #endregion

        #region Удаление всех документов, подтверждающих выбросы

        /// <summary>
        /// Удаление всех документов, подтверждающих выбросы
        /// </summary>
        /// <param name="cpFactId">Внутренний идентификатор данных выбросов загрязняющего вещества</param>
        public void DeleteDocs(string cpFactId)
        {
            using (var dataContext = new MainContext())
            {
                var cpStatObjEmissFactEntity = dataContext.CpStatObjEmissFacts.Find(cpFactId);
                // Clearing the fact's collection takes every document link away from it;
                // SaveChanges then writes that change for all links at once.
                cpStatObjEmissFactEntity.CpStatObjEmissFactDocs.Clear();
                dataContext.SaveChanges();
            }
        }
        #endregion

        #region Получение следующей строки нумерации Выбросов от стационарного объекта

        /// <summary>
        /// Получение следующей строки нумерации Выбросов от стационарного объекта		
        /// </summary>
        /// <param name="cpId">Внутренний идентификатор стационарного объекта</param>
        /// <returns>Следующая строки нумерации Выбросов</returns>
        public short GetNextLineNumberInCpStatObjEmissFacts(string cpId)
        {
            using (var dataContext = new MainContext())
            {
                dataContext.Configuration.AutoDetectChangesEnabled = false;
                // The query is built once and used both for the existence check and for the
                // maximum.
                var q = dataContext.CpStatObjEmissFacts.Where(t => t.CpStatObjEmissId == cpId);
                return (short)(q.Any() ? q.Max(t => t.LineNum) + 1 : 1);
            }
        }
        #endregion

        #region Перерасчет о выбросах загрязняющего вещества стационарным объектом

        /// <summary>
        /// Перерасчет данных о выбросах загрязняющего вещества стационарным объектом
        /// </summary>
        /// <param name="f">Данные выбросов загрязняющего вещества стационарным объектом</param>
        public void RecalcFact(ICpStatObjEmissFactData f)
        {
            using (var dataContext = new MainContext())
            {
                // The parent record's ApgEmiss flag picks the calculation. A value of 2 goes to
                // RecalcApgFact; any other value, including 0 and 1, goes to RecalcEmissFact.
                if (dataContext.CpStatObjEmisses.Find(f.CpStatObjEmissId).ApgEmiss == 2)
                    RecalcApgFact(f);
                else
                    RecalcEmissFact(f);
            }
        }
        #region Перерасчет о выбросах загрязняющего вещества стационарным объектом
        /// <summary>
        /// Перерасчет о выбросах загрязняющего вещества стационарным объектом
        /// </summary>
        /// <param name="f">Данные выбросов загрязняющего стационарным вещества объектом</param>
        private void RecalcEmissFact(ICpStatObjEmissFactData f)
        {
            #region Получить главный класс для выполнения расчетов
            // The engine returned here holds the object, the document facts and the results for
            // the whole method, so every step below works on the same instance.
            var mainCalc = Common.CLMain.GetMainCalc();
            #endregion

            #region Получить данные стационарного объекта из библиотеки и очистить ее от выбросов
            // The engine's object is keyed by the parent record's id.
            var objTypeStat = mainCalc.GetObjTypeStatById(f.CpStatObjEmissId);

            // Removing the item at index 0 until the count reaches zero empties the object, so
            // only the single pollution added next takes part in the run.
            while (objTypeStat.GetPollutionCount() > 0)
                objTypeStat.DeletePollutionById(objTypeStat.GetPollutionByNum(0).SEF_ID);
            #endregion

            #region Загрузить авторасчет в библиотеку расчетов
            var statPollution = objTypeStat.AddNewStatPollution();
            // A record that has not been saved has no Id, so a fresh GUID is used. The same SEF_ID
            // later keys the current document facts, the calculation call and the result lookup.
            statPollution.SEF_ID = f.Id ?? Common.NewGuid();
            statPollution.AP_ID = f.OrgPolId;

            using (var dataContext = new MainContext())
            {
                dataContext.Configuration.AutoDetectChangesEnabled = false;

                var calcPayment = dataContext.CalcPayments.Find(f.CalcPaymentId);
                var orgPollutant = dataContext.OrgPollutants.Find(f.OrgPolId);

                // AERO_ID is set only when the pollutant has a linked AeroPollution.
                if (orgPollutant.AeroPollution != null)
                    statPollution.AERO_ID = orgPollutant.AeroPollutionId;
                // Report years after 2015 use Aero2016Id, and earlier years use
                // AeroPollution344Id. For example, 2016 takes Aero2016Id and 2015 takes
                // AeroPollution344Id.
                statPollution.AERO344_ID = calcPayment.RptYear > 2015 ? orgPollutant.Aero2016Id : orgPollutant.AeroPollution344Id;
                // A missing NDate is passed to the engine as DateTime.MinValue.
                statPollution.POL_NDATE = orgPollutant.NDate ?? DateTime.MinValue;
                statPollution.MOG = Convert.ToDouble(f.MOG);

                // Only in CalcMode 1 are the entered PDV, VSV, Rsg1 and Rsg2 passed to the engine;
                // other modes do not pass them.
                if (f.CalcMode == 1)
                {
                    statPollution.PDV = Convert.ToDouble(f.PDV);
                    statPollution.VSV = Convert.ToDouble(f.VSV);
                    statPollution.RSG1 = Convert.ToDouble(f.Rsg1);
                    statPollution.RSG2 = Convert.ToDouble(f.Rsg2);
                }

                statPollution.CALC_MODE = (int)f.CalcMode;

                // Additional document facts left in the shared engine by an earlier run are
                // cleared before new ones are added.
                mainCalc.ClearAdditionalCalcDocFacts();

                // Earlier periods of the same year are collected only for RptPeriod 2, 3 or 4.
                if (calcPayment.RptPeriod > 1 && calcPayment.RptPeriod < 5)
                {
                    var cpList = new List<string>();
                    // Every period before the current one is visited. For example, RptPeriod 3
                    // visits periods 1 and 2.
                    for (byte periodCode = 1; periodCode < calcPayment.RptPeriod; periodCode++)
                    {
                        var HistoryRpnIdList = TheBusinessLayer.CalculateLogic.GetHistoryRpnIds(calcPayment.RPNId, calcPayment.RptYear, periodCode);

                        // For each earlier period, the payments of the same organisation and year
                        // with a listed RPNId are sorted by TypeDoc and then NumbCorRpt, and the
                        // last one in that order is taken. A period with no match adds nothing.
                        var list = dataContext.CalcPayments.Where(cp => cp.RptYear == calcPayment.RptYear && cp.RptPeriod == periodCode && cp.OrganizationId == calcPayment.OrganizationId && HistoryRpnIdList.Contains(cp.RPNId)).OrderBy(cp => cp.TypeDoc).ThenBy(cp => cp.NumbCorRpt).ToList();
                        if (list.Any())
                            cpList.Add(list.Last().Id);
                    }
                    var apgEmiss = dataContext.CpStatObjEmisses.Find(f.CpStatObjEmissId).ApgEmiss;
                    var okato = dataContext.CpTotalOkatos.Find(f.CpTotalOkatoId).OkatoId;
                    // These are the earlier-period facts for the same pollutant, ApgEmiss flag,
                    // object and OKATO within the collected payments. The query is deferred and
                    // runs when its ids are read below.
                    var admFactEntity = dataContext.CpStatObjEmissFacts.Where(t => t.OrgPollutantId == f.OrgPolId
                                                                                   && t.CpStatObjEmiss.ApgEmiss == apgEmiss
                                                                                   && t.CpStatObjEmiss.CObjectId == f.CObjectId
                                                                                   && t.CpStatObjEmiss.CpTotalOkato.OkatoId == okato
                                                                                   && cpList.Any(t1 => t1 == t.CpStatObjEmiss.CpTotalOkato.CalcPaymentId));

                    // The id sets are filled in memory before the query below and are translated
                    // into its SQL.
                    var DocIdList = new HashSet<string>(f.ListDocumentEmissFact.Select(t => t.Id));
                    var PrevFactIdList = new HashSet<string>(admFactEntity.Select(t => t.Id));

                    // Only links that pair a document in the current list with an earlier-period
                    // fact are passed on. POL_ID here is the earlier fact's OrgPollutantId, not
                    // SEF_ID.
                    foreach (var el in dataContext.CpStatObjEmissFactDocs.Where(t => DocIdList.Contains(t.DocId) && PrevFactIdList.Contains(t.CpStatObjEmissFactId)))
                    {
                        var additionalCalcDocFactData = mainCalc.AddNewAddCalcDocFactData();
                        additionalCalcDocFactData.POL_ID = el.CpStatObjEmissFact.OrgPollutantId;
                        additionalCalcDocFactData.DOC_ID = el.DocId;
                        additionalCalcDocFactData.RSG1 = Convert.ToDouble(el.Rsg1);
                        additionalCalcDocFactData.RSG2 = Convert.ToDouble(el.Rsg2);
                    }
                }

                // Current document facts from an earlier run are cleared, so only the documents of
                // f are sent.
                mainCalc.ClearCurrentCalcDocFacts();

                // Each document of f goes to the engine with its PDdf value as RSG1 and its VSdf
                // value as RSG2, keyed by SEF_ID.
                foreach (var fDoc in f.ListDocumentEmissFact)
                {
                    var curCalcDocFactData = mainCalc.AddNewCurCalcDocFactData();
                    curCalcDocFactData.POL_ID = statPollution.SEF_ID;
                    curCalcDocFactData.DOC_ID = fDoc.Id;
                    curCalcDocFactData.RSG1 = Convert.ToDouble(fDoc.PDdf);
                    curCalcDocFactData.RSG2 = Convert.ToDouble(fDoc.VSdf);
                }
            }
            #endregion

            #region Запустить расчет
            // The calculation runs for the pollution identified by SEF_ID.
            Common.CLMain.DoCalculation(0, 4, EntityType.EPollution, statPollution.SEF_ID);
            #endregion

            #region Получить данные расчетов выбросов загрязняющего вещества стационарным объектом
            // Results are read back by the same SEF_ID used for the input.
            var statPollutionRslt = mainCalc.GetCalculatedData().GetStatPollutionById(statPollution.SEF_ID);

            // The engine works in double; each result is converted back to decimal and overwrites
            // the matching input on f.
            f.PDV = Convert.ToDecimal(statPollutionRslt.PDV);
            f.VSV = Convert.ToDecimal(statPollutionRslt.VSV);
            f.MOG = Convert.ToDecimal(statPollutionRslt.MOG);
            f.Rsg1 = Convert.ToDecimal(statPollutionRslt.RSG1);
            f.Rsg2 = Convert.ToDecimal(statPollutionRslt.RSG2);
            f.LimG = Convert.ToDecimal(statPollutionRslt.LIMG);
            f.Eu = Convert.ToDecimal(statPollutionRslt.EU);
            f.NPlataPDV = Convert.ToDecimal(statPollutionRslt.NPLATA_PDV);
            f.NPlataVSV = Convert.ToDecimal(statPollutionRslt.NPLATA_VSV);
            f.NPlataSL = Convert.ToDecimal(statPollutionRslt.NPLATA_SL);
            f.CfSp = Convert.ToDecimal(statPollutionRslt.CF_SP);
            f.CfFb = Convert.ToDecimal(statPollutionRslt.CF_FB);
            f.CfSr = Convert.ToDecimal(statPollutionRslt.CF_SR);
            f.SumRsg1 = Convert.ToDecimal(statPollutionRslt.SUMRSG1);
            f.SumRsg2 = Convert.ToDecimal(statPollutionRslt.SUMRSG2);
            f.SumLimG = Convert.ToDecimal(statPollutionRslt.SUMLIMG);
            f.SEmiss = Convert.ToDecimal(statPollutionRslt.S_EMISS);
            f.SumSL = Convert.ToDecimal(statPollutionRslt.SUMSL);
            f.Dp = statPollutionRslt.DP;
            // The Calc and LIMpss fields are copies of the values just computed.
            f.EuCalc = f.Eu;

            f.LIMpssPDV = f.PDV;
            f.LIMpssVSV = f.VSV;
            f.Rsg1Calc = f.Rsg1;
            f.Rsg2Calc = f.Rsg2;
            f.LimGCalc = f.LimG;
            #endregion

            #region Присвоить данные расчетов документов, подтверждающих выбросы
            // Documents with no result from the engine are only noted here, because removing from
            // f.ListDocumentEmissFact while the foreach runs over it would throw.
            var ChildRecIdList = new List<string>();
            foreach (var el in f.ListDocumentEmissFact)
            {
                // The result for a document is found by the document id together with SEF_ID.
                var docFactData = mainCalc.GetCalculatedData().GetDocFactData(el.Id, statPollution.SEF_ID);
                if (docFactData == null)
                    ChildRecIdList.Add(el.Id);
                else
                {
                    el.Dpd = docFactData.DPD;
                    el.Epd = Convert.ToDecimal(docFactData.EPD);
                    el.PDV_Dpl = Convert.ToDecimal(docFactData.PDV_Dpl);
                    el.PDV_Dpld = docFactData.PDV_Dpld;
                    el.PDV_LIMp = Convert.ToDecimal(docFactData.PDV_LIMp);
                    el.PDV_LIMpf = Convert.ToDecimal(docFactData.PDV_LIMpf);
                    el.PDV_LIMfk = Convert.ToDecimal(docFactData.PDV_LIMfk);
                    el.PDV_LIMps = Convert.ToDecimal(docFactData.PDV_LIMps);
                    el.PDdf = Convert.ToDecimal(docFactData.RSG1);
                    el.VSV_Dpl = Convert.ToDecimal(docFactData.VSV_Dpl);
                    el.VSV_Dpld = docFactData.VSV_Dpld;
                    el.VSV_LIMp = Convert.ToDecimal(docFactData.VSV_LIMp);
                    el.VSV_LIMpf = Convert.ToDecimal(docFactData.VSV_LIMpf);
                    el.VSV_LIMfk = Convert.ToDecimal(docFactData.VSV_LIMfk);
                    el.VSV_LIMps = Convert.ToDecimal(docFactData.VSV_LIMps);
                    el.VSdf = Convert.ToDecimal(docFactData.RSG2);
                    el.SLdf = Convert.ToDecimal(docFactData.SLIM);
                    el.IsByYearPDV = docFactData.PDV_ISBYYEAR;
                    el.IsByYearVSV = docFactData.VSV_ISBYYEAR;
                }
            }
            #endregion

            #region Удалить документы, подтверждающие выбросы, по которым они исключены из расчета
            // Find returns the first document with that id, so each noted id removes one entry.
            foreach (var id in ChildRecIdList)
                f.ListDocumentEmissFact.Remove(f.ListDocumentEmissFact.Find(t => t.Id == id));
            #endregion
        }
        #endregion

        #region Перерасчет данных о выбросах загрязняющего вещества стационарным АПГ
        /// <summary>
        /// Перерасчет данных о выбросах загрязняющего вещества стационарным АПГ
        /// </summary>
        /// <param name="f">Данные выбросов загрязняющего вещества стационарным АПГ</param>
        private void RecalcApgFact(ICpStatObjEmissFactData f)
        {
            #region Получить главный класс для выполнения расчетов
            // The APG path repeats the steps of RecalcEmissFact, but the engine object and its
            // pollution are keyed by AGF_ID.
            var mainCalc = Common.CLMain.GetMainCalc();
            #endregion

            #region Получить данные АПГ из библиотеки и очистить ее от вещества
            var objTypeApg = mainCalc.GetObjTypeApgById(f.CpStatObjEmissId);

            // The APG object is emptied from index 0 until its count is zero, so the run covers
            // only the pollution added next.
            while (objTypeApg.GetPollutionCount() > 0)
                objTypeApg.DeletePollutionById(objTypeApg.GetPollutionByNum(0).AGF_ID);
            #endregion

            #region Загрузить авторасчет в библиотеку расчетов
            var apgPollution = objTypeApg.AddNewApgPollution();
            // An unsaved record uses a fresh GUID; that AGF_ID keys the calculation call and the
            // result lookup.
            apgPollution.AGF_ID = f.Id ?? Common.NewGuid();
            apgPollution.AP_ID = f.OrgPolId;

            using (var dataContext = new MainContext())
            {
                var orgPollutant = dataContext.OrgPollutants.Find(f.OrgPolId);
                if (orgPollutant.AeroPollution != null)
                    apgPollution.AERO_ID = orgPollutant.AeroPollutionId;
                // The year rule matches the stationary path: report years after 2015 take
                // Aero2016Id, and earlier years take AeroPollution344Id.
                apgPollution.AERO344_ID = dataContext.CalcPayments.Find(f.CalcPaymentId).RptYear > 2015 ? orgPollutant.Aero2016Id : orgPollutant.AeroPollution344Id;
                apgPollution.POL_NDATE = orgPollutant.NDate ?? DateTime.MinValue;
                apgPollution.MOG = Convert.ToDouble(f.MOG);
                // No PDV, VSV, Rsg1 or Rsg2 are passed here in any calculation mode.
                apgPollution.CALC_MODE = (int)f.CalcMode;

                // Both document fact lists are cleared and none are added, so no document data
                // from an earlier run affects this calculation.
                mainCalc.ClearAdditionalCalcDocFacts();
                mainCalc.ClearCurrentCalcDocFacts();
            }
            #endregion

            #region Запустить расчет для загрязняющего вещества
            Common.CLMain.DoCalculation(0, 4, EntityType.EPollution, apgPollution.AGF_ID);
            #endregion

            #region Получить данные расчетов выбросов загрязняющего вещества стационарным объектом
            // Only the fields assigned below are updated on f; all other fields keep their earlier
            // values.
            var apgPollutionRslt = mainCalc.GetCalculatedData().GetApgPollutionById(apgPollution.AGF_ID);

            f.MOG = Convert.ToDecimal(apgPollutionRslt.MOG);
            f.NPlataPDV = Convert.ToDecimal(apgPollutionRslt.NPLATA_PDV);
            f.NPlataVSV = Convert.ToDecimal(apgPollutionRslt.NPLATA_VSV);
            f.CfSp = Convert.ToDecimal(apgPollutionRslt.CF_SP);
            f.CfFb = Convert.ToDecimal(apgPollutionRslt.CF_FB);
            f.CfSr = Convert.ToDecimal(apgPollutionRslt.CF_SR);
            f.SumLimG = Convert.ToDecimal(apgPollutionRslt.SUMLIMG);
            // SEmiss receives the engine's SUMAPG result.
            f.SEmiss = Convert.ToDecimal(apgPollutionRslt.SUMAPG);
            #endregion
        }
        #endregion
        #endregion
    }
}
