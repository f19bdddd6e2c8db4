/*
 * Row model for one МСП report, adding code, document, registration and object name fields to the
 * shared report row.
 */
namespace PelveRel.Model.Shared
{
    public class RptMSPRowModel : RptRowModelBase
    {
        public string OkatoCode { get; set; }
        public string EDocId { get; set; }
        public string RptRegNum { get; set; }
        public string ObjName { get; set; }
    }
}
