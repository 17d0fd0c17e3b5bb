/*
 * State shared by the window and every screen: the current screen in Cc, the IView used to reach
 * the window, and the version, task and diagnostic flags. Each property raises its change notice
 * when set.
 */
using ZaltaLio.Desktop.Model;
using ZaltaLio.Desktop.UC;
using ZaltaLio.Desktop.ViewModel;
using System;
using System.Windows.Controls;

namespace ZaltaLio.Desktop.ViewModel
{
    public class SharedViewModel : BaseViewModel
    {
        private ContentControl _cc;

        /// <summary>
        /// Set once in the constructor; screens call back to the window through it.
        /// </summary>
        public IView View { get; }

        public SharedViewModel(IView view)
        {
            View = view;
        }

        public ContentControl Cc {
            get { return _cc; }
            set { _cc = value; RaisePropertyChanged("Cc"); }
        }

        private bool _taskLaunched;

        public bool TaskLaunched {
            get { return _taskLaunched; }
            set { _taskLaunched = value; RaisePropertyChanged("TaskLaunched"); }
        }

        private string _version;
        public string Version {
            get { return _version; }
            set { _version = value; RaisePropertyChanged("Version"); }
        }

        private bool _modeDiagnostic;
        public bool ModeDiagnostic
        {
            get { return _modeDiagnostic; }
            set { _modeDiagnostic = value; RaisePropertyChanged("ModeDiagnostic"); }
        }

    }
}
