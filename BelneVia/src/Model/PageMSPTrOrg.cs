namespace BelneVia.Model
{
    /// <summary>
    /// Сведения о транспортно-логистическом участке (ТЛУ)
    /// </summary>
    public class PageMSPTrOrg
    {
        /// <summary>
        /// Полное наименование юр.лица (ТЛУ)
        /// </summary>
        public string FName { get; set; }
        /// <summary>
        /// ОКПО
        /// </summary>
        public string OrganizationId { get; set; }
        /// <summary>
        /// Местонахождение, Адрес
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// ОКАТО
        /// </summary>
        public string Okato { get; set; }
        /// <summary>
        /// ИНН 
        /// </summary>
        public string Inn { get; set; }
        /// <summary>
        /// Документ о создании
        /// </summary>
        public string DocId { get; set; }
        /// <summary>
        /// Лицензия на этот вид деятельности (ТЛУ)
        /// </summary>
        public string License { get; set; }
    }
}
