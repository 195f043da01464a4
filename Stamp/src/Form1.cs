using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Stamp
{
    /// <summary>
    /// Lists the attributed blocks of every layout of the chosen drawings, one row per block, and
    /// writes the edited attribute values back into the drawings.
    /// </summary>
    public class Form1 : Form
    {
        private Button button1_open;
        private Button button2_update;
        private DataGridView dataGridView1_blocks;
        /// <summary>
        /// One entry per grid row, in the same order. The update reads row i for grids[i], so rows
        /// must not be sorted or reordered between load and update.
        /// </summary>
        private List<Grid> grids = new List<Grid>();

        public Form1()
        {
            InitializeComponent();
        }

        private void button1_open_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Drawing (*.dwg)|*.dwg", Multiselect = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK) LoadFiles(dialog.FileNames);
            }
        }

        /// <summary>
        /// Shows one row per attributed block of every layout of the files: file, layout, block,
        /// then one column per attribute tag. A file that can't be read is skipped.
        /// </summary>
        public void LoadFiles(string[] filenames)
        {
            grids = new List<Grid>();
            List<string> tags = new List<string>();
            foreach (string filename in filenames)
            {
                List<File> files = cBlock.GetBlockFromFile(filename);
                if (files == null) continue;
                foreach (File file in files)
                    foreach (Block block in file.LayoutBlocks)
                    {
                        grids.Add(new Grid { Filename = file.Filename, Layout = file.Layout, Layoutname = file.Layout.LayoutName, Blockname = block.Blockname, Attribut = block.Attribute });
                        tags.AddRange(cBlock.GetAttributeTags(block));
                    }
            }

            dataGridView1_blocks.Rows.Clear();
            dataGridView1_blocks.Columns.Clear();
            dataGridView1_blocks.Columns.Add("File", "File");
            dataGridView1_blocks.Columns.Add("Layout", "Layout");
            dataGridView1_blocks.Columns.Add("Block", "Block");
            // File, layout and block name identify what to update, so these three columns are
            // read-only.
            for (int i = 0; i < 3; i++) dataGridView1_blocks.Columns[i].ReadOnly = true;
            // A tag shared by several blocks gets a single column. A row leaves the cells of tags
            // its block lacks empty.
            foreach (string tag in tags.Distinct())
                dataGridView1_blocks.Columns.Add(tag, tag);

            foreach (Grid grid in grids)
            {
                int row = dataGridView1_blocks.Rows.Add(grid.Filename, grid.Layoutname, grid.Blockname);
                // Cells are found by column name, which is the tag.
                foreach (KeyValuePair<string, string> entry in grid.Attribut)
                    dataGridView1_blocks.Rows[row].Cells[entry.Key].Value = entry.Value;
            }
        }

        /// <summary>Writes every row's attribute values back into its file's layout.</summary>
        private void button2_update_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < grids.Count; i++)
            {
                Dictionary<string, string> attribute = new Dictionary<string, string>();
                // Only the row's own tags are written back; an empty cell (null) becomes an empty
                // string.
                foreach (string tag in grids[i].Attribut.Keys)
                    attribute[tag] = Convert.ToString(dataGridView1_blocks.Rows[i].Cells[tag].Value);
                // Blocks are matched by layout and block name, so each row rewrites every
                // reference of that block in the layout and saves the file. With two such
                // references, the later row's values win.
                if (!cBlock.UpdateBlock(grids[i].Filename, grids[i].Layoutname, grids[i].Blockname, attribute))
                    MessageBox.Show("Unable to update " + grids[i].Filename);
            }
            // Reloading rereads the saved files and rebuilds grids and rows together.
            LoadFiles(grids.Select(g => g.Filename).Distinct().ToArray());
        }

        private void InitializeComponent()
        {
            button1_open = new Button { Name = "button1_open", Text = "Open...", Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(75, 23) };
            button2_update = new Button { Name = "button2_update", Text = "Update", Location = new System.Drawing.Point(93, 12), Size = new System.Drawing.Size(75, 23) };
            dataGridView1_blocks = new DataGridView
            {
                Name = "dataGridView1_blocks", Location = new System.Drawing.Point(12, 41), Size = new System.Drawing.Size(660, 300),
                AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            };
            button1_open.Click += new EventHandler(button1_open_Click);
            button2_update.Click += new EventHandler(button2_update_Click);
            Controls.AddRange(new Control[] { button1_open, button2_update, dataGridView1_blocks });
            ClientSize = new System.Drawing.Size(684, 353);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Stamp";
        }
    }
}
