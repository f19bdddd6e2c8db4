using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Данные факта РВС для УОТ (1.3)
    /// </summary>
    public interface IRptGoodsUtilFactData : IRptGoodsFactDataBase
    {
        /// <summary>
        /// These fields hold the inputs and outputs of the calculation chain that the logic
        /// interface exposes.
        /// </summary>
        decimal? UtilGoods { get; set; }
        string UtilId { get; set; }
        decimal? RePackValue { get; set; }
        decimal? RePackRatio { get; set; }        
        /// <summary>
        /// This can hold the result of CalcLowerCoeff, which is computed from RePackRatio.
        /// </summary>
        decimal? LowerCoeff { get; set; }
        /// <summary>
        /// This can hold the result of CalcRePackLC, which combines RePackValue, a ratio and
        /// LowerCoeff.
        /// </summary>
        decimal? RePackLCValue { get; set; }
        decimal? PackValue { get; set; }
        /// <summary>
        /// This can hold the result of CalcTotalPack, which combines RePackLCValue and PackValue.
        /// </summary>
        decimal? TotalPackValue { get; set; }
        decimal? WasteValue { get; set; }
        decimal? WasteOverValue { get; set; }
        decimal? GoodsUtilValue { get; set; }
        decimal? WasteUtilValue { get; set; }
        decimal? WasteNNUtilValue { get; set; }
        /// <summary>
        /// This flag is not nullable, so every fact states whether the recycling is done by the
        /// organization itself.
        /// </summary>
        bool SelfUtil { get; set; }
        string Note { get; set; }
    }

    /// <summary>
    /// Several calculations feed each other. CalcLowerCoeff gives LowerCoeff, which goes into
    /// CalcRePackLC. Its result then goes into CalcTotalPack. After changing one step, recheck the
    /// steps that read its result. CalcWaste returns an array rather than a single value. The
    /// document methods link a fact to documents by id, and oldId lets the caller replace an
    /// existing link.
    /// </summary>
    public interface IRptGoodsUtilFactLogic
    {
        /// <summary>
        /// Список фактов
        /// </summary>
        List<T> GetRptGoodsUtilFacts<T>(string rptGoodsUtilId, Func<IQueryable<RptGoodsUtilFactEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Получить факт
        /// </summary>
        T GetRptGoodsUtilFact<T>(string rptGoodsUtilFactId, Func<RptGoodsUtilFactEntity, T> projectionMethod);
                
        /// <summary>
        /// Получить документы факта
        /// </summary>        
        List<T> GetRptGoodsUtilFactDocs<T>(string rptGoodsUtilFactId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod);

        /// <summary>
        /// Создать или обновить
        /// </summary>
        /// <param name="data">Данные</param>
        void CreateOrUpdate(IRptGoodsUtilFactData data);
        
        /// <summary>
        /// Создать факт
        /// </summary>
        /// <param name="data">Данные</param>
        void Create(IRptGoodsUtilFactData data);

        /// <summary>
        /// Обновить факт
        /// </summary>
        /// <param name="data">Данные</param>
        void Update(IRptGoodsUtilFactData data);

        /// <summary>
        /// Удалить факт
        /// </summary>
        /// <param name="factId">Код факта</param>
        void Delete(string factId);

        /// <summary>
        /// Расчитывает оценочную массу Товаров
        /// </summary>        
        decimal CalcUtilGoods(decimal? GoodsValue, decimal Ratio, string UnitMeasureId);

        /// <summary>
        /// Рассчитывает массу отходов упаковки от потребления товаров, кг.
        /// </summary>        
        decimal CalcGoodsUtil(decimal? WasteValue, decimal? WasteOverValue);

        /// <summary>
        /// Рассчитывает понижающий коэффициент
        /// </summary>        
        decimal CalcLowerCoeff(decimal? RePackRatio);

        /// <summary>
        /// Рассчитывает поправку
        /// </summary>        
        decimal CalcRePackLC(decimal? RePackValue, decimal Ratio, decimal? LowerCoeff);

        /// <summary>
        /// Рассчитывает фактические объёмы 
        /// готовой продукции в плоской упаковке
        /// </summary>        
        decimal CalcPack(decimal? GoodsValue, decimal? RePackValue, decimal Ratio);

        /// <summary>
        /// Рассчитывает фактические объёмы 
        /// готовой продукции в плоской упаковке
        /// </summary>        
        decimal CalcTotalPack(decimal? RePackLCValue, decimal? PackValue);

        /// <summary>
        /// Рассчитывает массу отходов упаковки 
        /// от утилизации товаров, кг.
        /// </summary>        
        decimal[] CalcWaste(decimal? UtilValue, decimal? GoodsUtilValue);

        /// <summary>
        /// Создать или изменить документ для факта
        /// </summary>        
        void CreateOrUpdateDoc(string factId, string docId, string oldId);

        /// <summary>
        /// Удалить документ из факта
        /// </summary>        
        void DeleteDoc(string factId, string docId);

        /// <summary>
        /// Удалить все документы факта
        /// </summary>        
        void DeleteDocs(string factId);
    }
}
