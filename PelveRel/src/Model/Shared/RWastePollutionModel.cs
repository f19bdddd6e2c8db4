/*
 * Keeps two lazily loaded static lists of waste entries fetched from the business layer. Data is
 * fetched with argument 0 and carries start and stop dates. Data2002 is fetched with argument 1
 * and has only Id, Name and CodeStr. UpPolBy2002 clears every Class of 1 in Data, then sets Class
 * to 1 on the entries the business layer links to a given Id, so only one Id's set is marked at a
 * time. WastePollutionFinder is the row type for both lists. It raises change notifications only
 * for IsChecked and the three 913 properties, and its other properties carry the Cancel and
 * StopNotify attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelveRel.Model;
using FenbeZa.BusinessLayer.ApplicationFacade;
using FenbeZa.BusinessLayer;

namespace PelveRel.Model.Shared
{
    public static class RWastePollutionModel
    {
        /// <summary>
        /// Null until the first read of Data fills it.
        /// </summary>
        private static IEnumerable<WastePollutionFinder> _Data { get; set; }
        public static IEnumerable<WastePollutionFinder> Data
        {
            get
            {
                // Only this list maps StartDate and StopDate; in Data2002 they stay null.
                if (_Data == null)
                    _Data = TheBusinessLayer.GeneralLogic.GetAllWaste<WastePollutionFinder>(t => t.Select(a => new WastePollutionFinder
                    {
                        Id = a.Id,
                        Name = a.Name,
                        CodeStr = a.Code,
                        StartDate = a.StartDate,
                        StopDate = a.StopDate
                    }), 0);
                return _Data;
            }
        }
        private static IEnumerable<WastePollutionFinder> _Data2002 { get; set; }
        public static IEnumerable<WastePollutionFinder> Data2002
        {
            get
            {
                if (_Data2002 == null)
                    _Data2002 = TheBusinessLayer.GeneralLogic.GetAllWaste<WastePollutionFinder>(t => t.Select(a => new WastePollutionFinder
                    {
                        Id = a.Id,
                        Name = a.Name,
                        CodeStr = a.Code,
                    }), 1);
                return _Data2002;
            }
        }

        /// <summary>
        /// A null Id only clears the existing marks. Class values other than 1 are never touched.
        /// </summary>
        public static void UpPolBy2002(string Id)
        {
            // Reading Data here also triggers the load, so _Data is set by the time the marking
            // loop below uses it.
            foreach (WastePollutionFinder item in Data.Where(t => t.Class == 1))
                item.Class = null;

            if (Id != null)
            {
                // Collects the Ids linked to the given Id into a list. Each Contains check scans
                // it, so marking costs entries times linked Ids.
                List<string> lst = TheBusinessLayer.GeneralLogic.GetWastesBy2002(Id, t => t.Select(a => a.Id)).ToList();
                // Example: if the Id links to "A" and "B", the entries with those Ids get Class 1.
                // Every other entry keeps its previous Class, except that any earlier 1 was
                // cleared above.
                foreach (var item in _Data.Where(t => lst.Contains(t.Id)))
                    item.Class = 1;
            }
        }
    }

    /// <summary>
    /// Row object for waste entries. The 344 and 913 properties hold replacement codes and names
    /// next to Id, Code and Name.
    /// </summary>
    public class WastePollutionFinder : ModelBase, IPollutionFinder
    {
        [Cancel()]
        [StopNotify()]
        public string Id { get; set; }
        [Cancel()]
        [StopNotify()]
        public string Id344 { get; set; } // Заменитель Id (Код вещества по ФККО)

        private string _Id913;
        public string Id913
        {
            get { return _Id913; }
            // Raises the notification only when the value actually changes, so assigning the same
            // value is silent. Code913, Name913 and IsChecked follow the same pattern.
            set { if (_Id913 != value) { _Id913 = value; RaisePropertyChanged("Id913"); } }
        } //заменитель Id - Код искусственного вещества с одной степенью в Реестре АИС «Платежи» - внутренний код из классификатора


        [Cancel()]
        [StopNotify()]
        public Int32 Code { get; set; }
        [StopNotify()]
        [Cancel()]
        public string CodeStr { get; set; }
        [StopNotify()]
        [Cancel()]
        public string Name { get; set; }
        [Cancel()]
        [StopNotify()]
        public Decimal Pdv { get; set; }
        [StopNotify()]
        [Cancel()]
        public Decimal Vsv { get; set; }

        [StopNotify()]
        [Cancel()]
        public int? Code344 { get; set; }// Заменитель Code (Код вещества по Реестру 344)
        [Cancel()]
        [StopNotify()]
        public string Name344 { get; set; } //заменитель Name (Наименование вещества в соответствии со Справочником кодов видов отходов Справочника кодов 344)


        private Int32? _Code913;
        public Int32? Code913
        {
            get { return _Code913; }
            set
            {
                if (_Code913 != value)
                {
                    _Code913 = value;
                    RaisePropertyChanged("Code913");
                }
            }
        } //заменитель Code - Внутренний код из классификатора Справочника неорганизованных загрязняющих веществ


        private string _Name913;
        public string Name913
        {
            get { return _Name913; }
            set { if (_Name913 != value) 
            { 
                _Name913 = value; 
                RaisePropertyChanged("Name913"); 
            } }
        } //заменитель Name - Наименование искусственного вещества с одной степенью в Реестре АИС «Платежи» - внутренний код из классификатора

        [StopNotify()]
        [Cancel()]
        public DateTime? MapBeginDate { get; set; }// вывести в выпадалку до новой даты - дата начала действия


        [StopNotify()]
        [Cancel()]
        public DateTime? StartDate { get; set; }
        [StopNotify()]
        [Cancel()]
        public DateTime? StopDate { get; set; }
        /// <summary>
        /// UpPolBy2002 sets this to 1 or resets it to null.
        /// </summary>
        [Cancel()]
        [StopNotify()]
        public byte? Class { get; set; }

        private bool _IsChecked;
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { 
                if (_IsChecked != value) 
                { 
                    _IsChecked = value; 
                    this.RaisePropertyChanged("IsChecked"); 
                }
            }
        }
        
        [StopNotify()]
        [Cancel()]
        public bool IsExists { get; set; }
    }
}
