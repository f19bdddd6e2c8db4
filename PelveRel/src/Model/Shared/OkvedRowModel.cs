
namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Строка ОКВЭД организации или объекта; OldId - прежний код строки при его замене в таблице.
    /// </summary>
    public class OkvedRowModel : RowModelBase
    {
        public string OldId { get; set; }
        public bool IsMain { get; set; }
        public string OrgId { get; set; }
    }
}
