using System.Collections.Generic;
using System.Linq;

namespace BelteVo
{
    /// <summary>
    /// A supporting document that carries limits and day counts for its object.
    /// </summary>
    internal class DocFact : IDocFact
    {
        /// <summary>
        /// Идентификатор ДФ
        /// </summary>
        public string DOC_ID { get; set; }

        public string POL_ID { get; set; }

        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        public string OBJ_ID { get; set; }

        /// <summary>
        /// Порядковый номер
        /// </summary>
        public int RowNum { get; set; }

        /// <summary>
        /// РСГ1
        /// </summary>
        public double RSG1 { get; set; }

        /// <summary>
        /// РСГ2
        /// </summary>
        public double RSG2 { get; set; }

        /// <summary>
        /// Лимит
        /// </summary>
        public double SLIM { get; set; }

        /// <summary>
        /// Предельно допустимый выброс вещества
        /// </summary>
        public double EPD { get; set; }

        public int DPD { get; set; }

        public bool PDV_ISBYYEAR { get; set; }

        /// <summary>
        /// Лимит в пределах допустимых выбросов
        /// </summary>
        public double PDV_LIMp { get; set; }

        /// <summary>
        /// Кол-во дней размещения в пределах допустимых выбросов
        /// </summary>
        public int PDV_Dpl { get; set; }

        /// <summary>
        /// Кол-во дней отсутствий в детельности
        /// </summary>
        public int PDV_Dpld { get; set; }

        /// <summary>
        /// Лимит в пределах допустимых выбросов фактический
        /// </summary>
        public double PDV_LIMpf { get; set; }

        /// <summary>
        /// Лимит в пределах допустимых выбросов с учетом сезонных/временных факторов
        /// </summary>
        public double PDV_LIMps { get; set; }

        /// <summary>
        /// Рассчетная величина лимита в пределах допустимых выбросов
        /// </summary>
        public double PDV_LIMfk { get; set; }

        public bool VSV_ISBYYEAR { get; set; }

        /// <summary>
        /// Лимит в пределах временно согласованных выбросов 
        /// </summary>
        public double VSV_LIMp { get; set; }

        /// <summary>
        /// Кол-во дней размещения в пределах временно согласованных выбросов
        /// </summary>
        public int VSV_Dpl { get; set; }

        /// <summary>
        /// Кол-во дней отсутствия деятельности
        /// </summary>
        public int VSV_Dpld { get; set; }

        /// <summary>
        /// Лимит в пределах временно согласованных выбросов фактический
        /// </summary>
        public double VSV_LIMpf { get; set; }

        /// <summary>
        /// Лимит в пределах временно согласованных выбросов с учетом сезонных/временных факторов
        /// </summary>
        public double VSV_LIMps { get; set; }

        /// <summary>
        /// Рассчетная величина лимита в пределах временно согласованных выбросов
        /// </summary>
        public double VSV_LIMfk { get; set; }

        public List<string> TechRepIdList { get; set; }

        public bool NeedTechRep { get; set; }

        public string GetTechRepIdByNum(int NumInList)
        {
            // Null is returned both when there is no list and when the index is past the end; a
            // negative index still throws.
            if ((TechRepIdList == null) || (NumInList >= TechRepIdList.Count()))
            {
                return null;
            }
            return TechRepIdList[NumInList];
        }

        public int GetTechRepIdCount()
        {
            // A missing list counts as zero ids.
            if (TechRepIdList == null)
            {
                return 0;
            }
            return TechRepIdList.Count;
        }
    }
}
