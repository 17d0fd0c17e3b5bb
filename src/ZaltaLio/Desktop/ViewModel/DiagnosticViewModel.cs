/*
 * A list of diagnostic text lines. A change notice is raised only when the whole list is replaced,
 * not when items inside it change.
 */
using System.Collections.Generic;

namespace ZaltaLio.Desktop.ViewModel
{
    public class DiagnosticViewModel : BaseViewModel
    {
        private List<string> _itemsDiagnostic;
        public List<string> ItemsDiagnostic
        {
            get { return _itemsDiagnostic; }
            set { _itemsDiagnostic = value; RaisePropertyChanged("ItemsDiagnostic"); }
        }
    }
}
