/*
 * Lazily loads every pack material from the business layer into a static list of rows sorted by
 * Name, the first time Data is read, and then shares that list with all callers.
 */
using CaltaVia;
using FenbeZa;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System.Linq;
using System.Collections.Generic;

namespace PelveRel.Model.Shared
{
    public class PackMaterialModel
    {
        // cловарь типов упаковки
        static List<PackMaterialRowModel> _data { get; set; }
        public static List<PackMaterialRowModel> Data
        {
            get
            {
                if (_data == null)
                    _data = TheBusinessLayer.GeneralLogic.GetAllPackMaterial<PackMaterialRowModel>(t => t.Select(a => new PackMaterialRowModel()
                    {
                        Id = a.Id,
                        Name = a.Name,
                        LCode = a.LCode,
                        CCode = a.CCode,
                        Code = a.LCode + "-" + a.CCode.ToString(),
                    }).OrderBy(t1 => t1.Name));
                return _data;
            }
        }
    }
}
