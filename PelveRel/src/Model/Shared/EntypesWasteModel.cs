
/*
 * Bindable entry-type row with a code, a name and a Value; Kind and Value raise change
 * notifications only when the new value differs from the stored one.
 */
namespace PelveRel.Model.Shared {
    public class EntypesWasteModel : ModelBase {
        private byte _Kind;
        private int _Value;
        public byte Kind {
            get => _Kind;
            set { if (_Kind != value) { _Kind = value; RaisePropertyChanged("Kind"); } }
        }
        [StopNotify]
        [Cancel]
        public byte Code { get; set; }
        [StopNotify]
        [Cancel]
        public string Name { get; set; }
        public int Value {
            get => _Value;
            set { if (_Value != value) { _Value = value; RaisePropertyChanged("Value"); } }
        }
    }
}
