/*
 * Okato row carrying an Oktmo code and name, a parent id, a note and a nullable Begin/End date
 * range.
 */
using System;

namespace PelveRel.Model.Shared {
    public class OkatoRowModel : RowModelBase {
        public string OktmoCode { get; set; }
        public string OktmoName { get; set; }
        public string Note { get; set; }
        public string ParentId { get; set; }
        public DateTime? Begin { get; set; }
        public DateTime? End { get; set; }
    }
}
