
/*
 * Tree row model: the base Id, Name and Code plus a ParentId string.
 */
namespace PelveRel.Model.Shared
{
    public class OkpdRowModel : RowModelBase
    {
        public string ParentId { get; set; }
    }
}
