/*
 * Shows the registry settings as "key - value" lines and offers a way back to the sync screen. It
 * keeps the SharedViewModel inside its own DiagnosticViewModel, so the back button can replace the
 * shared Cc.
 */
using ZaltaLio.Desktop.Model;
using ZaltaLio.Desktop.Utils;
using ZaltaLio.Desktop.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Data;

namespace ZaltaLio.Desktop.UC
{
    /// <summary>
    /// Logique d'interaction pour Diagnostic.xaml
    /// </summary>
    public partial class Diagnostic : UserControl
    {
        readonly DiagnosticViewModel _diagnosticViewModel = new DiagnosticViewModel();

        public Diagnostic(SharedViewModel sharedViewModel)
        {
            InitializeComponent();
            _diagnosticViewModel.SharedViewModel = sharedViewModel;
            DataContext = _diagnosticViewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var collectionViewSource =
               (CollectionViewSource)FindResource("ItemCollectionViewSource");
            // Missing values arrive as empty strings, so such a line reads "Email - " and is still
            // listed.
            var registryContent = Helper.GetRegistryReport();
            var items = new List<string>();
            foreach (var item in registryContent)
            {
                items.Add(item.Key + " - " + item.Value);
            }
            // The list is rebuilt on every Loaded, so reopening the screen shows the current
            // values.
            collectionViewSource.Source = items;
        }

        private void BtBackToHome_Click(object sender, RoutedEventArgs e)
        {
            _diagnosticViewModel.SharedViewModel.Cc = new Sync(_diagnosticViewModel.SharedViewModel);
        }
    }
}
