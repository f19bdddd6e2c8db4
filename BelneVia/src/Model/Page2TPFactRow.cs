namespace BelneVia.Model
{
    /// <summary>
    /// Строка Формы 2: Движение отходов по типу 2017
    /// </summary>
    public class Page2TPFactRow
    {
        /// <summary>
        /// Номер п/п 
        /// </summary>
        public short LineNum { get; set; }
        /// <summary>
        /// ID строки главной формы 
        /// </summary>
        public string TPF_ID { get; set; }
        /// <summary>
        /// Вид отхода (наименование) 
        /// </summary>
        public string NONE_FKKO_NAME { get; set; }
        /// <summary>
        /// Код ФККО (пока откыто для корректировки) 
        /// </summary>
        public string WST_CODE { get; set; }
        /// <summary>
        /// Тип (класс опасности) 
        /// </summary>
        public decimal? WSTYPE { get; set; }
        /// <summary>
        /// Объем образования, тонн (остаток на начало года) 
        /// </summary>
        public decimal? TP2_BP_ACCUM_WASTE { get; set; }
        /// <summary>
        /// Объем образования, тонн (всего) 
        /// </summary>
        public decimal? TP2_FORMING { get; set; }
        /// <summary>
        /// Объем образования, тонн (принято) 
        /// </summary>
        public decimal? TP2_ARRIVAL { get; set; }
        /// <summary>
        /// Объем образования, тонн (принято от юрлиц) 
        /// </summary>
        public decimal? TP2_IMP_ARRIVAL { get; set; }
        /// <summary>
        /// Объем образования, тонн (использовано) 
        /// </summary>
        public decimal? TP2_ISPOTX { get; set; }
        /// <summary>
        /// Объем образования, тонн (обезврежено) 
        /// </summary>
        public decimal? TP2_SOTX { get; set; }
        /// <summary>
        /// Движение отходов, тонн (всего передано) 
        /// </summary>
        public decimal? TP2_TRANSF { get; set; }
        /// <summary>
        /// Движение отходов, тонн (передано на использование) 
        /// </summary>
        public decimal? TP2_TR_ISPOTX { get; set; }
        /// <summary>
        /// Движение отходов, тонн (передано на обезвреживание) 
        /// </summary>
        public decimal? TP2_TR_SOTX { get; set; }
        /// <summary>
        /// Движение отходов, тонн (передано на хранение) 
        /// </summary>
        public decimal? TP2_TR_STOR { get; set; }
        /// <summary>
        /// Движение отходов, тонн (передано на размещение) 
        /// </summary>
        public decimal? TP2_TR_DISP { get; set; }
        /// <summary>
        /// Размещение отходов на ОРО (всего), тонн (всего размещено) 
        /// </summary>
        public decimal? TP2_RAZM { get; set; }
        /// <summary>
        /// Размещение отходов на ОРО (всего), тонн (в т.ч. на длительном хранении) 
        /// </summary>
        public decimal? TP2_RAZM_STOR { get; set; }
        /// <summary>
        /// Размещение отходов на ОРО (всего), тонн (в т.ч. на захоронение) 
        /// </summary>
        public decimal? TP2_RAZM_DISP { get; set; }
        /// <summary>
        /// Остаток отходов на конец года, тонн 
        /// </summary>
        public decimal? TP2_ACCUM_WASTE { get; set; }
        /// <summary>
        /// Форма 2017 года - обработано 
        /// </summary>
        public bool Form2017 { get; set; }
        /// <summary>
        /// проработано 
        /// </summary>
        public decimal? TP2_PROC { get; set; }
        /// <summary>
        /// Объем образования, тонн. Из использованных. Переработано 
        /// </summary>
        public decimal? TP2_ISPOTX_RECICL { get; set; }
        /// <summary>
        /// Объем образования. Из использованных. Обработано 
        /// </summary>
        public decimal? TP2_ISPOTX_PROC { get; set; }
        /// <summary>
        /// Объем образования. Из обезвреженных. Обработано 
        /// </summary>
        public decimal? TP2_SOTX_PROC { get; set; }
        /// <summary>
        /// Движ.Обработано 
        /// </summary>
        public decimal? TP2_TR_PROC { get; set; }

        /// <summary>
        /// Возвращает массив значений для формирования табличной строки
        /// </summary>
        public object[] GetRow()
        {
            // The position of each value is its spreadsheet column, so both layouts must keep
            // their order and length. Nulls are returned as-is; a missing figure becomes an empty
            // cell, not zero.
            if (Form2017)
            {
                // 2017 layout: 26 cells, 14 for table 3.1, 11 for table 3.2 and 1 for table 3.3.
                // Line number, name, code and type repeat at the start of table 3.2 so each table
                // reads on its own. TP2_TRANSF and TP2_RAZM are not emitted here; the breakdowns
                // TP2_TR_PROC, TP2_RAZM_STOR and TP2_RAZM_DISP stand in their place.
                return new object[]
                    {
                        // Таблица 3.1.
                        LineNum
                        , NONE_FKKO_NAME
                        , WST_CODE
                        , WSTYPE
                        , TP2_BP_ACCUM_WASTE
                        , TP2_FORMING
                        , TP2_ARRIVAL
                        , TP2_IMP_ARRIVAL
                        , TP2_PROC
                        , TP2_ISPOTX
                        , TP2_ISPOTX_RECICL
                        , TP2_ISPOTX_PROC
                        , TP2_SOTX
                        , TP2_SOTX_PROC
                        
                        // Таблица 3.2.
                        , LineNum
                        , NONE_FKKO_NAME
                        , WST_CODE
                        , WSTYPE
                        , TP2_TR_PROC
                        , TP2_TR_ISPOTX
                        , TP2_TR_SOTX
                        , TP2_TR_STOR
                        , TP2_TR_DISP
                        , TP2_RAZM_STOR
                        , TP2_RAZM_DISP

                        // Таблица 3.3.
                        , TP2_ACCUM_WASTE
                    };
            }
            else
            {
                // Older layout: 37 cells, 10 for table 3.1, 26 for table 3.2 and 1 for table 3.3.
                // The explicit nulls keep columns that have no field in this class, so the figures
                // after them land in the right cells. Removing or adding one shifts every later
                // column. Example: TP2_RAZM is cell 20 of table 3.2, and TP2_ACCUM_WASTE is the
                // 37th cell overall. TP2_PROC and the *_RECICL and *_PROC figures are not emitted
                // in this layout.
                return new object[]
                    {
                        // Таблица 3.1.
                        LineNum
                        , NONE_FKKO_NAME
                        , WST_CODE
                        , WSTYPE
                        , TP2_BP_ACCUM_WASTE
                        , TP2_FORMING
                        , TP2_ARRIVAL
                        , TP2_IMP_ARRIVAL
                        , TP2_ISPOTX
                        , TP2_SOTX
                        
                        // Таблица 3.2.
                        , LineNum
                        , null
                        , NONE_FKKO_NAME
                        , WST_CODE
                        , WSTYPE
                        , null
                        , TP2_TRANSF
                        , TP2_TR_ISPOTX
                        , TP2_TR_SOTX
                        , null
                        , null
                        , null
                        , null
                        , TP2_TR_STOR
                        , null
                        , TP2_TR_DISP
                        , null
                        , null
                        , null
                        , TP2_RAZM
                        , null
                        , null
                        , TP2_RAZM_STOR
                        , TP2_RAZM_DISP
                        , null
                        , null

                        // Таблица 3.3.
                        , TP2_ACCUM_WASTE
                    };
            }

        }
    }

}
