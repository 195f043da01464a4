/*
 * Dialog that applies one surface style to any number of surfaces. FillData loads style names from
 * SurfaceStylesUts.ReadTinStyles into the combo box and surface names from ReadTinSurface into the
 * multi-select list, so it must run before the form is shown. On OK, each selected surface name is
 * passed with the chosen style name to SurfaceStylesUts.SetTinStyle. Only names travel between the
 * lists and the setter; the ObjectId in each Container is not used here.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Surface.SurfaceStylesUts
{
    public class DialogStyle : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button button1_ok;
        private System.Windows.Forms.Button button2_cancel;
        private System.Windows.Forms.ComboBox comboBox1_Style;
        private System.Windows.Forms.ListBox listBox1_Surface;
        private IContainer components = null;

        public DialogStyle()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Preselects the first style and the first surface. If a list is empty, setting
        /// SelectedIndex to 0 throws, the catch stops filling, and any later list stays empty.
        /// </summary>
        public void FillData()
        {
            Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor editor = mdiActiveDocument.Editor;
            Database database = mdiActiveDocument.Database;
            CivilDocument activeDocument = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;

            System.Collections.Generic.List<Container> lstStyle = SurfaceStylesUts.ReadTinStyles();
            System.Collections.Generic.List<Container> lstSurface = SurfaceStylesUts.ReadTinSurface();
            try
            {
                foreach (Container item in lstStyle)
                {
                    this.comboBox1_Style.Items.Add(item.Name);
                }
                this.comboBox1_Style.SelectedIndex = 0;
                foreach (Container item in lstSurface)
                {
                    this.listBox1_Surface.Items.Add(item.Name);
                }
                this.listBox1_Surface.SelectedIndex = 0;
            }
            catch (System.Exception)
		    {
	        }
            // Queues a regen to run once AutoCAD is idle, and does so even when filling stopped
            // early.
            mdiActiveDocument.SendStringToExecute("._regen ", true, false, false);
        }

        private void button2_cancel_Click(object sender, System.EventArgs e)
        {
            base.Close();
        }

        private void button1_ok_Click(object sender, System.EventArgs e)
        {
            base.Close();
            System.Collections.Generic.List<Container> list = new System.Collections.Generic.List<Container>();
            // Builds one Container per highlighted surface from its name alone, leaving Id at its
            // default.
            foreach (string current in this.listBox1_Surface.SelectedItems)
            {
                list.Add(new Container
                {
                    Name = current
                });
            }
            // Surfaces and styles are matched by name only; without a selected style nothing
            // changes.
            if (this.comboBox1_Style.SelectedItem == null) return;
            for (int i = 0; i < list.Count; i++)
            {
                // Every selected surface gets the same style, looked up by its display text.
                SurfaceStylesUts.SetTinStyle(list[i].Name, this.comboBox1_Style.SelectedItem.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The list uses MultiExtended selection, so Shift and Ctrl pick several surfaces. Enter
        /// triggers OK and Esc triggers Cancel through AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(DialogStyle));
            this.button1_ok = new System.Windows.Forms.Button();
            this.button2_cancel = new System.Windows.Forms.Button();
            this.comboBox1_Style = new System.Windows.Forms.ComboBox();
            this.listBox1_Surface = new System.Windows.Forms.ListBox();
            base.SuspendLayout();
            this.button1_ok.Location = new System.Drawing.Point(34, 169);
            this.button1_ok.Name = "button1_ok";
            this.button1_ok.Size = new System.Drawing.Size(75, 23);
            this.button1_ok.TabIndex = 2;
            this.button1_ok.Text = "Ok";
            this.button1_ok.UseVisualStyleBackColor = true;
            this.button1_ok.Click += new System.EventHandler(this.button1_ok_Click);
            this.button2_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2_cancel.Location = new System.Drawing.Point(127, 169);
            this.button2_cancel.Name = "button2_cancel";
            this.button2_cancel.Size = new System.Drawing.Size(75, 23);
            this.button2_cancel.TabIndex = 3;
            this.button2_cancel.Text = "Cancel";
            this.button2_cancel.UseVisualStyleBackColor = true;
            this.button2_cancel.Click += new System.EventHandler(this.button2_cancel_Click);
            this.comboBox1_Style.FormattingEnabled = true;
            this.comboBox1_Style.Location = new System.Drawing.Point(13, 142);
            this.comboBox1_Style.Name = "comboBox1_Style";
            this.comboBox1_Style.Size = new System.Drawing.Size(213, 21);
            this.comboBox1_Style.TabIndex = 4;
            this.listBox1_Surface.FormattingEnabled = true;
            this.listBox1_Surface.Location = new System.Drawing.Point(13, 4);
            this.listBox1_Surface.Name = "listBox1_Surface";
            this.listBox1_Surface.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBox1_Surface.Size = new System.Drawing.Size(213, 121);
            this.listBox1_Surface.TabIndex = 5;
            base.AcceptButton = this.button1_ok;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.CancelButton = this.button2_cancel;
            base.ClientSize = new System.Drawing.Size(239, 207);
            base.Controls.Add(this.listBox1_Surface);
            base.Controls.Add(this.comboBox1_Style);
            base.Controls.Add(this.button2_cancel);
            base.Controls.Add(this.button1_ok);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "DialogStyle";
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Change Surface Style";
            base.ResumeLayout(false);
        }
    }
}
