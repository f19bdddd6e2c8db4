/*
 * Settable record implementing IDocPermPdVYears, holding an integer year and five doubles;
 * DocPerm.AddNewPermPdVYears creates and collects these.
 */
namespace BelteVo
{
    class DocPermPdVYears : IDocPermPdVYears
    {
        public int EpdvYear { get; set; }
        public double EpdvTy { get; set; }
        public double Epdv1 { get; set; }
        public double Epdv2 { get; set; }
        public double Epdv3 { get; set; }
        public double Epdv4 { get; set; }
        public DocPermPdVYears() { }
    }
}
