/*
 * Supplies a goods report model with the lookup lists its editing needs: years, packaging
 * materials, classifier code groups, group lists and units of measure. The constructor sets the
 * type and organization, then picks a document year, and that year decides which classifier lists
 * and which groups are returned. Group and unit lists load from the business layer on first access
 * and stay cached until their Refresh method is called again. Both loaders do nothing while Id is
 * null or empty, so the getters then return null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelveRel.Model.Shared;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.RptWaste
{
    public class RptGoodsModelBase : RptModelBase, IRptBase
    {
        private List<GroupRowModel> _listGoodsGroup;
        private List<GroupRowModel> _listPackGroup;
        private ObservableCollection<UnitMeasureRowModel> _listUnitMeasure;

        public RptGoodsModelBase()
        {
        }

        public RptGoodsModelBase(string orgId, byte type)
        {
            // Type must be set before the year is picked, because YearList reads it.
            Type = type;
            OrganizationId = orgId;
            // Going back four months means that from January to April the previous calendar year
            // is chosen; if YearList lacks that year, its last entry is used instead.
            var year = (short)DateTime.Now.AddMonths(-4).Year;
            _DocYear = YearList.Contains(year) ? year : YearList.Last();
            CopyParentAttr();
        }

        public List<short> YearList
        {
            get { return Type == 14 ? UtilYearShared.DataCalcUtil : UtilYearShared.Data; }
        }

        /// <summary>
        /// Список кодов материалов упаковки
        /// </summary>
        public List<PackMaterialRowModel> ListPackMaterial
        {
            get { return PackMaterialModel.Data; }
        }

        /// <summary>
        /// Список кодов ОКПД группы
        /// </summary>
        public IEnumerable<OkpdRowModel> ListOkpd
        {
            // Years after 2017 get the 2018 code groups, earlier years the older set; the three
            // properties below switch on the same rule.
            get { return _DocYear > 2017 ? OkpdModel.DataGroup2018 : OkpdModel.DataGroup; }
        }

        /// <summary>
        /// Список кодов ТНВЭД группы
        /// </summary>
        public IEnumerable<OkpdRowModel> ListTnvd
        {
            get { return _DocYear > 2017 ? OkpdModel.DataTnvdGroup2018 : OkpdModel.DataTnvdGroup; }
        }

        /// <summary>
        /// Список кодов ОКПД группы упаковки
        /// </summary>
        public IEnumerable<OkpdRowModel> ListOkpdPack
        {
            get { return _DocYear > 2017 ? OkpdModel.DataGroupPack2018 : OkpdModel.DataGroup; }
        }

        /// <summary>
        /// Список кодов ТНВЭД группы упаковки
        /// </summary>
        public IEnumerable<OkpdRowModel> ListTnvdPack
        {
            get { return _DocYear > 2017 ? OkpdModel.DataTnvdGroupPack2018 : OkpdModel.DataTnvdGroup; }
        }

        /// <summary>
        /// Список группы ОКПД, ТНВЭД товаров
        /// </summary>
        public List<GroupRowModel> ListGoodsGroup
        {
            get
            {
                if (_listGoodsGroup == null) RefreshGroup();
                return _listGoodsGroup;
            }
        }

        /// <summary>
        /// Список группы кода ОКПД, ТНВЭД упаковки
        /// </summary>
        public List<GroupRowModel> ListPackGroup
        {
            get
            {
                if (_listPackGroup == null) RefreshGroup();
                return _listPackGroup;
            }
        }

        public void RefreshGroup()
        {
            if (string.IsNullOrEmpty(Id)) return;

            // The query is keyed by _DocYear, so groups for another year need a new call.
            var list = TheBusinessLayer.GeneralLogic.GetGoodsPackGroups<GroupRowModel>(_DocYear, t => t.Select(a => new GroupRowModel
            {
                Id = a.Id,
                Num = a.Num,
                Name = a.Name,
                IsPack = a.IsPack
            }));

            // Goods and packaging groups come back in one list and are split by IsPack, so each
            // group lands in exactly one of the two lists.
            _listGoodsGroup = list.Where(t => !t.IsPack).ToList();
            _listPackGroup = list.Where(t => t.IsPack).ToList();
        }

        /// <summary>
        /// Список единиц измерения
        /// </summary>
        public ObservableCollection<UnitMeasureRowModel> ListUnitMeasure
        {
            get
            {
                if (_listUnitMeasure == null) RefreshUnitMeasure();
                return _listUnitMeasure;
            }
        }

        public void RefreshUnitMeasure()
        {
            if (string.IsNullOrEmpty(Id)) return;

            // Only units with Id "53" or "58" are kept, and each refresh replaces the whole
            // collection instance.
            _listUnitMeasure = new ObservableCollection<UnitMeasureRowModel>(TheBusinessLayer.GeneralLogic.GetAllUnitMeasure<UnitMeasureRowModel>(t => t.Select(a =>
                new UnitMeasureRowModel
                {
                    Id = a.Id,
                    Note = a.Note
                })).Where(t => t.Id == "53" || t.Id == "58"));
        }
    }

    /// <summary>
    /// IsPack decides whether RefreshGroup places a row in the goods list or the packaging list.
    /// </summary>
    public class GroupRowModel
    {
        public short Id { get; set; }
        public short Num { get; set; }
        public string Name { get; set; }
        public bool IsPack { get; set; }
    }
}
