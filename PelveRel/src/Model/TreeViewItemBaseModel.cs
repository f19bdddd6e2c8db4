/*
 * Base data for tree items: Id and ParentId identify the node, RootOrg names its organization, and
 * Note, IsSelected and IsExpanded raise PropertyChanged only when a new value differs from the
 * stored one.
 */
namespace PelveRel.Model
{
    /// <summary>
    /// База элементов деревьев.
    /// </summary>
    public class TreeViewItemBaseModel : ModelBase
    {
        [Cancel, StopNotify]
        public string Id { get; set; }

        [Cancel, StopNotify]
        public string ParentId { get; set; }

        /// <summary>
        /// Организация, к которой относится элемент.
        /// </summary>
        [Cancel, StopNotify]
        public string RootOrg { get; set; }

        string note;
        public string Note
        {
            get { return note; }
            set { if (note != value) { note = value; RaisePropertyChanged("Note"); } }
        }

        bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            // Writing the same value again raises nothing, so a view bound to IsSelected is not
            // refreshed by repeated writes.
            set { if (isSelected != value) { isSelected = value; RaisePropertyChanged("IsSelected"); } }
        }

        bool isExpanded;
        public bool IsExpanded
        {
            get { return isExpanded; }
            set { if (isExpanded != value) { isExpanded = value; RaisePropertyChanged("IsExpanded"); } }
        }
    }
}
