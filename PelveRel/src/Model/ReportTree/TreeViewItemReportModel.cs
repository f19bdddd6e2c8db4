/*
 * Models one report tree node with its kind, its child nodes, and two bindable properties, IsClose
 * and Image, whose setters notify through RaisePropertyChanged.
 */
using PelveRel.Utils;
using DevExpress.Mvvm;
using System.Collections.Generic;

namespace PelveRel.Model.ReportTree
{
    public class TreeViewItemReportModel : TreeViewItemBaseModel
    {
        [Cancel]
        [StopNotify()]
        public TypeInReportTree TypeInTree { get; set; }
        [Cancel]
        [StopNotify()]
        public List<TreeViewItemReportModel> Contents { get; set; }
        bool _IsClose;
        public bool IsClose
        {
            get
            {
                return _IsClose;
            }
            set
            {
                // The early return means assigning the current value raises no notification, so
                // bindings refresh only on a real change.
                if (_IsClose == value) return;
                _IsClose = value;
                RaisePropertyChanged("IsClose");
            }
        }
        string _Image;
        public string Image
        {
            get
            {
                return _Image;
            }
            set
            {
                // String equality compares by value, so assigning an equal string raises nothing.
                if (_Image == value) return;
                _Image = value;
                RaisePropertyChanged("Image");
            }
        }
    }
}
