/*
 * Extends M2MRelModelBase with one settable IcType string property.
 */
using System.Linq.Expressions;
using System.Windows;
using PelveRel.Model.Shared;

namespace PelveRel.Model.RptWaste {
    public class M2MDoc : M2MRelModelBase {
        public string IcType { get; set; }
    }
}
