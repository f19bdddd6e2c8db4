/*
 * Reads and writes calc payment records and three kinds of child rows (sum corrections, APG
 * factors and APG expenses), opening a new MainContext in each call so that no entity or context
 * is shared between calls. Read methods turn off automatic change detection and pass the filtered
 * query or the found entity to a caller-supplied projection, which runs before the context is
 * disposed. Writes follow one create-or-update pattern: a missing Id means a new row keyed by
 * Common.NewGuid, and any other Id is loaded with Find and overwritten field by field; the new key
 * ends up in the caller's data object. Database errors are rethrown with the innermost database
 * text or, for two named unique keys, a fixed message. RecalcApg loads a payment's factors and
 * emission sums into the shared calculation object, runs it, and stores the computed coefficients
 * back in one save.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;

#endregion

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Has no fields, so the methods only share data through the database and the shared
    /// calculation object used by RecalcApg.
    /// </summary>
    public class CalcPaymentLogic : ICalcPaymentLogic
    {
        #region CalcPayment

        /// <summary>
        /// Sorts by organization Id, then report year, then report period before calling
        /// projectionMethod, so the projection receives an already ordered query and may add
        /// filters or a Select that EF turns into SQL. ToList runs the query while the context is
        /// still open; returning the deferred query instead would leave it to be enumerated after
        /// the using block has disposed the context.
        /// </summary>
        public List<T> GetCalcPayments<T>(Func<IQueryable<CalcPaymentEntity>, IQueryable<T>> projectionMethod)
        {
            using (var calcPaymentContext = new MainContext())
            {
                // Only reads, so turning off automatic change detection spares EF6 the
                // DetectChanges pass that Find, Add and similar calls otherwise run.
                calcPaymentContext.Configuration.AutoDetectChangesEnabled = false;

                return projectionMethod(
                    calcPaymentContext.CalcPayments
                                      .OrderBy(o => o.Organization.Id)
                                      .ThenBy(o => o.RptYear)
                                      .ThenBy(o => o.RptPeriod)
                    ).ToList();
            }
        }

        /// <summary>
        /// Find looks the row up by primary key and returns null for an unknown cpId, and that null
        /// reaches projectionMethod unchanged; the projection runs inside the using block, so
        /// whatever it reads from the entity is read while the context is open.
        /// </summary>
        public T GetCalcPayment<T>(string cpId, Func<CalcPaymentEntity, T> projectionMethod)
        {
            using (var calcPaymentContext = new MainContext())
            {
                calcPaymentContext.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(calcPaymentContext.CalcPayments.Find(cpId));
            }
        }

        /// <summary>
        /// A null or empty Id goes to Create, which assigns a new key; any other Id goes to Update.
        /// An exception thrown from one catch clause is not caught by the later clauses of the same
        /// try, so the rebuilt DbEntityValidationException and DbUpdateException reach the caller
        /// with their own types, while any other failure arrives as a plain Exception.
        /// </summary>
        public void CreateOrUpdate(ICalcPaymentData calcPaymentData)
        {
            try
            {
                if (String.IsNullOrEmpty(calcPaymentData.Id))
                {
                    Create(calcPaymentData);
                }
                else
                {
                    Update(calcPaymentData);
                }
            }

            catch (DbEntityValidationException dbEx)
            {
                // The new message is the first validation message of the first failing entity,
                // with the EF summary text as the fallback when that entry is null; the inner
                // exception is carried over.
                throw new DbEntityValidationException(
                    dbEx.EntityValidationErrors.First() != null && dbEx.EntityValidationErrors.First().ValidationErrors.First() != null
                        ? dbEx.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage
                        : dbEx.Message,
                    dbEx.InnerException);
            }
            catch (DbUpdateException dbEx)
            {
                // The database error text sits two exception levels below DbUpdateException, and
                // both null checks cover shorter chains. When that text names the unique
                // constraint UK_CALC_PAYMENT, the caller gets a fixed Russian message listing the
                // columns of that key; otherwise the original EF message is kept.
                throw new DbUpdateException(
                    dbEx.InnerException != null && dbEx.InnerException.InnerException != null && dbEx.InnerException.InnerException.Message.Contains("UK_CALC_PAYMENT")
                        ? "Нарушение уникальности в Отчетном периоде: Организация, Год, Период, Орган Росприроднадзора, Вид документа, Номер корректирующего расчета."
                        : dbEx.Message, dbEx.InnerException);
            }
            catch (Exception ex)
            {
                // Keeps the message and inner exception but changes the type to Exception, and the
                // stack trace of the new exception starts here.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The key is generated in code with Common.NewGuid before the insert, the fields are
        /// copied by FillFields, and the key is copied back to calcPaymentData.Id only after
        /// SaveChanges succeeds; if the save throws, calcPaymentData.Id keeps its previous value.
        /// </summary>
        public void Create(ICalcPaymentData calcPaymentData)
        {
            using (var calcPaymentContext = new MainContext())
            {
                var calcPaymentEntity = new CalcPaymentEntity
                    {
                        Id = Common.NewGuid()
                    };

                // FillFields takes the entity by ref but only sets its properties, so the local
                // still refers to the same object afterwards.
                FillFields(calcPaymentData, ref calcPaymentEntity);
                calcPaymentContext.CalcPayments.Add(calcPaymentEntity);
                calcPaymentContext.SaveChanges();

                // Lets the caller edit or reload the row it just created through the same data
                // object.
                calcPaymentData.Id = calcPaymentEntity.Id;
            }
        }

        /// <summary>
        /// Find returns the row tracked by this context; FillFields overwrites every mapped field,
        /// and SaveChanges writes the properties whose values differ from the ones loaded.
        /// </summary>
        public void Update(ICalcPaymentData calcPaymentData)
        {
            using (var calcPaymentContext = new MainContext())
            {
                var calcPaymentEntity = calcPaymentContext.CalcPayments.Find(calcPaymentData.Id);

                FillFields(calcPaymentData, ref calcPaymentEntity);
                calcPaymentContext.SaveChanges();
            }
        }

        /// <summary>
        /// Removes a calc payment by key. Only DbUpdateException is caught, and it is rebuilt with
        /// the database message two levels down, or with the EF message when the chain is shorter;
        /// other exceptions pass through unchanged.
        /// </summary>
        public void Delete(string calcPaymentId)
        {
            try
            {
                using (var calcPaymentContext = new MainContext())
                {
                    var calcPaymentEntity = calcPaymentContext.CalcPayments.Find(calcPaymentId);

                    calcPaymentContext.CalcPayments.Remove(calcPaymentEntity);
                    calcPaymentContext.SaveChanges();
                }
            }
            catch (DbUpdateException dbEx)
            {
                throw new DbUpdateException(
                    dbEx.InnerException != null && dbEx.InnerException.InnerException != null
                        ? dbEx.InnerException.InnerException.Message
                        : dbEx.Message, dbEx.InnerException);
            }
        }

        /// <summary>
        /// Copies every editable field from the data object onto the entity and leaves Id
        /// untouched, so the same method serves both Create and Update.
        /// </summary>
        private void FillFields(ICalcPaymentData calcPaymentData, ref CalcPaymentEntity calcPaymentEntity)
        {
            calcPaymentEntity.OrganizationId = calcPaymentData.OrganizationId;
            calcPaymentEntity.RPNId = calcPaymentData.RPNId;
            calcPaymentEntity.RptYear = calcPaymentData.RptYear;
            calcPaymentEntity.RptPeriod = calcPaymentData.RptPeriod;
            // A null TypeDoc is stored as 0, and any other value is cast to byte; for example,
            // TypeDoc 2 is stored as 2.
            calcPaymentEntity.TypeDoc = calcPaymentData.TypeDoc != null ? (byte) calcPaymentData.TypeDoc : (byte) 0;
            calcPaymentEntity.NumbCorRpt = calcPaymentData.NumbCorRpt;
            calcPaymentEntity.CpmState = calcPaymentData.CpmState;
            calcPaymentEntity.AddrStr = calcPaymentData.AddrStr;
            calcPaymentEntity.AppStr = calcPaymentData.AppStr;
            calcPaymentEntity.Rosprir = calcPaymentData.Rosprir;
            calcPaymentEntity.FName = calcPaymentData.FName;
            calcPaymentEntity.OrgScale = calcPaymentData.OrgScale;
            calcPaymentEntity.Phone = calcPaymentData.Phone;
            calcPaymentEntity.Chief = calcPaymentData.Chief;
            calcPaymentEntity.ChSubDoc = calcPaymentData.ChSubDoc;
            calcPaymentEntity.Acntg = calcPaymentData.Acntg;
            calcPaymentEntity.AcSubDoc = calcPaymentData.AcSubDoc;
            calcPaymentEntity.ChiefSDate = calcPaymentData.ChiefSDate;
            calcPaymentEntity.AcntgSDate = calcPaymentData.AcntgSDate;
            calcPaymentEntity.CpmClose = calcPaymentData.CpmClose;
            calcPaymentEntity.CmApgFactor = calcPaymentData.CmApgFactor;
            calcPaymentEntity.GrpApgName = calcPaymentData.GrpApgName;
            calcPaymentEntity.FactApgFactor = calcPaymentData.FactApgFactor;
            calcPaymentEntity.IntegrApgFactor = calcPaymentData.IntegrApgFactor;
            calcPaymentEntity.CcApgFactor = calcPaymentData.CcApgFactor;
            calcPaymentEntity.ApgScopeSupp = calcPaymentData.ApgScopeSupp;
            calcPaymentEntity.ApgPlanStop = calcPaymentData.ApgPlanStop;
            calcPaymentEntity.ApgSumExpenses = calcPaymentData.ApgSumExpenses;
            calcPaymentEntity.ApgYearOutput = calcPaymentData.ApgYearOutput;
            calcPaymentEntity.Performer = calcPaymentData.Performer;
            calcPaymentEntity.PerfSDate = calcPaymentData.PerfSDate;
            calcPaymentEntity.CfNd = calcPaymentData.CfNd;
            calcPaymentEntity.CfVr = calcPaymentData.CfVr;
            calcPaymentEntity.CfL = calcPaymentData.CfL;
        }

        #endregion CalcPayment

        #region CpSumCorrect

        /// <summary>
        /// Returns the sum-correction rows whose CalcPaymentId equals id, through the caller's
        /// projection; an unmatched id gives an empty list, and no order is applied here.
        /// </summary>
        public List<T> GetCpSumCorrects<T>(string id, Func<IQueryable<CpSumCorrectEntity>, IQueryable<T>> projectionMethod)
        {
            using (var cpSumCorrectContext = new MainContext())
            {
                cpSumCorrectContext.Configuration.AutoDetectChangesEnabled = false;

                var ret = projectionMethod(cpSumCorrectContext.CpSumCorrects.Where(t => t.CalcPaymentId == id)).ToList();
                return ret;
            }
        }

        /// <summary>
        /// Only a null Id counts as new here, whereas CreateOrUpdate also treats an empty string as
        /// new. The new entity is added to the set before its fields are assigned, and the insert
        /// still carries the assigned values because SaveChanges runs DetectChanges first.
        /// </summary>
        public void CreateOrUpdateCpSumCorrect(ICpSumCorrectData data)
        {
            try
            {
                using (var cpSumCorrectContext = new MainContext())
                {
                    CpSumCorrectEntity entity;

                    if (data.Id == null)
                    {
                        // The key comes from Common.NewGuid, so it is known before the insert.
                        entity = new CpSumCorrectEntity {Id = Common.NewGuid()};
                        cpSumCorrectContext.CpSumCorrects.Add(entity);
                    }
                    else
                    {
                        entity = cpSumCorrectContext.CpSumCorrects.Find(data.Id);
                    }

                    // Kind also picks the wording of the uniqueness message in the
                    // DbUpdateException handler below.
                    entity.Kind= data.Kind;
                    entity.WSType = data.WSType;
                    entity.CalcPaymentId = data.CalcPaymentId;
                    entity.OrgPollutantId = data.OrgPollutantId;
                    entity.CObjectId = data.CObjectId;

                    cpSumCorrectContext.SaveChanges();
                    // The new key is handed back only after a successful save, so after a failure
                    // data.Id is still null and the next call inserts again.
                    if (data.Id == null)
                    {
                        data.Id = entity.Id;
                    }
                }
            }
            catch (DbUpdateException dbEx)
            {
                // A violation of UK_CP_SUM_CORRECT becomes a message saying that a row with this
                // object already exists; Kind 3 ends it with one wording and any other Kind with
                // the other, so a duplicate with Kind 3 gets the first ending and one with Kind 1
                // the second.
                throw new DbUpdateException(
                    dbEx.InnerException != null && dbEx.InnerException.InnerException != null && dbEx.InnerException.InnerException.Message.Contains("UK_CP_SUM_CORRECT")
                        ? $"Уже есть строка с таким объектом и {(data.Kind==3?"классом опасности.":"ЗВ.")}"
                        : dbEx.Message, dbEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Database errors become PelveRelDbException, built from the innermost available message,
        /// the original exception and the context; any other error is rebuilt as a plain Exception
        /// with the same message and inner exception.
        /// </summary>
        public void DeleteCpSumCorrect(string Id)
        {
            using (var cpSumCorrectContext = new MainContext())
            {
                try
                {
                    var sumCorrect = cpSumCorrectContext.CpSumCorrects.Find(Id);

                    cpSumCorrectContext.CpSumCorrects.Remove(sumCorrect);
                    cpSumCorrectContext.SaveChanges();
                }
                catch (DbUpdateException dbEx)
                {
                    // This is thrown inside the using block, so the context passed to
                    // PelveRelDbException is still alive while the exception is built.
                    throw new PelveRelDbException(dbEx.InnerException != null && dbEx.InnerException.InnerException != null
                                                    ? dbEx.InnerException.InnerException.Message
                                                    : dbEx.Message, dbEx, cpSumCorrectContext);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex.InnerException);
                }
            }
        }

        #endregion CpSumCorrect

        #region Factors

        /// <summary>
        /// Returns every factor row of the payment, both those bound to an object (CObjectId set)
        /// and organization-level ones (CObjectId null), through the caller's projection.
        /// </summary>
        public List<T> GetFactors<T>(string id, Func<IQueryable<CpApgFactorEntity>, IQueryable<T>> projectionMethod)
        {
            using (var CpApgFactorContext = new MainContext())
            {
                CpApgFactorContext.Configuration.AutoDetectChangesEnabled = false;

                var ret = projectionMethod(CpApgFactorContext.CpApgFactors.Where(t =>
                    t.CalcPaymentId == id)).ToList();
                return ret;
            }
        }

        /// <summary>
        /// Narrows the factor rows to one calc payment and one object, matched on both
        /// CalcPaymentId and CObjectId.
        /// </summary>
        public List<T> GetFactorsForAPG<T>(string cpId, string objId, Func<IQueryable<CpApgFactorEntity>, IQueryable<T>> projectionMethod)
        {
            using (var CpApgFactorContext = new MainContext())
            {
                CpApgFactorContext.Configuration.AutoDetectChangesEnabled = false;

                var ret = projectionMethod(CpApgFactorContext.CpApgFactors.Where(t =>
                    t.CalcPaymentId == cpId && t.CObjectId == objId)).ToList();
                return ret;
            }
        }
        /// <summary>
        /// For a new row the key is written to data.Id before SaveChanges, so the caller's object
        /// carries it during the save and keeps it even if the save throws. Errors are rebuilt with
        /// the innermost database message and no constraint-specific text.
        /// </summary>
        public void CreateOrUpdateFactor(IApgFactorData data)
        {
            try
            {
                using (var CpApgFactorContext = new MainContext())
                {
                    CpApgFactorEntity entity;

                    if (data.Id == null)
                    {
                        // Same key source as the other inserts, Common.NewGuid.
                        data.Id = Common.NewGuid();
                        entity = new CpApgFactorEntity {Id = data.Id};
                        CpApgFactorContext.CpApgFactors.Add(entity);
                    }
                    else
                    {
                        entity = CpApgFactorContext.CpApgFactors.Find(data.Id);
                    }

                    // Fields are filled after Add, as for sum corrections; the insert uses the
                    // values present when SaveChanges runs.
                    FillFieldsFactor(data, ref entity);
                    CpApgFactorContext.SaveChanges();
                    
                }
            }
            catch (DbUpdateException dbEx)
            {
                throw new DbUpdateException(
                    dbEx.InnerException != null && dbEx.InnerException.InnerException != null
                        ? dbEx.InnerException.InnerException.Message
                        : dbEx.Message, dbEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Same delete and error pattern as DeleteCpSumCorrect, applied to a factor row.
        /// </summary>
        public void DeleteFactor(string Id)
        {
            using (var CpApgFactorContext = new MainContext())
            {
                try
                {
                    var factorEntity = CpApgFactorContext.CpApgFactors.Find(Id);

                    CpApgFactorContext.CpApgFactors.Remove(factorEntity);
                    CpApgFactorContext.SaveChanges();
                }
                catch (DbUpdateException dbEx)
                {
                    throw new PelveRelDbException(dbEx.InnerException != null && dbEx.InnerException.InnerException != null
                                                    ? dbEx.InnerException.InnerException.Message
                                                    : dbEx.Message, dbEx, CpApgFactorContext);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Copies the input fields and also the computed ones (STotal, Stk, STotalI, StkI,
        /// BurningZle, BurningZm, STotalWoRegSys) that RecalcApg writes, so saving a factor through
        /// here stores whatever values the data object holds for them.
        /// </summary>
        private void FillFieldsFactor(IApgFactorData FactorData, ref CpApgFactorEntity FactorEntity)
        {
            FactorEntity.Output = FactorData.Output;
            FactorEntity.Burning = FactorData.Burning;
            FactorEntity.ScopeSupp = FactorData.ScopeSupp;
            FactorEntity.PlanStop = FactorData.PlanStop;
            FactorEntity.InitialDev = FactorData.InitialDev;
            FactorEntity.VcNonHc = FactorData.VcNonHc;
            FactorEntity.RegSys = FactorData.RegSys;
            FactorEntity.FactFactor = FactorData.FactFactor;
            FactorEntity.STotal = FactorData.STotal;
            FactorEntity.Stk = FactorData.Stk;
            FactorEntity.STotalI = FactorData.STotalI;
            FactorEntity.StkI = FactorData.StkI;
            FactorEntity.BurningZle = FactorData.BurningZle;
            FactorEntity.BurningZm = FactorData.BurningZm;
            FactorEntity.DeplLev = FactorData.DeplLev;
            FactorEntity.SumExpenses = FactorData.SumExpenses;
            FactorEntity.YearOutput = FactorData.YearOutput;
            FactorEntity.STotalWoRegSys = FactorData.STotalWoRegSys;
            FactorEntity.Using = FactorData.Using;
            FactorEntity.TechLosses = FactorData.TechLosses;
            FactorEntity.CalcPaymentId = FactorData.CalcPaymentId;
            FactorEntity.CObjectId = FactorData.CObjectId;
            FactorEntity.OrganizationId = FactorData.OrganizationId;
        }

        #endregion Factors

        #region Expenses

        /// <summary>
        /// Returns the expense rows whose CalcPaymentId equals id, through the caller's projection
        /// and without ordering.
        /// </summary>
        public List<T> GetExpenses<T>(string id, Func<IQueryable<CpApgExpenseEntity>, IQueryable<T>> projectionMethod)
        {
            using (var CpApgExpenseContext = new MainContext())
            {
                CpApgExpenseContext.Configuration.AutoDetectChangesEnabled = false;

                var ret = projectionMethod(CpApgExpenseContext.CpApgExpenses.Where(t =>
                    t.CalcPaymentId == id)).ToList();
                return ret;
            }
        }

        /// <summary>
        /// Mirrors CreateOrUpdateFactor for expense rows: a null Id gets a new key written to
        /// data.Id before the save, any other Id is loaded with Find, and FillFieldsExpense
        /// overwrites the fields.
        /// </summary>
        public void CreateOrUpdateExpense(IApgExpenseData data)
        {
            try
            {
                using (var CpApgExpenseContext = new MainContext())
                {
                    CpApgExpenseEntity entity;

                    if (data.Id == null)
                    {
                        data.Id = Common.NewGuid();
                        entity = new CpApgExpenseEntity {Id = data.Id};
                        CpApgExpenseContext.CpApgExpenses.Add(entity);
                    }
                    else
                    {
                        entity = CpApgExpenseContext.CpApgExpenses.Find(data.Id);
                    }

                    FillFieldsExpense(data, ref entity);
                    CpApgExpenseContext.SaveChanges();

                }
            }
            catch (DbUpdateException dbEx)
            {
                throw new DbUpdateException(
                    dbEx.InnerException != null && dbEx.InnerException.InnerException != null
                        ? dbEx.InnerException.InnerException.Message
                        : dbEx.Message, dbEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Same delete and error pattern as DeleteCpSumCorrect, applied to an expense row.
        /// </summary>
        public void DeleteExpense(string Id)
        {
            using (var CpApgExpenseContext = new MainContext())
            {
                try
                {
                    var expenseEntity = CpApgExpenseContext.CpApgExpenses.Find(Id);

                    CpApgExpenseContext.CpApgExpenses.Remove(expenseEntity);
                    CpApgExpenseContext.SaveChanges();
                }
                catch (DbUpdateException dbEx)
                {
                    throw new PelveRelDbException(dbEx.InnerException != null && dbEx.InnerException.InnerException != null
                                                    ? dbEx.InnerException.InnerException.Message
                                                    : dbEx.Message, dbEx, CpApgExpenseContext);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Copies the description fields, the four sums Sum1 to Sum4, and the owning payment and
        /// organization keys; Id is left unchanged.
        /// </summary>
        private void FillFieldsExpense(IApgExpenseData expensesData, ref CpApgExpenseEntity expensesEntity)
        {
            expensesEntity.ObjName = expensesData.ObjName;
            expensesEntity.ObjPurpose = expensesData.ObjPurpose;
            expensesEntity.Type = expensesData.Type;
            expensesEntity.DocDetails = expensesData.DocDetails;
            expensesEntity.MasteredExpend = expensesData.MasteredExpend;
            expensesEntity.Sum1 = expensesData.Sum1;
            expensesEntity.Sum2 = expensesData.Sum2;
            expensesEntity.Sum3 = expensesData.Sum3;
            expensesEntity.Sum4 = expensesData.Sum4;
            expensesEntity.CalcPaymentId = expensesData.CalcPaymentId;
            expensesEntity.OrganizationId = expensesData.OrganizationId;
        }
        #endregion Expenses

        #region Other

        /// <summary>
        /// Each method in this region takes the Id of a CpTotalOkato row, finds it, and follows its
        /// CalcPayment navigation inside the open context to the parent payment. This one returns
        /// that payment's CpmClose flag.
        /// </summary>
        public bool IsCalcPaymentClose(string cpTotalOkatoId)
        {
            using (var rptContext = new MainContext())
            {
                rptContext.Configuration.AutoDetectChangesEnabled = false;

                return rptContext.CpTotalOkatos.Find(cpTotalOkatoId).CalcPayment.CpmClose;
            }
        }

        /// <summary>
        /// Returns the parent payment's RptPeriod through the same CpTotalOkato lookup.
        /// </summary>
        public int GetRptPeriodIdByTotalOkatoId(string cpTotalOkatoId)
        {
            using (var rptContext = new MainContext())
            {
                rptContext.Configuration.AutoDetectChangesEnabled = false;

                var rptPeriod = rptContext.CpTotalOkatos.Find(cpTotalOkatoId).CalcPayment.RptPeriod;

                return rptPeriod;
            }
        }

        /// <summary>
        /// True only when the parent payment's OrgScale lies in the closed range 3 to 5: values 3,
        /// 4 and 5 give true, and 2 or 6 give false.
        /// </summary>
        public bool IsOrgScale(string cpTotalOkatoId)
        {
            using (var rptContext = new MainContext())
            {
                rptContext.Configuration.AutoDetectChangesEnabled = false;

                var orgSclae = rptContext.CpTotalOkatos.Find(cpTotalOkatoId).CalcPayment.OrgScale;

                return orgSclae >= 3 && orgSclae <= 5;
            }
        }

        /// <summary>
        /// Passes the parent payment to the caller's projection inside the using block, so the
        /// projection reads it while the context is open.
        /// </summary>
        public T GetRptPeriodIsClose<T>(string cpTotalOkatoId, Func<CalcPaymentEntity, T> projectionMethod)
        {
            using (var calcPaymentContext = new MainContext())
            {
                calcPaymentContext.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(calcPaymentContext.CpTotalOkatos.Find(cpTotalOkatoId).CalcPayment);
            }
        }

        #endregion Other

        #region Расчет показателей ПНГ

        /// <summary>
        /// Пересчитывает показатели сжигания ПНГ (ф. 6ПВК): расчет платы загружается в ядро вместе
        /// с показателями объектов и организаций и с суммами выбросов стационарных объектов и ПНГ,
        /// ядро вычисляет коэффициенты, а они записываются в расчет (cp и БД) и в показатели.
        /// </summary>
        public void RecalcApg(ICalcPaymentData cp)
        {
            // Order matters: CLLoadMainCalc loads the payment into the shared calculation held by
            // Common.CLMain, and only afterwards does GetMainCalc return that loaded calculation,
            // which other code can also reach.
            TheBusinessLayer.CalculateLogic.CLLoadMainCalc(cp.Id, true);
            var calc = Common.CLMain.GetMainCalc();
            // The polluter organization and total OKATO lists are emptied so that the entries
            // added below replace what the load put there; object-bound polluters are not cleared,
            // because they are looked up rather than added.
            calc.ClearApgPolluterOrgs();
            calc.ClearTotalOkato();

            using (var context = new MainContext())
            {
                // The factor rows are materialized and stay tracked by this context; the same list
                // receives the results after DoApgCalc, so the final SaveChanges stores them.
                var factors = context.CpApgFactors.Where(t => t.CalcPaymentId == cp.Id).ToList();
                foreach (var factor in factors)
                {
                    // A row with CObjectId is matched to a polluter object already in the loaded
                    // calculation by its factor Id; a row without one becomes a new
                    // organization-level polluter. In both cases APG_ID is set to factor.Id, and
                    // the results are found again by that value after the calculation.
                    var polluter = factor.CObjectId != null ? calc.GetApgPolluterObject(factor.Id) : calc.AddNewApgPolluterOrg();
                    polluter.APG_ID = factor.Id;
                    polluter.ORG_ID = factor.OrganizationId;
                    polluter.OBJ_ID = factor.CObjectId;
                    // Null amounts become 0 before conversion, so a missing Output enters the
                    // calculation as 0.0; InitialDev and RegSys are passed as they are.
                    polluter.APG_OUTPUT = Convert.ToDouble(factor.Output ?? 0);
                    polluter.APG_BURNING = Convert.ToDouble(factor.Burning ?? 0);
                    polluter.APG_SCOPE_SUPP = Convert.ToDouble(factor.ScopeSupp ?? 0);
                    polluter.APG_PLAN_STOP = factor.PlanStop ?? 0;
                    polluter.APG_INITIAL_DEV = factor.InitialDev;
                    polluter.APG_REG_SYS = factor.RegSys;
                    polluter.APG_VC_NONHC = Convert.ToDouble(factor.VcNonHc ?? 0);
                    polluter.APG_DEPL_LEV = Convert.ToDouble(factor.DeplLev ?? 0);
                    polluter.APG_SUM_EXPENSES = Convert.ToDouble(factor.SumExpenses ?? 0);
                    polluter.APG_YEAR_OUTPUT = Convert.ToDouble(factor.YearOutput ?? 0);
                }

                // Суммы выбросов по объектам всех ОКАТО расчета.
                foreach (var totalOkato in context.CpTotalOkatos.Where(t => t.CalcPaymentId == cp.Id).ToList())
                {
                    // One calculation entry is added for each CpTotalOkato of the payment,
                    // identified by that row's Id.
                    var tok = calc.AddNewTotalOkato();
                    tok.TOK_ID = totalOkato.Id;
                    // Only emission rows tied to an object are sent, and each one's fact rows are
                    // loaded with a separate query.
                    foreach (var emiss in context.CpStatObjEmisses.Where(t => t.CpTotalOkatoId == totalOkato.Id && t.CObjectId != null).ToList())
                    {
                        var facts = context.CpStatObjEmissFacts.Where(t => t.CpStatObjEmissId == emiss.Id).ToList();
                        // ApgEmiss chooses the branch: 0 adds a stationary object type whose facts
                        // supply S_EMISS, and any other value adds an APG object type whose facts
                        // supply SUMAPG from SEmiss and SUMLIMG from SumLimG, with a null SumLimG
                        // sent as 0.
                        if (emiss.ApgEmiss == 0)
                        {
                            var stat = tok.AddNewObjTypeStat();
                            stat.OBT_ID = emiss.Id;
                            stat.OBJ_ID = emiss.CObjectId;
                            foreach (var fact in facts)
                            {
                                var pollution = stat.AddNewStatPollution();
                                pollution.SEF_ID = fact.Id;
                                pollution.S_EMISS = Convert.ToDouble(fact.SEmiss);
                            }
                        }
                        else
                        {
                            var apg = tok.AddNewObjTypeApg();
                            apg.OBT_ID = emiss.Id;
                            apg.OBJ_ID = emiss.CObjectId;
                            foreach (var fact in facts)
                            {
                                var pollution = apg.AddNewApgPollution();
                                pollution.AGF_ID = fact.Id;
                                pollution.SUMLIMG = Convert.ToDouble(fact.SumLimG ?? 0);
                                pollution.SUMAPG = Convert.ToDouble(fact.SEmiss);
                            }
                        }
                    }
                }

                // Runs the calculation on everything loaded and added above; every value read
                // below is taken after this call.
                calc.DoApgCalc();

                // CF_Z goes to IntegrApgFactor, FACT_APG_FACTOR to FactApgFactor and CF_I to
                // CcApgFactor, each converted from double to decimal. They are set on the caller's
                // cp, so the caller sees them without reloading, and on the tracked entity so that
                // they are saved.
                cp.IntegrApgFactor = Convert.ToDecimal(calc.CF_Z);
                cp.FactApgFactor = Convert.ToDecimal(calc.FACT_APG_FACTOR);
                cp.CcApgFactor = Convert.ToDecimal(calc.CF_I);
                var entity = context.CalcPayments.Find(cp.Id);
                entity.IntegrApgFactor = cp.IntegrApgFactor;
                entity.FactApgFactor = cp.FactApgFactor;
                entity.CcApgFactor = cp.CcApgFactor;

                // Second pass over the same tracked factor rows: object-bound rows are found with
                // GetApgPolluterObject and organization-level rows with GetApgPolluterOrg, both by
                // the factor Id used as APG_ID, and seven computed results are copied back as
                // decimals.
                foreach (var factor in factors)
                {
                    var polluter = factor.CObjectId != null ? calc.GetApgPolluterObject(factor.Id) : calc.GetApgPolluterOrg(factor.Id);
                    factor.STotal = Convert.ToDecimal(polluter.APG_STOTAL);
                    factor.Stk = Convert.ToDecimal(polluter.APG_STK);
                    factor.STotalI = Convert.ToDecimal(polluter.APG_STOTAL_I);
                    factor.StkI = Convert.ToDecimal(polluter.APG_STK_I);
                    factor.BurningZle = Convert.ToDecimal(polluter.APG_BURNING_ZLE);
                    factor.BurningZm = Convert.ToDecimal(polluter.APG_BURNING_ZM);
                    factor.STotalWoRegSys = Convert.ToDecimal(polluter.APG_STOTAL_WOREG_SYS);
                }
                // One SaveChanges stores the three payment coefficients and every factor result in
                // one transaction, so if it throws none of them reach the database, although cp
                // already holds the new coefficients.
                context.SaveChanges();
            }
        }

        #endregion
    }
}
