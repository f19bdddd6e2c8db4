/*
 * Row model for a technical waste report. It repeats some base row fields but does not inherit
 * RptRowModelBase.
 */
namespace PelveRel.Model.Shared
{
    public class RptTechWasteRowModel
    {
        public string Id { get; set; }
        public string OrganizationId { get; set; }
        public short DocYear { get; set; }
        public string Note { get; set; }
        public byte Type { get; set; }
        public bool RptClose { get; set; }
    }
}
