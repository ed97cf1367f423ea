/*
 * Hosts a set of designer controls, one per tab, and sends the toolbar, menu and file commands to
 * the designer whose tab is selected. Each tab is mapped to its designer in a dictionary. The
 * selected designer's data context is pushed into the shared gridElements panel and into its tab,
 * so the tab header can bind to Title. Designer events for drawn parts and angle changes update
 * the pen buttons and the status label. Saving wraps the designer's XML in a fixed document type
 * and root element, and opening reads that same path back into a new tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Data;

namespace APF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Every tab in tabControl1 needs an entry here, because the Designer property looks up the
        /// selected tab without checking and throws for a missing key.
        /// </summary>
        Dictionary<TabItem, DesignerCtl> m_designers = new Dictionary<TabItem,DesignerCtl>();
        /// <summary>
        /// Set only at the end of Window_Loaded; until then selection changes are ignored, because
        /// the XAML tab has no dictionary entry before that point.
        /// </summary>
        bool m_bLoaded = false;

        public Window1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts the selected item to TabItem; if no tab is selected the key is null and the lookup
        /// throws.
        /// </summary>
        DesignerCtl Designer
        {
            get { return m_designers[(TabItem)tabControl1.SelectedItem]; }
        }

        /// <summary>
        /// The designer is put into m_designers before the tab is added and selected, because
        /// selecting it raises tabControl1_SelectionChanged, which reads Designer. Callers must set
        /// the tab's DataContext afterwards for the header binding to find Title.
        /// </summary>
        DesignerCtl CreateNewDesignWindow(out TabItem ti)
        {
            ti = new TabItem();
            DesignerCtl d = new DesignerCtl();
            m_designers[ti] = d; // add to dictionary

            Grid g = new Grid();
            g.Children.Add(d);
            ti.Content = g;
            tabControl1.Items.Add(ti);
            tabControl1.SelectedItem = ti;

            // The binding has no Source, so Title is resolved against the tab's DataContext, which
            // callers set to the designer's data context.
            Binding tabHeaderBind = new Binding();
            tabHeaderBind.Path = new PropertyPath("Title");
            tabHeaderBind.Mode = BindingMode.OneWay;
            ti.SetBinding(TabItem.HeaderProperty, tabHeaderBind);

            // Designer callbacks
            d.OnAngleChanged += new DesignerCtl.DAngleChanged(Designer_OnAngleChanged);
            d.OnBottomPartDrawn += new DesignerCtl.DPartDrawn(Designer_OnBottomPartDrawn);
            d.OnTopPartDrawn += new DesignerCtl.DPartDrawn(Designer_OnTopPartDrawn);

            return d;
        }

        /// <summary>
        /// Pen-up stays disabled while the top part is drawn; clearing the status removes the
        /// drawing hint set by btnPenUp_Click.
        /// </summary>
        void Designer_OnTopPartDrawn(DesignerCtl sender, bool Drawn)
        {
            btnPenUp.IsEnabled = !Drawn;
            lblStatus.Text = "";
        }

        /// <summary>
        /// Same rule as the top part, applied to the pen-down button.
        /// </summary>
        void Designer_OnBottomPartDrawn(DesignerCtl sender, bool Drawn)
        {
            btnPenDown.IsEnabled = !Drawn;
            lblStatus.Text = "";
        }

        void Designer_OnAngleChanged(DesignerCtl sender, int Angle)
        {
            lblStatus.Text = Angle.ToString();
        }

        #region Fine UI

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion       

        #region Window Events

        /// <summary>
        /// Wires the tab declared in XAML in the same way CreateNewDesignWindow wires new tabs,
        /// except that this tab is neither added nor selected here.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Grid g = new Grid();
            DesignerCtl d = new DesignerCtl();
            g.Children.Add(d);

            TabItem ti = (TabItem) tabControl1.Items[0];
            ti.Content = g;

            Binding tabHeaderBind = new Binding();
            tabHeaderBind.Path = new PropertyPath("Title");
            tabHeaderBind.Mode = BindingMode.OneWay;
            ti.SetBinding(TabItem.HeaderProperty, tabHeaderBind);
            // The tab must be registered before m_bLoaded is set, since the selection handler
            // relies on the entry existing.
            m_designers[ti] = d;

            ti.DataContext = d.GetDataContext;
            this.gridElements.DataContext = d.GetDataContext;

            // Designer callbacks
            d.OnAngleChanged += new DesignerCtl.DAngleChanged(Designer_OnAngleChanged);
            d.OnBottomPartDrawn += new DesignerCtl.DPartDrawn(Designer_OnBottomPartDrawn);
            d.OnTopPartDrawn += new DesignerCtl.DPartDrawn(Designer_OnTopPartDrawn);

            d.Title = "Designer 1";
            // From here on, selection changes refresh gridElements and the pen buttons.
            m_bLoaded = true;
        }

        private void btnPenUp_Click(object sender, RoutedEventArgs e)
        {
            Designer.DrawingMode = DesignerCtl.DrawingModeType.Upper;
            lblStatus.Text = "Draw the high boundary with the red pencil - right click when finished";
        }

        private void btnPenDown_Click(object sender, RoutedEventArgs e)
        {
            Designer.DrawingMode = DesignerCtl.DrawingModeType.Lower;
            lblStatus.Text = "Draw the low boundary with the green pencil - right click when finished";
        }

        private void btnClearContent_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("This action will erase " + Designer.GetDataContext.Title, "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            
            Designer.Clear();
        }

        #endregion

        /// <summary>
        /// Filters keys for the numeric text boxes. Delete, Backspace, Tab and digits on either
        /// keyboard pass through. A period passes only when the text is non-empty and has no period
        /// yet: after "12", "." is accepted, but a second "." is swallowed. Every other key is
        /// marked handled and dropped.
        /// </summary>
        private void NumericTxt_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete || e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Tab)
                return;
            if (e.Key == System.Windows.Input.Key.OemPeriod)
            {
                TextBox t = sender as TextBox;
                if (t.Text.Length == 0 || t.Text.Contains("."))
                    e.Handled = true;
                return;
            }
            if ((e.Key >= System.Windows.Input.Key.D0 && e.Key <= System.Windows.Input.Key.D9) ||
                (e.Key >= System.Windows.Input.Key.NumPad0 && e.Key <= System.Windows.Input.Key.NumPad9))
                return;
            
            e.Handled = true;
        }

        private void btnNewDesigner_Click(object sender, RoutedEventArgs e)
        {
            TabItem ti;
            DesignerCtl d = CreateNewDesignWindow(out ti);
            // The selection handler already ran inside CreateNewDesignWindow; setting
            // ti.DataContext here is what lets the header binding resolve Title.
            ti.DataContext = gridElements.DataContext = d.GetDataContext; // also change current grid content
            // The number comes from the tab count after adding, so a third tab is titled "Designer
            // 3".
            d.Title = "Designer " + tabControl1.Items.Count.ToString();
        }

        /// <summary>
        /// Keeps gridElements and both pen buttons in step with the newly selected designer's
        /// state.
        /// </summary>
        private void tabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!m_bLoaded)
                return;
            DesignerCtl d = Designer;
            gridElements.DataContext = d.GetDataContext;
            btnPenUp.IsEnabled = !d.TopDrawn;
            btnPenDown.IsEnabled = !d.BottomDrawn;
        }

        private void btnFileSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving requires both boundaries to be drawn and MinBars to be at least 5; for
            // example, MinBars 4 is rejected before any dialog opens.
            if (!Designer.BottomDrawn || !Designer.TopDrawn)
            {
                MessageBox.Show(Designer.GetDataContext.Title + " has not been drawn completely.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (Designer.GetDataContext.MinBars < 5)
            {
                MessageBox.Show(Designer.GetDataContext.Title + " - minimum value of MinBars is 5.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            
            Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();
            fileDialog.Filter = "Pattern Definition Files|*.apr.xml";
            
            if (fileDialog.ShowDialog() == false)
                return;
            
            // The layout is a DOCTYPE APR-Definition, a root APR-Definition-File and a designer
            // child that the designer fills in; btnFileOpen_Click reads back the same
            // APR-Definition-File/designer path.
            XmlDocument xmlDoc = new XmlDocument();
            XmlDocumentType xmlDocType = xmlDoc.CreateDocumentType("APR-Definition", "-//JalvaDor//DTD APR 4.0//EN", null, null);
            xmlDoc.AppendChild(xmlDocType);
            XmlElement enterNode = xmlDoc.CreateElement("APR-Definition-File");
            xmlDoc.AppendChild(enterNode);
            XmlElement rootNode = xmlDoc.CreateElement("designer");
            enterNode.AppendChild(rootNode);
            Designer.Save(rootNode, xmlDoc);

            // Only the disk write is inside the try; Designer.Save has already built the XML in
            // memory.
            try
            {
                xmlDoc.Save(fileDialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Failed to save", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            MessageBox.Show("Definitions saved!", "", MessageBoxButton.OK, MessageBoxImage.Information);
        }


        private void txtTitle_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void btnFileOpen_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();

            fileDialog.Filter = "Pattern Definition Files|*.apr.xml";
            fileDialog.CheckFileExists = true;
            fileDialog.Multiselect = false;        // single file selection

            if (fileDialog.ShowDialog() == false)
                return;
            
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With a null XmlResolver, Load does not fetch external resources such as the DTD
                // named in the doctype.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileDialog.FileName);
                // SelectSingleNode returns null when the root element or the designer child
                // differs from the layout written by btnFileSave_Click.
                XmlElement rootNode = (XmlElement)xmlDoc.SelectSingleNode("APR-Definition-File/designer");
                if (rootNode == null)
                {
                    MessageBox.Show("Pattern definition file has a wrong format.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                TabItem ti;
                // A new tab is always created for a loaded file; the current designer is never
                // overwritten.
                DesignerCtl d = CreateNewDesignWindow(out ti);
                d.Load(rootNode);
                // Assigning the context after Load makes the header and grid show the loaded
                // values, including Title.
                ti.DataContext = gridElements.DataContext = d.GetDataContext; // also change current grid content
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Failed to load", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region Help

        private void miHelpContents_Click(object sender, RoutedEventArgs e)
        {
            // The name is resolved against the executable's folder, whatever the current working
            // directory.
            System.Diagnostics.Process.Start(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Apr.pdf"));
        }

        /// <summary>
        /// ShowDialog blocks this window until the About window closes.
        /// </summary>
        private void miHelpAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow d = new AboutWindow();
            d.ShowDialog();
        }
        #endregion
    }
}
