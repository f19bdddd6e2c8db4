/*
 * Plain data holder for one shared document-control row, with string fields, boolean flags and
 * dates, and no behavior of its own.
 */
#region

using System;
#endregion

namespace PelveRel.Model.Shared
{
    public class DocumentCtrlSharedRowModel
    {
        public String Id { get; set; }

        public String Number { get; set; }

        public String Type { get; set; }

        public String TypeName { get; set; }

        public String OrganizationId { get; set; }

        public string IssuedName { get; set; }

        public String RecOrg { get; set; }

        public String Note { get; set; }

        public Boolean IsWrk { get; set; }

        /// <summary>
        /// Non-nullable, so an unset Date reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Nullable dates stay null when absent; the class enforces no order between them.
        /// </summary>
        public DateTime? BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        public Boolean Permanent { get; set; }

        public DateTime? ExtBDate { get; set; }

        public DateTime? ExtEDate { get; set; }

        public DateTime? StopDate { get; set; }

        public Boolean IsReCalc { get; set; }

        public String CpId { get; set; }
    }
}
