/*
 * Loads and edits a technical waste report: the header from RptModelBase plus the list of permits
 * it covers. GetData fills a model from the stored report through FillBase, then Refresh reloads
 * the activities, the OKATO name and ListDoc, and IsChanged is cleared last. The orgId constructor
 * instead starts a new report from the organization's current details.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.Shared;

namespace PelveRel.Model.RptWaste
{
    /// <summary>
    /// Технический отчет по отходам (к исполнению разрешений на обработку отходов): заголовок и перечень разрешений.
    /// </summary>
    public class RptTechWasteModel : RptModelBase, IRptTechWaste
    {
        /// <summary>
        /// Null on a model from either constructor until Refresh assigns it.
        /// </summary>
        private ObservableCollection<RptTechWasteDocModel> _ListDoc;

        public RptTechWasteModel()
        {
        }

        public RptTechWasteModel(string orgId)
        {
            // Type and OrganizationId go through setters, so a new report starts marked changed.
            Type = 1;
            OrganizationId = orgId;
            // Год по умолчанию - год даты 31 день назад: в январе это прошлый год.
            _DocYear = (short)DateTime.Now.AddDays(-31.0).Year;
            // Runs after OrganizationId is set because it reads it. The year above went into the
            // field, so no Refresh ran; on 1 February, minus 31 days gives 1 January, so from
            // February on the current year is used.
            CopyParentAttr();
        }

        /// <summary>Разрешения отчета</summary>
        [Cancel]
        public ObservableCollection<RptTechWasteDocModel> ListDoc
        {
            get { return _ListDoc; }
            set
            {
                if (_ListDoc != value)
                {
                    _ListDoc = value;
                    RaisePropertyChanged("ListDoc");
                }
            }
        }

        /// <summary>Документы организации (лимиты на размещение отходов, 20107) для выбора разрешения в отчете</summary>
        [Cancel]
        public List<DocumentCtrlSharedRowModel> ListDocuments
        {
            get
            {
                // Every read builds a new DocumentCtrlShared and queries again; nothing is cached.
                var docs = new DocumentCtrlShared();
                docs.GetData(OrganizationId, "20107");
                return docs.Data;
            }
        }

        /// <summary>Знаки отсутствия данных (вид перечисления 18) для выбора SignConst</summary>
        public List<EntypesRowModel> ListSignConst
        {
            get { return EntypesModel.GetData(18); }
        }

        public static RptTechWasteModel GetData(string Id)
        {
            // FillBase runs inside GetRpt's projection over the stored entity.
            var model = TheBusinessLayer.RptBaseLogic.GetRpt(Id, rpt => FillBase(new RptTechWasteModel(), rpt));
            model.Refresh();
            // Must come after Refresh, since both FillBase and Refresh pass values through setters
            // that set IsChanged.
            model.IsChanged = false;
            return model;
        }

        protected override void Refresh()
        {
            base.Refresh();
            // base.Refresh already reloads activities; the OKATO name is recomputed here because
            // FillBase only wrote _RptOkatoId.
            SetRptOkatoById();
            // Stored rows map their own Id to RptDocId and their DocId to Id; ListDoc carries
            // [Cancel], so reloading it does not mark the report changed.
            ListDoc = string.IsNullOrEmpty(Id) ? new ObservableCollection<RptTechWasteDocModel>()
                : new ObservableCollection<RptTechWasteDocModel>(TheBusinessLayer.RptTechWasteLogic.GetRptTechWasteDocs(Id, q => q.Select(d => new RptTechWasteDocModel
                {
                    RptDocId = d.Id,
                    Id = d.DocId,
                    SignConst = d.SignConst,
                    ExtBDate = d.ExtBDate,
                    ExtEDate = d.ExtEDate
                })));
        }
    }
}
