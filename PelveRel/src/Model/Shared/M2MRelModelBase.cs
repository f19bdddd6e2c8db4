/*
 * Tracks changes to an Id, keeping the previous value and flagging the row as changed.
 */
namespace PelveRel.Model.Shared
{
    public class M2MRelModelBase
    {
        public string OldId { get; set; }

        private string _id { get; set; }
        public string Id
        {
            get { return _id; }
            set
            {
                // Assigning the same value keeps OldId and leaves IsChanged untouched.
                if (_id == value) return;
                OldId = _id;
                _id = value;
                IsChanged = true;
            }
        }

        public bool IsChanged { get; set; }
    }
}
