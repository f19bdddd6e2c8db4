/*
 * Builds budget class code rows from the business layer once and keeps them in a static field
 * shared by all callers. Two fixed selections are then picked from that cached list by Id. Each
 * selection is built on its first read and kept from then on, so it never reflects a later change
 * to Data. Reading either selection before Data triggers the load of Data.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    public class BudgetClassCodeModel
    {
        // Данные, список RowModelBase
        private static List<RowModelBase> _Data { get; set; }
        public static List<RowModelBase> Data
        {
            get
            {
                // The list is loaded only while the field is still null, so every later read
                // returns the same List instance. Anything a caller adds or removes in it is seen
                // by every other user.
                if (_Data == null)
                    _Data = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetBudgetClassCode(po => po.Select(a => new RowModelBase()
                    {
                        Id = a.Id,
                        Name = a.Name,
                        Code = a.Code,
                    }));
                return _Data;
            }
        }

        // Для КПН 2016
        private static ObservableCollection<RowModelBase> _BccForCp2016 { get; set; }
        /// <summary>
        /// Find returns null when no row has the given Id, so a missing code leaves a null entry in
        /// this collection instead of shrinking it. The order of the items follows the order of the
        /// initializer.
        /// </summary>
        public static ObservableCollection<RowModelBase> BccForCp2016 => _BccForCp2016 ?? (_BccForCp2016 = new ObservableCollection<RowModelBase>
                                                                                                                  {
                                                                                                                    Data.Find(t => t.Id == "2012_10"), Data.Find(t => t.Id == "88F498DCD2EBC5C3E9DBC92812C3C782"), 
                                                                                                                    Data.Find(t => t.Id == "2012_12"),
                                                                                                                    Data.Find(t => t.Id == "2012_13"),
                                                                                                                  });

        // Для КПН 2017 и позже
        private static ObservableCollection<RowModelBase> _BccForCp { get; set; }
        /// <summary>
        /// Shares its first three Ids with BccForCp2016 but takes two other codes in place of
        /// "2012_13". It gives five entries against four, and any unmatched Id again yields a null
        /// entry.
        /// </summary>
        public static ObservableCollection<RowModelBase> BccForCp => _BccForCp ?? (_BccForCp = new ObservableCollection<RowModelBase>
                                                                                                                  {
                                                                                                                    Data.Find(t => t.Id == "2012_10"), Data.Find(t => t.Id == "88F498DCD2EBC5C3E9DBC92812C3C782"), 
                                                                                                                    Data.Find(t => t.Id == "2012_12"),
                                                                                                                    Data.Find(t => t.Id == "04811201041016000120"), Data.Find(t => t.Id == "04811201042016000120"),
                                                                                                                  });
    }
}
