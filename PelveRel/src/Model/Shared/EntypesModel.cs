/*
 * Loads entry-type and document-control-type lookups from the business layer on first read, keeps
 * them in static fields for the rest of the process, and serves kind-filtered copies of the entry
 * types.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;
using System.Collections.Generic;
using System.Linq;

namespace PelveRel.Model.Shared {
    public class EntypesModel {
        private static List<EntypesRowModel> _DataAll { get; set; }
        public static List<EntypesRowModel> DataAll {
            get {
                if (_DataAll == null) _DataAll = TheBusinessLayer.GeneralLogic.GetEntypes(t => t.Select(a => new EntypesRowModel { Kind = a.Kind, Code = a.Code, Name = a.Name }));
                return _DataAll;
            }
        }
        private static List<RowModelBase> _DocTypes { get; set; }
        public static List<RowModelBase> DocTypes {
            get {
                if (_DocTypes == null) _DocTypes = TheBusinessLayer.GeneralLogic.GetDocumentCtrlType(t => t.Select(a => new RowModelBase { Id = a.Id, Name = a.Name }));
                return _DocTypes;
            }
        }
        /// <summary>
        /// Each call filters the cached list again and returns a new list, so adding or removing
        /// items leaves the cache unchanged.
        /// </summary>
        public static List<EntypesRowModel> GetData(int kind) {
            return DataAll.Where(t => t.Kind == kind).ToList();
        }
        public static List<EntypesWasteModel> GetWasteData(int kind) {
            // Only Code and Name are copied, so Kind and Value start at zero.
            return DataAll.Where(t => t.Kind == kind).Select(a => new EntypesWasteModel { Code = a.Code, Name = a.Name }).ToList();
        }
    }
}
