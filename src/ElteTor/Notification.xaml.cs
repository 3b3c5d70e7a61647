using System;
using System.Windows;

namespace ElteTor
{
    /// <summary>
    /// Interaction logic for Notification.xaml
    /// </summary>
    public partial class Notification : Window
    {
        public PanelWindow pw;

        public Notification()
        {
            InitializeComponent();
        }

        private void buttonOpen_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void buttonExit_Click(object sender, RoutedEventArgs e)
        {
            pw.isAllowClose = true;
            this.Close();
        }

        // closing the notification in any other way brings the panel back too
        private void Window_Closed(object sender, EventArgs e)
        {
            if (pw.isAllowClose)
                pw.Close();
            else
                pw.Show();
        }
    }
}
