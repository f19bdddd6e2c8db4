namespace PelveRel.Model.PooEdit
{
    /// <summary>
    /// Модель строки объединения ПСОВ и ПОЛ НВ
    /// </summary>
    public class PooRowModel
    {
        /// <summary>
        /// Идентификатор ПСОВ или ПОЛ НВ
        /// </summary>
        public string Id
        {
            get;
            set;
        }


        /// <summary>
        /// Описание ПСОВ или ПОЛ
        /// </summary>
        public string Note
        {
            get;
            set;
        }


        /// <summary>
        /// Код типа ПСОВ или ПОЛ
        /// </summary>
        public byte? Type
        {
            // Null for rows built from PON records.
            get;
            set;
        }

        /// <summary>
        /// Наименование типа ПСОВ и ПОЛ
        /// </summary>
        public string TypeName
        {
            get;
            set;
        }

        
        /// <summary>
        /// Paзряд ПСОВ/ПОЛ
        /// </summary>
        public string Num
        {
            // For POO rows this holds MovNum, or StatNum as text when Type is not 6 and StatNum is
            // set.
            get;
            set;
        }


        /// <summary>
        /// Статистический разряд
        /// </summary>
        public short? StatNum
        {
            get;
            set;
        }


        /// <summary>
        /// Процесс
        /// </summary>
        public string Process
        {
            // This is a plain row without change notification. Edits made after binding are not
            // pushed to the view.
            get;
            set;
        }
    }
}
