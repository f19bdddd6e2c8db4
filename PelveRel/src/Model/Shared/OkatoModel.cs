/*
 * Loads all Okato rows from the business layer once into a static sequence, turning each into an
 * OkatoRowModel, and passes hierarchy-name lookups straight to the business layer.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared {
    public class OkatoModel {
        private static IEnumerable<OkatoRowModel> _Data { get; set; }
        public static IEnumerable<OkatoRowModel> Data {
            get {
                if (_Data == null) {
                    _Data = TheBusinessLayer.GeneralLogic.GetAllOkato(t => t.Select(a =>
                        new OkatoRowModel
                        {
                            Id = a.Id,
                            Code = a.Code,
                            Name = a.Name,
                            OktmoCode = a.OktmoCode,
                            OktmoName = a.OktmoName,
                            ParentId = a.Parent.Id,
                            Note = a.Code,
                            Begin = a.Begin,
                            End = a.End
                        }
                    ));
                }
                return _Data;
            }
        }

        /// <summary>
        /// Unlike Data, this is an instance method and its result is not cached, so each call
        /// queries the business layer.
        /// </summary>
        public string GetDataHierachyNameById(string okatoId) {
            return TheBusinessLayer.GeneralLogic.GetOkatoHierachyNameById(okatoId);
        }
    }

}
