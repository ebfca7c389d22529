/*
 * Lets the user pick a template from a list, then shows a second panel with that template's cover
 * and name, switching between the chooseTemplate and editPptName panels.
 */
using welmetix.Common;
using welmetix.Models;
using Microsoft.Expression.Drawing.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace welmetix.Views
{
    /// <summary>
    /// CreateTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class CreateTemplate : UserControl
    {
        /// <summary>
        /// The last template clicked; it stays null until a selection is made, which Next checks.
        /// </summary>
        private TemplateModel templateModel;

        public CreateTemplate()
        {
            InitializeComponent();
            this.DataContext = new TemplateViewModle();
        }

        private void SelectedTemplate(object sender, RoutedEventArgs e)
        {
            this.templateModel = (sender as FrameworkElement).DataContext as TemplateModel;
        }

        private void Next(object sender, MouseButtonEventArgs e)
        {
            if (templateModel == null)
            {
                MessageBox.Show("请选择模板！");
                return;
            }
            // new Uri needs an absolute address, so a relative or empty cover value throws here.
            pptCover.ImageSource = new BitmapImage(new Uri(templateModel.cover));
            pptName.Text = templateModel.fileName;
            chooseTemplate.Visibility = Visibility.Hidden;
            editPptName.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Returns to the template list; the selection is kept, so Next works again right away.
        /// </summary>
        public void Back(object sender, MouseButtonEventArgs e)
        {
            chooseTemplate.Visibility = Visibility.Visible;
            editPptName.Visibility = Visibility.Hidden;
        }

        private void Create(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
