/*
 * Row shape for one waste payment entry: identifiers, a byte flag WspTko and a display note.
 */
namespace PelveRel.Model.Shared {
    public class CpWastePaymentRowModel {
        public string Id { get; set; }
        public byte WspTko { get; set; }
        public string Note { get; set; }
        public string CpTotalOkatoId { get; set; }
        public string CObjectTerrId { get; set; }
        public string CObjectId { get; set; }
    }
}
