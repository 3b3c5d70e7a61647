using System.Diagnostics;
using System.Windows;

namespace ElteTor
{
    /// <summary>
    /// Interaction logic for AndroidMarket.xaml
    /// </summary>
    public partial class AndroidMarket : Window
    {
        public AndroidMarket()
        {
            InitializeComponent();
        }

        private void buttonMarket_Click(object sender, RoutedEventArgs e)
        {
            // Opens the market URL with the shell's default handler. Setting DialogResult closes a
            // dialog shown with ShowDialog.
            Process.Start(PanelWindow.MKTURL);
            this.DialogResult = true;
        }
    }
}
