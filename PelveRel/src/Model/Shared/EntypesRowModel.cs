/*
 * Plain data row pairing a byte kind and a byte code with a display name.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;

namespace PelveRel.Model.Shared
{
    public class EntypesRowModel
    {
        public byte Kind { get; set; }
        public byte Code { get; set; }
        public string Name { get; set; }
    }
}
