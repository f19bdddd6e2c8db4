/*
 * Row shape for one water payment entry: identifiers plus a display note.
 */
namespace PelveRel.Model.Shared {
    public class CpWaterPaymentRowModel {
        public string Id { get; set; }
        public string Note { get; set; }
        public string CpTotalOkatoId { get; set; }
        public string CObjectId { get; set; }
    }
}
