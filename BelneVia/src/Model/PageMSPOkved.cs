namespace BelneVia.Model
{
    /// <summary>
    /// ОКВЭД
    /// </summary>
    public class PageMSPOkved
    {
        /// <summary>
        /// Only Code is documented as the activity code itself.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Код
        /// </summary>
        public string Code { get; set; }
    }
}
