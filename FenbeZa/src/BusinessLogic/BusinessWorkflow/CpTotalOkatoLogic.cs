/*
 * Reads, creates, updates and deletes the territory totals of a payment calculation, along with
 * their advance payments and decrease acts, and builds the table of payment sums by impact type.
 * Each method opens its own MainContext and disposes it before returning, so nothing stays tracked
 * between calls. Read methods turn off automatic change detection, while write methods keep it on
 * so that SaveChanges sees the assigned properties. GetCpSum takes its base sums from
 * TheBusinessLayer.CalculateLogic; for declarations it then applies the decrease acts and
 * advances, matching them to each row by budget class code.
 */
namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    using CaltaVia;
    using FenbeZa.BusinessLayer.ApplicationFacade;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Validation;
    using System.Linq;

    /// <summary>
    /// Territory (OKATO) totals of a payment calculation, their advance payments and decrease
    /// acts, and the sums by budget class code. Each method opens and disposes its own MainContext.
    /// </summary>
    public class CpTotalOkatoLogic : ICpTotalOkatoLogic
    {
        /// <summary>
        /// КБК строк GetCpSum: выбросы, ПНГ, сбросы, отходы (до 2017 года все отходы), ТКО.
        /// </summary>
        private const string KbkEmiss = "04811201010016000120";
        private const string KbkApg = "04811201070016000120";
        private const string KbkWater = "04811201030016000120";
        private const string KbkWaste = "04811201040016000120";
        private const string KbkWaste2017 = "04811201041016000120";
        private const string KbkTko = "04811201042016000120";

        public T GetCpTotalOkato<T>(string cpTotalOkatoId, Func<CpTotalOkatoEntity, T> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // Find gives null when no row has this id, and the projection then receives null.
                // The projection runs while the context is still open, so it must read everything
                // it needs before this method returns.
                return projectionMethod(db.CpTotalOkatos.Find(cpTotalOkatoId));
            }
        }

        public List<T> GetCpTotalOkatos<T>(Func<IQueryable<CpTotalOkatoEntity>, IQueryable<T>> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // The projection is composed onto the query before ToList, so its filters and
                // selections run in the database. The list is built before the context is
                // disposed, which is why callers can use it afterwards.
                return projectionMethod(db.CpTotalOkatos).ToList();
            }
        }

        public List<T> GetCpTotalOkatosByCp<T>(string cpId, Func<IQueryable<CpTotalOkatoEntity>, IQueryable<T>> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // Rows are ordered by LineNum before the projection is applied, so a projection
                // that keeps the order returns the totals in line order.
                return projectionMethod(db.CpTotalOkatos.Where(t => t.CalcPaymentId == cpId).OrderBy(t => t.LineNum)).ToList();
            }
        }

        /// <summary>
        /// Next line number is one past the current maximum within the calculation, or 1.
        /// </summary>
        public short GetNextLineNumber(string calcPaymentId)
        {
            using (var db = new MainContext())
            {
                var totals = db.CpTotalOkatos.Where(t => t.CalcPaymentId == calcPaymentId);
                return (short)(totals.Any() ? totals.Max(t => t.LineNum) + 1 : 1);
            }
        }

        /// <summary>
        /// Суммы платы по видам воздействия (строки: 0 выбросы стационарными источниками, 1 сжигание
        /// ПНГ, 2 сбросы, 3 размещение отходов, 4 размещение ТКО с 2017 года) и графам: 0 в пределах
        /// нормативов, 1 в пределах временно разрешенных (лимитов), 2 сверхлимитная (для ПНГ вместе
        /// с превышением), 3 ПНГ сверх предельно допустимого значения. Для декларации еще: 4 плата
        /// без корректировки (0+1+2), 5 уменьшение по актам снижения, 6 принятая корректировка (не
        /// больше платы), 7 к уплате (4-6), 8 разница с авансовыми платежами (7 минус авансы;
        /// больше нуля - к доплате, меньше - переплата).
        /// </summary>
        public decimal[,] GetCpSum(string id, bool isDeclaration)
        {
            // The table has five rows and nine columns. Cells that no list fills stay zero, such
            // as column 1 for waste and TKO, or columns 4 to 8 when isDeclaration is false.
            var res = new decimal[5, 9];
            short year;
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // The report year is read first, in a short context of its own, because it decides
                // which waste sums are requested and which waste budget code is used below.
                year = db.CpTotalOkatos.Find(id).CalcPayment.RptYear;
            }
            // Each CalculateLogic call receives this total's id and returns one list of sums per
            // row.
            var logic = TheBusinessLayer.CalculateLogic;
            var rows = new List<List<decimal>>
            {
                logic.GetSumCpStatObjEmissFact(id),
                logic.GetSumApgEmissFact(id),
                logic.GetSumCpWaterFact(id)
            };
            // Отходы дают две суммы: в пределах лимитов и сверх лимитов.
            var waste = logic.GetSumCpWasteFact(id, year > 2016 ? (byte?)0 : null);
            // The two waste values go to columns 0 and 2, and column 1 of this row is zero.
            rows.Add(new List<decimal> { waste[0], 0, waste[1] });
            var tko = year > 2016 ? logic.GetSumCpWasteFact(id, 1) : new List<decimal> { 0, 0 };
            rows.Add(new List<decimal> { tko[0], 0, tko[1] });
            for (int i = 0; i < rows.Count; i++)
            {
                // Each list fills columns from 0 in its own order, so the order of values returned
                // by CalculateLogic decides what each column means.
                for (int j = 0; j < rows[i].Count; j++)
                {
                    res[i, j] = rows[i][j];
                }
            }
            if (!isDeclaration)
            {
                return res;
            }

            // The index order of the codes must match the row order built above: emissions, APG,
            // discharges, waste, TKO. The waste row uses the 2017 code for years after 2016.
            var kbks = new[] { KbkEmiss, KbkApg, KbkWater, year > 2016 ? KbkWaste2017 : KbkWaste, KbkTko };
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // Decrease acts and advances of this total are loaded once, then filtered in
                // memory by budget code for each row. A null Sum or a null quarter counts as zero.
                var decreases = db.Set<CpDecreaseActEntity>().Where(t => t.CpTotalOkatoId == id)
                    .Select(t => new { t.BudgetClassCode.Code, t.Sum }).ToList();
                var advances = db.Set<CpAdvPaymentEntity>().Where(t => t.CpTotalOkatoId == id)
                    .Select(t => new { t.BudgetClassCode.Code, t.Q1, t.Q2, t.Q3 }).ToList();
                for (int i = 0; i < kbks.Length; i++)
                {
                    res[i, 4] = res[i, 0] + res[i, 1] + res[i, 2];
                    res[i, 5] = decreases.Where(t => t.Code == kbks[i]).Sum(t => t.Sum ?? 0);
                    // Worked example: sums of 100, 0 and 30 give 130 in column 4. Decrease acts of
                    // 150 are capped to 130 in column 6, so column 7 is 0. Advances of 20 then
                    // make column 8 equal to -20, an overpayment.
                    res[i, 6] = Math.Min(res[i, 5], res[i, 4]);
                    res[i, 7] = res[i, 4] - res[i, 6];
                    // Only quarters Q1 to Q3 are subtracted as advances.
                    res[i, 8] = res[i, 7] - advances.Where(t => t.Code == kbks[i]).Sum(t => (t.Q1 ?? 0) + (t.Q2 ?? 0) + (t.Q3 ?? 0));
                }
            }
            return res;
        }

        /// <summary>
        /// ОКТМО (ОКАТО, если ОКТМО не задан) объектов раздела расчета: 1 - выбросы стационарными
        /// источниками, 2 - сжигание ПНГ, 3 - сбросы, 4 - размещение отходов. Без повторов;
        /// разделы без объекта (по организации) не дают кода.
        /// </summary>
        public List<string> GetCobjOktmoByCalc(string id, byte type)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                List<OkatoEntity> okatos;
                // Each case loads the Okato of the matching sections' objects, and sections
                // without an object are excluded in the query. A type outside 1 to 4 gives an
                // empty list.
                switch (type)
                {
                    case 1:
                    case 2:
                        // Types 1 and 2 read the same section table and differ only in whether
                        // ApgEmiss is zero (type 1) or not (type 2).
                        okatos = db.CpStatObjEmisses
                            .Where(t => t.CpTotalOkatoId == id && t.CObjectId != null && (type == 1 ? t.ApgEmiss == 0 : t.ApgEmiss != 0))
                            .Select(t => t.CObject.Okato).ToList();
                        break;
                    case 3:
                        okatos = db.CpWaterPayments.Where(t => t.CpTotalOkatoId == id && t.CObjectId != null)
                            .Select(t => t.CObject.Okato).ToList();
                        break;
                    case 4:
                        // A waste section counts when either of its objects is set, and its own
                        // CObject takes precedence over CObjectTerr.
                        okatos = db.CpWastePayments.Where(t => t.CpTotalOkatoId == id && (t.CObjectId != null || t.CObjectTerrId != null))
                            .Select(t => t.CObjectId != null ? t.CObject.Okato : t.CObjectTerr.Okato).ToList();
                        break;
                    default:
                        okatos = new List<OkatoEntity>();
                        break;
                }
                // Null Okato values are dropped, and OktmoCode falls back to Code. Distinct
                // removes repeats, so two objects in one territory give one code.
                return okatos.Where(o => o != null).Select(o => o.OktmoCode ?? o.Code).Distinct().ToList();
            }
        }

        public void CreateOrUpdate(ICpTotalOkatoData cpTotalOkatoData)
        {
            try
            {
                // A null or empty Id means the record is new. Create then writes the generated Id
                // back into the data object.
                if (string.IsNullOrEmpty(cpTotalOkatoData.Id))
                    Create(cpTotalOkatoData);
                else
                    Update(cpTotalOkatoData);
            }
            catch (DbEntityValidationException ex)
            {
                // A validation error is rethrown with the message of its first failing property.
                // The new exception keeps the original's InnerException, not the original
                // exception itself.
                throw new DbEntityValidationException(ex.EntityValidationErrors.First() != null && ex.EntityValidationErrors.First().ValidationErrors.First() != null ? ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message, ex.InnerException);
            }
            catch (DbUpdateException ex)
            {
                // The message of the inner exception's inner exception is used when both exist;
                // otherwise the original message is kept.
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                // Any other exception is rethrown as a plain Exception with the same message, so
                // callers no longer see its specific type.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public void Create(ICpTotalOkatoData cpTotalOkatoData)
        {
            using (var db = new MainContext())
            {
                // The key is generated in code before the insert, so it is known without reading
                // it back from the database.
                var entity = new CpTotalOkatoEntity { Id = Common.NewGuid() };
                FillFields(cpTotalOkatoData, ref entity);
                db.CpTotalOkatos.Add(entity);
                db.SaveChanges();
                // Writing the Id back means that a later CreateOrUpdate with the same object
                // updates the row instead of inserting it again.
                cpTotalOkatoData.Id = entity.Id;
            }
        }

        public void Update(ICpTotalOkatoData cpTotalOkatoData)
        {
            using (var db = new MainContext())
            {
                // Find loads a tracked entity, and with change detection left on, SaveChanges
                // writes the properties that FillFields changed.
                var entity = db.CpTotalOkatos.Find(cpTotalOkatoData.Id);
                FillFields(cpTotalOkatoData, ref entity);
                db.SaveChanges();
            }
        }

        public void Delete(string cpTotalOkatoId)
        {
            // Only DbUpdateException is rewrapped here, in the same way as in CreateOrUpdate;
            // other errors pass through unchanged.
            try
            {
                using (var db = new MainContext())
                {
                    db.CpTotalOkatos.Remove(db.CpTotalOkatos.Find(cpTotalOkatoId));
                    db.SaveChanges();
                }
            }
            catch (DbUpdateException ex)
            {
                throw new DbUpdateException(ex.InnerException != null && ex.InnerException.InnerException != null ? ex.InnerException.InnerException.Message : ex.Message, ex.InnerException);
            }
        }

        private void FillFields(ICpTotalOkatoData data, ref CpTotalOkatoEntity entity)
        {
            // Every field is copied as given, including LineNum, which this method does not
            // compute. CalcPaymentId and OkatoId are overwritten on update as well.
            entity.LineNum = data.LineNum;
            entity.CfEsEm = data.CfEsEm;
            entity.CfEsWs = data.CfEsWs;
            entity.SAction = data.SAction;
            entity.SSocial = data.SSocial;
            entity.SSewage = data.SSewage;
            entity.CalcPaymentId = data.CalcPaymentId;
            entity.OkatoId = data.OkatoId;
            entity.BudgetClassCodeId = data.BudgetClassCodeId;
        }

        #region Авансовые платежи

        public List<T> GetCpAdvPayments<T>(string id, Func<IQueryable<CpAdvPaymentEntity>, IQueryable<T>> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                // The filter by total runs in the database before the projection, and the list is
                // built while the context is open.
                return projectionMethod(db.Set<CpAdvPaymentEntity>().Where(t => t.CpTotalOkatoId == id)).ToList();
            }
        }

        public void CreateOrUpdateCpAdvPayment(ICpAdvPaymentData data)
        {
            using (var db = new MainContext())
            {
                CpAdvPaymentEntity entity;
                // An empty Id inserts a new advance with a generated key; otherwise the stored
                // advance is loaded and overwritten. The quarters set here are the ones GetCpSum
                // subtracts in column 8.
                if (string.IsNullOrEmpty(data.Id))
                {
                    entity = new CpAdvPaymentEntity { Id = Common.NewGuid() };
                    db.Set<CpAdvPaymentEntity>().Add(entity);
                }
                else
                {
                    entity = db.Set<CpAdvPaymentEntity>().Find(data.Id);
                }
                entity.Q1 = data.Q1;
                entity.Q2 = data.Q2;
                entity.Q3 = data.Q3;
                entity.CpTotalOkatoId = data.CpTotalOkatoId;
                entity.BudgetClassCodeId = data.BudgetClassCodeId;
                db.SaveChanges();
                // The Id is written back so that the caller's object now refers to the stored row.
                data.Id = entity.Id;
            }
        }

        public void DeleteCpAdvPayment(string id)
        {
            using (var db = new MainContext())
            {
                // Find loads the advance so that Remove can mark it for deletion before
                // SaveChanges.
                db.Set<CpAdvPaymentEntity>().Remove(db.Set<CpAdvPaymentEntity>().Find(id));
                db.SaveChanges();
            }
        }

        #endregion

        #region Акты снижения

        public List<T> GetCpDecreaseActs<T>(string id, Func<IQueryable<CpDecreaseActEntity>, IQueryable<T>> projectionMethod)
        {
            using (var db = new MainContext())
            {
                db.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(db.Set<CpDecreaseActEntity>().Where(t => t.CpTotalOkatoId == id)).ToList();
            }
        }

        public void CreateOrUpdateCpDecreaseAct(ICpDecreaseActData data)
        {
            using (var db = new MainContext())
            {
                CpDecreaseActEntity entity;
                // The insert-or-update pattern here is the same as for advances.
                if (string.IsNullOrEmpty(data.Id))
                {
                    entity = new CpDecreaseActEntity { Id = Common.NewGuid() };
                    db.Set<CpDecreaseActEntity>().Add(entity);
                }
                else
                {
                    entity = db.Set<CpDecreaseActEntity>().Find(data.Id);
                }
                // Sum is the reduction that GetCpSum matches by budget code and caps at the row's
                // unadjusted payment.
                entity.Sum = data.Sum;
                entity.CpTotalOkatoId = data.CpTotalOkatoId;
                entity.BudgetClassCodeId = data.BudgetClassCodeId;
                db.SaveChanges();
                data.Id = entity.Id;
            }
        }

        public void DeleteCpDecreaseAct(string id)
        {
            using (var db = new MainContext())
            {
                // Find loads the act so that Remove can mark it for deletion before SaveChanges.
                db.Set<CpDecreaseActEntity>().Remove(db.Set<CpDecreaseActEntity>().Find(id));
                db.SaveChanges();
            }
        }

        #endregion
    }
}
