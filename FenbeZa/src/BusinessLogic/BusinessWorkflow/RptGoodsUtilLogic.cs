using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using FenbeZa.BusinessLayer.BusinessEntities;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Reads, creates and updates goods-utilization reports and fills their lines from the
    /// packaging report of the same organization, year, OKATO and RPN.
    /// </summary>
    public class RptGoodsUtilLogic : IRptGoodsUtilLogic
    {
        #region Реализация методов интерфейса

        /// <summary>
        /// Получить данные.
        /// </summary>
        /// <typeparam name="T">Тип проекции возвращаемого результата.</typeparam>
        /// <param name="id">идентификатор записи.</param>
        /// <param name="projectionMethod">Метод, который определяет проекцию данных.</param>
        /// <returns>Запись или проекция записи.</returns>
        public T GetRptGoodsUtil<T>(string id, Func<RptGoodsUtilEntity, T> projectionMethod)
        {
            using (var context = new MainContext())
            {
                // Change tracking is turned off because these contexts only read; any edit made to
                // a returned entity would not be saved.
                context.Configuration.AutoDetectChangesEnabled = false;

                var Rpt = context.RptGoodsUtils.Find(id);

                // Find gives null for an unknown id, so the projection must accept a null entity.
                return projectionMethod(Rpt);
            }
        }

        /// <summary>
        /// Получить список данных.
        /// </summary>
        /// <typeparam name="T">Тип проекции возвращаемого результата.</typeparam>
        /// <param name="projectionMethod">Метод, который определяет проекцию данных.</param>
        /// <returns>Список записей или проекция записей.</returns>
        public List<T> GetRptGoodsUtils<T>(Func<IQueryable<RptGoodsUtilEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                
                var query = projectionMethod(context.RptGoodsUtils);

                // The projection runs against the database here, inside the context's lifetime;
                // the caller receives an already materialized list.
                return query.ToList();
            }
        }

        public List<T> GetRptGoodsUtilsByOrg<T>(string orgId, Func<IQueryable<RptGoodsUtilEntity>, IQueryable<T>> projectionMethod)
        {
            using (var context = new MainContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;

                // The organization filter is applied before the caller's projection, so the
                // projection can only narrow the result.
                var query = projectionMethod(context.RptGoodsUtils.Where(t => t.Organization.Id == orgId));

                return query.ToList();
            }
        }

        /// <summary>
        /// Создать или обновить данные.
        /// </summary>
        /// <param name="data">Данные.</param>
        public void CreateOrUpdate(IRptBase data)
        {
            try
            {
                // A null or empty Id means a new report; any other value must already exist in the
                // database or Update fails.
                if (string.IsNullOrEmpty(data.Id))
                    Create(data);
                else
                    Update(data);
            }
            catch (DbEntityValidationException ex)
            {
                // Only the first validation message of the first entity is kept, and the other
                // errors are dropped. Calling First on an empty error collection itself throws.
                throw new DbEntityValidationException(ex.EntityValidationErrors.First() != null && ex.EntityValidationErrors.First().ValidationErrors.First() != null ? ex.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : ex.Message);
            }
            catch (Exception ex)
            {
                // Only the message is kept, so the original exception type and stack trace are not
                // passed to the caller.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Создать данные.
        /// </summary>
        /// <param name="data">Данные.</param>
        public void Create(IRptBase data)
        {
            using (var mainContext = new MainContext())
            {
                //Создать объект для сохранения
                var dataCreate = new RptGoodsUtilEntity { Id = Common.NewGuid() };

                //Заполнить базовые поля
                BaseRptEntity baseData = dataCreate;
                // FillBaseFields receives the base-type reference, so the new entity must be
                // filled before it is added and saved.
                TheBusinessLayer.RptBaseLogic.FillBaseFields(data, ref baseData);

                mainContext.RptGoodsUtils.Add(dataCreate);
                // The id is written back to data only after SaveChanges succeeds; when saving
                // throws, data.Id stays empty.
                mainContext.SaveChanges();

                //Передается весь документ - обязательно установить ссылку на него.
                data.Id = dataCreate.Id;
            }
        }

        /// <summary>
        /// Обновить данные.
        /// </summary>
        /// <param name="data">Данные.</param>
        public void Update(IRptBase data)
        {
            using (var mainContext = new MainContext())
            {
                //Получить объект по ссылке            
                BaseRptEntity dataUpdate = mainContext.RptGoodsUtils.Find(data.Id);

                //Заполнить базовые поля
                TheBusinessLayer.RptBaseLogic.FillBaseFields(data, ref dataUpdate);

                //Сохранить изменения
                mainContext.SaveChanges();
            }
        }

        /// <summary>
        /// Процедура создает записи в утилизации по информации об упаковке
        /// </summary>
        /// <param name="rptId"></param>
        public void AutoCreateFacts(string rptId)
        {
            using (var mainContext = new MainContext())
            {
                //Получить утилизацию
                var Rpt = mainContext.RptGoodsUtils.Find(rptId);

                //Получить упаковку
                var RptGoods = mainContext.RptGoods.FirstOrDefault(t => t.OrganizationId == Rpt.OrganizationId
                    && t.DocYear == Rpt.DocYear
                    && t.RptOkatoId == Rpt.RptOkatoId
                    && t.RPNId == Rpt.RPNId);

                // With no packaging report for the same organization, year, OKATO and RPN, nothing
                // is created or recalculated and the utilization report stays as it was.
                if (RptGoods == null)
                    return;

                //Пересоздание записей
                if (Rpt.DocYear > 2017)
                    CreateFacts(Rpt, RptGoods, mainContext);
                else
                    CreateFactsOld(Rpt, RptGoods, mainContext);
            }
        }

        /// <summary>
        /// Основной алгоритм разнесения по группам упаковки для отчетов с 2018 г
        /// </summary>
        /// <param name="Rpt">Отчет по утилизации.</param>
        /// <param name="RptGoods">Отчет по ТиУ.</param>
        /// <param name="mainContext">Контекст подключения.</param>
        private void CreateFacts(RptGoodsUtilEntity Rpt, RptGoodsEntity RptGoods, MainContext mainContext)
        {
            //Группировать факты отчета по упаковкам и коду ОКПД-ТН ВЭД
            foreach (var fg in RptGoods.RptGoodsFacts.GroupBy(t => new { t.GroupId, t.PackMaterialId, t.OkpdId, t.TnvdId, t.ProductType, t.UnitMeasureId }))
            {
                //Тут уже гарантированы одинаковость по П/Ч-код - отыскивать дубли нет смысла
                var ent = Rpt.RptGoodsUtilFacts.FirstOrDefault(t => t.GroupId == fg.Key.GroupId 
                    && t.PackMaterialId == fg.Key.PackMaterialId 
                    && t.OkpdId == fg.Key.OkpdId 
                    && t.TnvdId == fg.Key.TnvdId 
                    && t.ProductType == fg.Key.ProductType 
                    && t.UnitMeasureId == fg.Key.UnitMeasureId);

                //Создать объект для сохранения
                if (ent == null)
                {
                    // A new line is created only once per group key; Util is set here and nowhere
                    // else, so on a rerun an existing line keeps its norm.
                    ent = new RptGoodsUtilFactEntity
                    {
                        Id = Common.NewGuid(),
                        RptGoodsUtilId = Rpt.Id,
                        GroupId = fg.Key.GroupId, //2.2.1.
                        PackMaterialId = fg.Key.PackMaterialId, //2.2.1.8.
                        OkpdId = fg.Key.OkpdId, //3
                        TnvdId = fg.Key.TnvdId, //3.2.1.
                        ProductType = fg.Key.ProductType, //6
                        UnitMeasureId = fg.Key.UnitMeasureId, //7
                    };
                    // The norm is looked up by packaging group and year; a null GroupId is passed
                    // as 0. The lookup returns an id, and Find gives null when no such norm
                    // exists, which makes the Util.Ratio reads below throw.
                    ent.Util = mainContext.Utils.Find(TheBusinessLayer.RptBaseLogic.GetUtil(ent.GroupId ?? 0, Rpt.DocYear, t => t.Id));

                    // Adding the line to the report's collection is enough for it to be inserted
                    // by the single SaveChanges at the end.
                    Rpt.RptGoodsUtilFacts.Add(ent);
                }
                ent.RePackValue = fg.Sum(t => t.RePackValue ?? 0); //2.2.1.12. Масса перерабатываемого пакетов,упаковочного материала из группы материалов, кг с учетом НРМПТ

                //Обороты в упаковках
                if (ent.ProductType == (byte)RptGoodsProductType.Goods)
                {
                    // Goods lines take goods mass, other lines take packaging mass, so the
                    // same column 7 holds different source figures depending on ProductType.
                    ent.GoodsValue = fg.Sum(t => t.GoodsValue ?? 0); //7    Масса товаров, упакованных в потребительскую тару, кг
                }
                else
                {
                    ent.GoodsValue = fg.Sum(t => t.PackValue ?? 0); //7    Масса товаров, упакованных в потребительскую тару, кг
                    // The lower coefficient must be set before RePackLCValue, and RePackLCValue
                    // and PackValue before TotalPackValue, because each call reads the values set
                    // just above it.
                    ent.LowerCoeff = TheBusinessLayer.RptGoodsUtilFactLogic.CalcLowerCoeff(ent.RePackRatio);
                    ent.RePackLCValue = TheBusinessLayer.RptGoodsUtilFactLogic.CalcRePackLC(ent.RePackValue, ent.Util.Ratio, ent.LowerCoeff); //8	Масса переработанных пакетов, упаковочного материала из классификационных групп материалов, шт (кг), кг (м3),с учетом НРМПТ
                    ent.PackValue = TheBusinessLayer.RptGoodsUtilFactLogic.CalcPack(ent.GoodsValue, ent.RePackValue, ent.Util.Ratio); //9	Масса упакованных товаров, упакованных в потребительскую тару, кг
                    ent.TotalPackValue = TheBusinessLayer.RptGoodsUtilFactLogic.CalcTotalPack(ent.RePackLCValue, ent.PackValue); //10	Масса упаковки (упакованных товаров), используемой (ых) юридическим лицом, осуществляющим деятельность по производству и(или) импорту и(или) экспорту товаров, масса которых входит в установленные нормативы утилизации отходов от использования товаров, в том числе упакованных товаров, кг (11=8+9)
                }

                //Требуется пересчитать в двух случаях:
                //1. Изменилась единица измерения
                //2. Коэффициент зависит от единиц измерения и в случае изменения переданных значений коэф пересчитывается.

                ent.UtilGoods = TheBusinessLayer.RptGoodsUtilFactLogic.CalcUtilGoods(ent.GoodsValue, ent.Util.Ratio, ent.UnitMeasureId); //(7) Масса товаров, упакованных в потребительскую тару, использованной при производстве товаров с учетом НРМПТ, приведенная в соответствии с установленными нормативами утилизации отходов от использования товаров, кг
                //Обороты в упаковках
                var wastes = TheBusinessLayer.RptGoodsUtilFactLogic.CalcWaste(ent.ProductType == (byte)RptGoodsProductType.Goods ? ent.UtilGoods : ent.TotalPackValue, ent.GoodsUtilValue); //11    Оборотные отходы от использования товаров (части товаров), упакованных или не упакованных в потребительскую тару, нормативы утилизации которых установлены п.1 Правил, кг (12=11-7).
                // CalcWaste returns two values: index 0 goes to WasteUtilValue and index 1 to
                // WasteNNUtilValue; swapping the order would swap the two columns.
                ent.WasteUtilValue = wastes[0];
                ent.WasteNNUtilValue = wastes[1];
            }

            //Сохранить КЭФ
            mainContext.SaveChanges();
        }

        /// <summary>
        /// Алгоритм разнесения по коду ОКПД-ТН ВЭД для отчетов до 2018 г
        /// </summary>
        /// <param name="Rpt">Отчет по утилизации.</param>
        /// <param name="RptGoods">Отчет по ТиУ.</param>
        /// <param name="mainContext">Контекст подключения.</param>
        private void CreateFactsOld(RptGoodsUtilEntity Rpt, RptGoodsEntity RptGoods, MainContext mainContext)
        {
            //Группировать факты отчета по упаковкам и коду ОКПД-ТН ВЭД
            foreach (var fg in RptGoods.RptGoodsFacts.GroupBy(t => new { t.OkpdId, t.TnvdId, t.ProductType, t.UnitMeasureId }))
            {
                //Тут уже гарантированы одинаковость по П/Ч-код - отыскивать дубли нет смысла
                var ent = Rpt.RptGoodsUtilFacts.FirstOrDefault(t => t.OkpdId == fg.Key.OkpdId && t.TnvdId == fg.Key.TnvdId && t.ProductType == fg.Key.ProductType && t.UnitMeasureId == fg.Key.UnitMeasureId);

                //Создать объект для сохранения
                if (ent == null)
                {
                    // Before 2018 lines are keyed without group and material, so several packaging
                    // groups with the same OKPD/TNVD code, type and unit fold into one line.
                    ent = new RptGoodsUtilFactEntity { Id = Common.NewGuid(), RptGoodsUtilId = Rpt.Id, OkpdId = fg.Key.OkpdId, TnvdId = fg.Key.TnvdId, ProductType = fg.Key.ProductType, UnitMeasureId = fg.Key.UnitMeasureId };
                    //Получить нормативы утилизации: без кода ТН ВЭД используется код ОКПД, иначе код ТН ВЭД
                    var Id = (byte)(ent.TnvdId == null ? 1 : 2);
                    // The first argument selects the classifier: 1 means the norm is looked up by
                    // OKPD code when no TNVD code is given, 2 means by TNVD code.
                    ent.Util = mainContext.Utils.Find(TheBusinessLayer.RptBaseLogic.GetUtil(Id, Id == 1 ? ent.OkpdId : ent.TnvdId, Rpt.DocYear, t => t.Id));

                    Rpt.RptGoodsUtilFacts.Add(ent);
                }

                //Обороты в упаковках
                if (ent.ProductType == (byte)RptGoodsProductType.Goods)
                {
                    ent.GoodsValue = fg.Sum(t => t.GoodsValue ?? 0); //7    Масса товаров, упакованных в потребительскую тару, кг
                }
                else
                {
                    ent.GoodsValue = fg.Sum(t => t.PackValue ?? 0); //7    Масса товаров, упакованных в потребительскую тару, кг
                    // RePackValue is refreshed on every run here, but only for lines that are not
                    // goods.
                    ent.RePackValue = fg.Sum(t => t.RePackValue ?? 0); //2.2.1.12. Масса перерабатываемого пакетов,упаковочного материала из группы материалов, кг с учетом НРМПТ
                    ent.LowerCoeff = TheBusinessLayer.RptGoodsUtilFactLogic.CalcLowerCoeff(ent.RePackRatio);
                    ent.RePackLCValue = TheBusinessLayer.RptGoodsUtilFactLogic.CalcRePackLC(ent.RePackValue, ent.Util.Ratio, ent.LowerCoeff); //8	Масса переработанных пакетов, упаковочного материала из классификационных групп материалов, шт (кг), кг (м3),с учетом НРМПТ
                    ent.PackValue = TheBusinessLayer.RptGoodsUtilFactLogic.CalcPack(ent.GoodsValue, ent.RePackValue, ent.Util.Ratio); //9	Масса упакованных товаров, упакованных в потребительскую тару, кг
                    ent.TotalPackValue = TheBusinessLayer.RptGoodsUtilFactLogic.CalcTotalPack(ent.RePackLCValue, ent.PackValue); //10	Масса упаковки (упакованных товаров), используемой (ых) юридическим лицом, осуществляющим деятельность по производству и(или) импорту и(или) экспорту товаров, масса которых входит в установленные нормативы утилизации отходов от использования товаров, в том числе упакованных товаров, кг (11=8+9)
                }

                //Требуется пересчитать в двух случаях:
                //1. Изменилась единица измерения
                //2. Коэффициент зависит от единиц измерения и в случае изменения переданных значений коэф пересчитывается.

                ent.UtilGoods = TheBusinessLayer.RptGoodsUtilFactLogic.CalcUtilGoods(ent.GoodsValue, ent.Util.Ratio, ent.UnitMeasureId); //(7) Масса товаров, упакованных в потребительскую тару, использованной при производстве товаров с учетом НРМПТ, приведенная в соответствии с установленными нормативами утилизации отходов от использования товаров, кг
                //Обороты в упаковках
                var wastes = TheBusinessLayer.RptGoodsUtilFactLogic.CalcWaste(ent.ProductType == (byte)RptGoodsProductType.Goods ? ent.UtilGoods : ent.TotalPackValue, ent.GoodsUtilValue); //11    Оборотные отходы от использования товаров (части товаров), упакованных или не упакованных в потребительскую тару, нормативы утилизации которых установлены п.1 Правил, кг (12=11-7).
                ent.WasteUtilValue = wastes[0];
                ent.WasteNNUtilValue = wastes[1];
            }

            //Сохранить КЭФ
            mainContext.SaveChanges();
        }

        #endregion
    }
}
