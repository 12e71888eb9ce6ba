/*
 * A settings dialog with one text box per key in titles. load fills each box from the CONTENT of
 * the SETTINGS row with that TITLE, or from the add-in's current value when no row exists. Save
 * writes every box back as a fresh row. setAddin must come before load or Save, because both open
 * their connection from addIn.connString().
 */
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;

namespace InboxTool
{
    /// <summary>
    /// FormSettings edits the settings in table SETTINGS; they take effect at the next start
    /// </summary>
    public class FormSettings : Form
    {
        /// <summary>
        /// titles, captions, the fields array and the inUse array in load are matched by index, so
        /// a new setting needs an entry at the same position in each.
        /// </summary>
        private static string[] titles = { "EM", "L", "HM", "HI", "HJ", "IG", "RC" };
        private static string[] captions = { "E-mail", "License code", "Move to: Ctrl +", "Move and Reply: Ctrl +", "Jump: Ctrl +", "Ignored folders (;)", "Refresh index (months)" };

        private ThisAddIn addIn;
        private TextBox[] fields = new TextBox[titles.Length];

        public FormSettings()
        {
            ClientSize = new Size(480, 270);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            for (int i = 0; i < titles.Length; i++)
            {
                Label label = new Label();
                label.Text = captions[i];
                // The rows are 30 pixels apart: the last one (i = 6) puts its label at y 195 and
                // its box at 192, above the buttons at 232.
                label.SetBounds(10, 15 + i * 30, 160, 20);
                fields[i] = new TextBox();
                fields[i].SetBounds(180, 12 + i * 30, 285, 20);
                Controls.Add(label);
                Controls.Add(fields[i]);
            }

            Button ok = new Button();
            ok.Text = "Save";
            ok.SetBounds(300, 232, 80, 26);
            // save runs before DialogResult is set, so the dialog closes only after every row has
            // been written.
            ok.Click += delegate { save(); DialogResult = DialogResult.OK; };
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.SetBounds(385, 232, 80, 26);
            cancel.DialogResult = DialogResult.Cancel;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public void setAddin(ThisAddIn addIn)
        {
            this.addIn = addIn;
        }

        public void setTitle(string title)
        {
            Text = title;
        }

        /// <summary>
        /// fill the fields from SETTINGS; a setting that is not there shows the value in use
        /// </summary>
        public void load()
        {
            // The license field (index 1) has no value in use, so it shows empty when the table
            // lacks it.
            string[] inUse = { addIn.myEmailLic, "", addIn.ctrlM, addIn.ctrlI, addIn.ctrlJ, addIn.ignoreFolders, addIn.refreshCount.ToString() };
            using (SQLiteConnection connection = new SQLiteConnection(addIn.connString()))
            {
                connection.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT CONTENT FROM SETTINGS WHERE TITLE=@title", connection);
                for (int i = 0; i < titles.Length; i++)
                {
                    // The command is reused, so the previous key's parameter is cleared first.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@title", titles[i]);
                    object content = cmd.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches, which selects the fallback; a
                    // row whose CONTENT is NULL gives DBNull, which shows as "".
                    fields[i].Text = content == null ? inUse[i] : content.ToString();
                }
            }
        }

        private void save()
        {
            using (SQLiteConnection connection = new SQLiteConnection(addIn.connString()))
            {
                connection.Open();
                // Deleting before inserting leaves exactly one row per key, even if the table held
                // duplicates; every box is written, including empty or unchanged ones.
                SQLiteCommand cmd = new SQLiteCommand("DELETE FROM SETTINGS WHERE TITLE=@title; INSERT INTO SETTINGS(TITLE,CONTENT) VALUES(@title,@content)", connection);
                for (int i = 0; i < titles.Length; i++)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@title", titles[i]);
                    cmd.Parameters.AddWithValue("@content", fields[i].Text);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
