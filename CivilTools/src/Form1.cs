using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CivilTools
{
    /// <summary>
    /// The tool box dialog. Its Surface tab lists the drawing's surfaces with their styles and
    /// hides (Freeze) or shows (Thaw) the chosen ones.
    /// </summary>
    public class Form1 : Form
    {
        private TabControl tabControl1;
        private TabPage tabPage1_Surface;
        private ListView listView1_Surface;
        private Button button1_Freeze;
        private Button button2_Thaw;

        public Form1()
        {
            InitializeComponent();
            FillSurfaces();
        }

        private void FillSurfaces()
        {
            listView1_Surface.Items.Clear();
            foreach (Details item in Surface.ReadTinSurface())
                listView1_Surface.Items.Add(new ListViewItem(new[] { item.Name, item.Style }));
        }

        private void button1_Freeze_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView1_Surface.SelectedItems)
                Surface.SetSurfaceStyleFreeze(item.Text);
            FillSurfaces();
        }

        private void button2_Thaw_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView1_Surface.SelectedItems)
                Surface.SetSurfaceStyleThaw(item.Text);
            FillSurfaces();
        }

        private void InitializeComponent()
        {
            listView1_Surface = new ListView { Name = "listView1_Surface", View = View.Details, FullRowSelect = true, HideSelection = false, Location = new System.Drawing.Point(6, 6), Size = new System.Drawing.Size(340, 200) };
            listView1_Surface.Columns.Add("Surface", 170);
            listView1_Surface.Columns.Add("Style", 160);
            button1_Freeze = new Button { Name = "button1_Freeze", Text = "Freeze", Location = new System.Drawing.Point(6, 212), Size = new System.Drawing.Size(75, 23) };
            button2_Thaw = new Button { Name = "button2_Thaw", Text = "Thaw", Location = new System.Drawing.Point(87, 212), Size = new System.Drawing.Size(75, 23) };
            button1_Freeze.Click += new EventHandler(button1_Freeze_Click);
            button2_Thaw.Click += new EventHandler(button2_Thaw_Click);
            tabPage1_Surface = new TabPage { Name = "tabPage1_Surface", Text = "Surface" };
            tabPage1_Surface.Controls.AddRange(new Control[] { listView1_Surface, button1_Freeze, button2_Thaw });
            tabControl1 = new TabControl { Name = "tabControl1", Dock = DockStyle.Fill };
            tabControl1.TabPages.Add(tabPage1_Surface);
            Controls.Add(tabControl1);
            ClientSize = new System.Drawing.Size(364, 272);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Civil Tools";
        }
    }
}
