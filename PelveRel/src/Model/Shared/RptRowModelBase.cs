/*
 * Base row model with the fields report rows share: identity, owning organization, year, type,
 * display note, closed flag and organization details. RptMSPRowModel extends it.
 */
namespace PelveRel.Model.Shared
{
    public class RptRowModelBase
    {
        public string Id { get; set; }
        public string OrganizationId { get; set; }
        public short DocYear { get; set; }
        public string Note { get; set; }
        public byte Type { get; set; }
        public string OkatoId { get; set; }
        public string OrgName { get; set; }
        public string RpnName { get; set; }
        public string Inn { get; set; }
        public string Kpp { get; set; }
        public bool RptClose { get; set; }
    }
}
