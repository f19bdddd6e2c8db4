/*
 * Lazily loads and caches classifier rows from the business layer, one list per property, each
 * exposed as a static ObservableCollection of OkpdRowModel. Each public getter checks its private
 * static backing property and, on first read, calls a GeneralLogic query, passing a projection
 * that maps each entity to a row with Id, Code, Name and parent id. The result is wrapped in a new
 * collection and stored, so every later read returns that same instance, and any change a caller
 * makes to it is seen by all other readers. No member of this class clears the caches once they
 * are filled.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
    public class OkpdModel
    {
        /// <summary>
        /// Cache for Data; null means the full list has not been fetched yet, and only the getter
        /// below assigns it.
        /// </summary>
        private static ObservableCollection<OkpdRowModel> _Data { get; set; }

        public static ObservableCollection<OkpdRowModel> Data
        {
            get
            {
                // The null test is the only reload trigger: a query that returns no rows still
                // yields an empty, non-null collection, so it is not run again.
                if (_Data == null)
                {
                    // GetAllOkpd receives the projection and returns its rows, which are copied
                    // into a fresh collection at this point.
                    _Data = new ObservableCollection<OkpdRowModel>(
                        TheBusinessLayer.GeneralLogic.GetAllOkpd(
                            t => from a in t select new OkpdRowModel
                                                        {
                                                            Id = a.Id,
                                                            Code = a.Code,
                                                            Name = a.Name,
                                                            ParentId = a.Parent.Id
                                                        }));
                }
                // Every caller after the first gets this cached instance, not a new copy.
                return
                    _Data;
            }
        }

        /// <summary>
        /// Cache for DataGroup, filled the same way but from GetOkpdGroup instead of GetAllOkpd.
        /// </summary>
        private static ObservableCollection<OkpdRowModel> _DataGroup { get; set; }

        public static ObservableCollection<OkpdRowModel> DataGroup
        {
            get
            {
                if (_DataGroup == null)
                {
                    _DataGroup = new ObservableCollection<OkpdRowModel>(
                        TheBusinessLayer.GeneralLogic.GetOkpdGroup(
                            t => from a in t
                                 select new OkpdRowModel
                                        {
                                            Id = a.Id,
                                            Code = a.Code,
                                            Name = a.Name,
                                            ParentId = a.Parent.Id
                                        }));
                }
                return
                    _DataGroup;
            }
        }

        /// <summary>
        /// Cache for DataTnvdGroup, filled from GetTnvdGroup.
        /// </summary>
        private static ObservableCollection<OkpdRowModel> _DataTnvdGroup { get; set; }

        public static ObservableCollection<OkpdRowModel> DataTnvdGroup
        {
            get
            {
                if (_DataTnvdGroup == null)
                {
                    // Same lazy pattern: the query runs once, on the first read, and the list is
                    // kept afterwards.
                    _DataTnvdGroup = new ObservableCollection<OkpdRowModel>(
                        TheBusinessLayer.GeneralLogic.GetTnvdGroup(
                            t => from a in t
                                 select new OkpdRowModel
                                        {
                                            Id = a.Id,
                                            Code = a.Code,
                                            Name = a.Name,
                                            ParentId = a.Parent.Id
                                        }));
                }
                return
                    _DataTnvdGroup;
            }
        }

        #region 2018

        /// <summary>
        /// Cache for DataGroup2018; its getter and DataGroupPack2018's call the same query and
        /// differ only in the boolean they pass.
        /// </summary>
        private static ObservableCollection<OkpdRowModel> _DataGroup2018 { get; set; }

        public static ObservableCollection<OkpdRowModel> DataGroup2018
        {
            get
            {
                if (_DataGroup2018 == null)
                {
                    _DataGroup2018 = new ObservableCollection<OkpdRowModel>(
                        TheBusinessLayer.GeneralLogic.GetOkpdGroup2018(false,
                            t => from a in t
                                 select new OkpdRowModel
                                 {
                                     Id = a.Id,
                                     Code = a.Code,
                                     Name = a.Name,
                                     ParentId = a.Parent.Id
                                 }));
                }
                return
                    _DataGroup2018;
            }
        }

        /// <summary>
        /// Cache for DataGroupPack2018, the true-flag counterpart of DataGroup2018.
        /// </summary>
        private static ObservableCollection<OkpdRowModel> _DataGroupPack2018 { get; set; }

        public static ObservableCollection<OkpdRowModel> DataGroupPack2018
        {
            get
            {
                if (_DataGroupPack2018 == null)
                {
                    _DataGroupPack2018 = new ObservableCollection<OkpdRowModel>(
                        TheBusinessLayer.GeneralLogic.GetOkpdGroup2018(true,
                            t => from a in t
                                 select new OkpdRowModel
                                        {
                                            Id = a.Id,
                                            Code = a.Code,
                                            Name = a.Name,
                                            ParentId = a.Parent.Id
                                        }));
                }
                return
                    _DataGroupPack2018;
            }
        }

        /// <summary>
        /// Cache for DataTnvdGroup2018, filled from GetTnvdGroup2018 with false.
        /// </summary>
        private static ObservableCollection<OkpdRowModel> _DataTnvdGroup2018 { get; set; }

        public static ObservableCollection<OkpdRowModel> DataTnvdGroup2018
        {
            get
            {
                if (_DataTnvdGroup2018 == null)
                {
                    _DataTnvdGroup2018 = new ObservableCollection<OkpdRowModel>(
                        TheBusinessLayer.GeneralLogic.GetTnvdGroup2018(false,
                            t => from a in t
                                 select new OkpdRowModel
                                        {
                                            Id = a.Id,
                                            Code = a.Code,
                                            Name = a.Name,
                                            ParentId = a.Parent.Id
                                        }));
                }
                return
                    _DataTnvdGroup2018;
            }
        }

        /// <summary>
        /// Cache for DataTnvdGroupPack2018, the true-flag counterpart of DataTnvdGroup2018.
        /// </summary>
        private static ObservableCollection<OkpdRowModel> _DataTnvdGroupPack2018 { get; set; }

        public static ObservableCollection<OkpdRowModel> DataTnvdGroupPack2018
        {
            get
            {
                if (_DataTnvdGroupPack2018 == null)
                {
                    _DataTnvdGroupPack2018 = new ObservableCollection<OkpdRowModel>(
                        TheBusinessLayer.GeneralLogic.GetTnvdGroup2018(true,
                            t => from a in t
                                 select new OkpdRowModel
                                        {
                                            Id = a.Id,
                                            Code = a.Code,
                                            Name = a.Name,
                                            ParentId = a.Parent.Id
                                        }));
                }
                return
                    _DataTnvdGroupPack2018;
            }
        }

        #endregion
    }
}
