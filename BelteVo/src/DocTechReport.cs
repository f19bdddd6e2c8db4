/*
 * Settable record implementing IDocTechReport; Document.CalcActiveTimeWaste filters these by their
 * ExtBDate–ExtEDate period and collects their Id.
 */
using System;

namespace BelteVo
{
    class DocTechReport : IDocTechReport
    {
        public string Id { get; set; }
        public byte SignConst { get; set; }
        public DateTime ExtBDate { get; set; }
        public DateTime ExtEDate { get; set; }
        public string DocId { get; set; }
        public string RptId { get; set; }
        public DocTechReport() { }
    }
}
