/*
 * Pack material row: the base fields plus LCode and a numeric CCode.
 */
namespace PelveRel.Model.Shared
{
    public class PackMaterialRowModel : RowModelBase
    {
        public string LCode { get; set; }
        public short CCode { get; set; }
    }
}
