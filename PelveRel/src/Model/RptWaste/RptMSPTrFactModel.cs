/*
 * A row model for one transfer-organization entry of a waste fact report: change-notifying
 * properties, a document lookup, validation and a total check before saving. Assigning
 * RptMspTrOrgId resolves the report's year and organization through the business layer, loads the
 * documents linking that organization to the transfer organization, and copies the id and note of
 * the best match into DocId and DocNote. Every notification routed through RaisePropertyChanged
 * also sets IsChanged. CalcBeforeSave reads Apr and WApr, so it reflects whatever values they hold
 * when it runs.
 */
using System;
using System.Linq;
using System.Windows;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.Shared;
using DevExpress.Xpf.LayoutControl;

namespace PelveRel.Model.RptWaste
{
    /// <summary>
    /// Implements IRptMSPTrFactData on top of ModelBase, whose RaisePropertyChanged is overridden
    /// below to track edits.
    /// </summary>
    public class RptMSPTrFactModel : ModelBase
    , IRptMSPTrFactData
    {
        private string _Id;
        private string _RptMspWasteFactId;
        private string _RptMspTrOrgId;
        private string _DocId;
        private string _DocNote;
        private byte _Type;
        private decimal? _Total;
        private decimal? _Apr;
        private decimal? _WApr;

        public string Id
        {
            get { return _Id; }
            set
            {
                if (_Id == value) return;
                _Id = value;
                RaisePropertyChanged("Id");
            }
        }

        public string RptMspWasteFactId
        {
            get { return _RptMspWasteFactId; }
            set
            {
                if (_RptMspWasteFactId == value) return;
                _RptMspWasteFactId = value;
                RaisePropertyChanged("RptMspWasteFactId");
            }
        }

        /// <summary>
        /// The setter reads RptMspWasteFactId, so that id must be assigned before this one for the
        /// lookup to find the right report.
        /// </summary>
        [StopNotify]
        public string RptMspTrOrgId
        {
            get { return _RptMspTrOrgId; }
            set
            {
                // An unchanged value returns early and skips the business-layer queries; no
                // notification is raised for this property itself.
                if (value == _RptMspTrOrgId) return;
                _RptMspTrOrgId = value;
                // Chain of lookups: fact id gives the waste report id, which gives a row carrying
                // only DocYear and OrganizationId.
                var msp = TheBusinessLayer.RptMSPLogic.GetRptMSP<RptMSPRowModel>(
                    TheBusinessLayer.RptMSPFactLogic.GetRptMSPFact<string>(this.RptMspWasteFactId,
                        (a) => a.RptMspWasteId),
                    (a) => new RptMSPRowModel()
                    {
                        DocYear = a.DocYear,
                        OrganizationId = a.OrganizationId
                    });
                var docs = new DocumentCtrlShared();
                docs.GetDocsByOrgByTrOrg(msp.OrganizationId,
                    this.RptMspTrOrgId,
                    "20084");
                // Sorting by BeginDate descending makes Find return the latest-starting document
                // whose period overlaps the report's calendar year; a null EndDate counts as
                // open-ended.
                var doc =
                    docs.Data.OrderByDescending(t => t.BeginDate)
                        .ToList()
                        .Find(
                            t =>
                                t.BeginDate <= new DateTime((int) msp.DocYear, 12, 31) &&
                                (t.EndDate ?? DateTime.MaxValue) >= new DateTime((int) msp.DocYear, 1, 1));
                // With no overlapping document both fields are cleared, and their setters raise
                // notifications that mark the row changed.
                this.DocId = doc == null ? null : doc.Id;
                this.DocNote = doc == null ? null : doc.Note;
            }
        }

        public string DocId
        {
            get { return _DocId; }
            set
            {
                if (_DocId == value) return;
                _DocId = value;
                RaisePropertyChanged("DocId");
            }
        }

        public string DocNote
        {
            get { return _DocNote; }
            set
            {
                if (_DocNote == value) return;
                _DocNote = value;
                RaisePropertyChanged("DocNote");
            }
        }

        public byte Type
        {
            get { return _Type; }
            set
            {
                if (_Type == value) return;
                _Type = value;
                RaisePropertyChanged("Type");
            }
        }

        public decimal? Total
        {
            get { return _Total; }
            set
            {
                if (_Total == value) return;
                _Total = value;
                RaisePropertyChanged("Total");
            }
        }

        public decimal? Apr
        {
            get { return _Apr; }
            set
            {
                if (_Apr == value) return;
                _Apr = value;
                RaisePropertyChanged("Apr");
            }
        }

        public decimal? WApr
        {
            get { return _WApr; }
            set
            {
                if (_WApr == value) return;
                _WApr = value;
                RaisePropertyChanged("WApr");
            }
        }

        /// <summary>
        /// A plain auto-property, so setting it raises no notification of its own.
        /// </summary>
        [StopNotify]
        public bool IsChanged { get; set; }

        public decimal CalcTotal()
        {
            return TheBusinessLayer.RptMSPTrFactLogic.CalcTotal(this.Apr, this.WApr);
        }

        /// <summary>
        /// Total is only ever raised, never lowered, and null counts as zero. With Total null and a
        /// computed 15, Total becomes 15; with Total 20 and a computed 15, it stays 20.
        /// </summary>
        public void CalcBeforeSave()
        {
            var crTotal = this.CalcTotal();
            if ((this.Total ?? 0M) < crTotal)
                this.Total = crTotal;
        }

        /// <summary>
        /// Each check runs even after an earlier failure, so one call can collect every error into
        /// info.
        /// </summary>
        public override bool IsValid(DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info = null, string propertyName = null)
        {
            bool isValid = true;
            // A null propertyName becomes the empty string, which is one of the names each check
            // passes to ErrorInfoBuilder along with its own field name.
            if (propertyName == null) propertyName = string.Empty;

            // Zero is the default byte, so a Type that was never set fails here.
            if (this.Type.Equals(0))
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Type" }, propertyName))
                {
                    ErrorInfoBuilder.AddInfo(info,
                        new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                        {
                            ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                            ErrorText = "Тип передачи - обязательное поле."
                        });
                }
            }
            // Only null fails; an empty string passes this check.
            if (this.RptMspTrOrgId == null)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "RptMspTrOrgId" }, propertyName))
                {
                    ErrorInfoBuilder.AddInfo(info,
                        new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                        {
                            ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                            ErrorText = "Наименование организации - обязательное поле."
                        });
                }
            }

            return isValid;
        }

        /// <summary>
        /// Any notification through this override marks the row changed, and nothing here sets
        /// IsChanged back to false.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            base.RaisePropertyChanged(fieldName);
            if (!this.IsChanged)
                this.IsChanged = true;
        }
    }
}
