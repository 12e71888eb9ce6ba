/*
 * A folder-picker dialog. On load it lists the folder names from the first column of the
 * suggestion DataSet given to setFolders, then the names from the add-in's getAll(), dropping
 * repeats. Pressing OK, pressing Enter or double-clicking a name runs accept, which stores the
 * choice in currentFolder and closes with OK. In MOVE and REPLYMOVE mode, accept first moves each
 * selected mail to the folder whose FullFolderPath matches, writes one row per mail into the
 * SQLite FOLDERS table, and in REPLYMOVE sends a reply-all. Callers must call setFolders and
 * setAddIn before showing the form, and setExplorer before a move, because OnLoad and accept use
 * those fields directly.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace InboxTool
{
    /// <summary>
    /// FormProcess lets the user pick a folder: the suggested folders first, then the other mail folders.
    /// In move mode the selected mails are moved there; the other pickers below share it.
    /// </summary>
    public class FormProcess : Form
    {
        /// <summary>
        /// The chosen name, which callers read after the dialog closes; it stays empty until accept
        /// runs with a selection, and GetFolder compares it with FullFolderPath.
        /// </summary>
        public string currentFolder = "";

        /// <summary>
        /// Holds "", "MOVE", "REPLY" or "REPLYMOVE"; any value other than MOVE or REPLYMOVE makes
        /// accept only record the choice.
        /// </summary>
        private string mode = "";
        private ThisAddIn addIn;
        private DataSet set;
        /// <summary>
        /// Rows of the first table whose first column updateDB joins into the recipients column.
        /// </summary>
        private DataSet recip;
        private Outlook.Explorer explorer;
        private Outlook.Application application;
        private ListBox folders = new ListBox();
        private TextBox message = new TextBox();

        public FormProcess()
        {
            ClientSize = new Size(520, 420);
            StartPosition = FormStartPosition.CenterScreen;
            folders.Dock = DockStyle.Fill;
            folders.IntegralHeight = false;
            // Double-click and OK share accept, so both paths move and record the mail in the same
            // way.
            folders.DoubleClick += delegate { accept(); };
            message.Dock = DockStyle.Bottom;
            message.Multiline = true;
            message.Height = 90;
            message.Visible = false;

            Button ok = new Button();
            ok.Text = "OK";
            ok.Click += delegate { accept(); };
            Button cancel = new Button();
            cancel.Text = "Cancel";
            // Cancel closes through DialogResult alone and never reaches accept, so nothing is
            // moved and currentFolder keeps its old value.
            cancel.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 34;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            // The Fill list is added first so it takes only the space left by the bottom-docked
            // message box and button row; the buttons, added last, sit at the very bottom.
            Controls.Add(folders);
            Controls.Add(message);
            Controls.Add(buttons);
        }

        public void setFolders(DataSet set, DataSet recip)
        {
            this.set = set;
            this.recip = recip;
        }

        public void setAddIn(ThisAddIn addIn)
        {
            this.addIn = addIn;
        }

        public void setTitle(string title)
        {
            Text = title;
        }

        /// <summary>
        /// Virtual so that FormNavigate can turn it into a no-op.
        /// </summary>
        public virtual void setMove()
        {
            mode = "MOVE";
        }

        public void setReply()
        {
            mode = "REPLY";
        }

        public void setReplyMove()
        {
            mode = "REPLYMOVE";
            message.Visible = true;
        }

        public void setExplorer(Outlook.Explorer explorer, Outlook.Application application)
        {
            this.explorer = explorer;
            this.application = application;
        }

        protected override void OnLoad(EventArgs e)
        {
            //suggestions in their order, then every other mail folder
            foreach (DataRow row in set.Tables[0].Rows)
            {
                // Contains compares the strings, so a repeat keeps its first position: suggestions
                // A, B, A and getAll B, C give the list A, B, C.
                if (!folders.Items.Contains(row[0].ToString()))
                {
                    folders.Items.Add(row[0].ToString());
                }
            }
            foreach (string folder in addIn.getAll())
            {
                if (!folders.Items.Contains(folder))
                {
                    folders.Items.Add(folder);
                }
            }
            if (folders.Items.Count > 0)
            {
                // With the first entry preselected, Enter accepts the top suggestion at once; on
                // an empty list nothing is selected and accept leaves the dialog open.
                folders.SelectedIndex = 0;
            }
            base.OnLoad(e);
        }

        private void accept()
        {
            if (folders.SelectedItem == null)
            {
                return;
            }
            currentFolder = folders.SelectedItem.ToString();

            if (mode == "MOVE" || mode == "REPLYMOVE")
            {
                Utils u = new Utils();
                // Items in the selection that are not MailItem, such as meetings, are skipped.
                foreach (object itm in explorer.Selection)
                {
                    if (itm is Outlook.MailItem)
                    {
                        Outlook.MailItem mail = (Outlook.MailItem)itm;
                        if (mode == "MOVE")
                        {
                            // Only a plain move marks the mail read; REPLYMOVE leaves its read
                            // state as it was.
                            mail.UnRead = false;
                        }
                        // The item that Move returns is used from here on, so the database row and
                        // the reply refer to the mail in its new folder.
                        mail = (Outlook.MailItem)mail.Move(GetFolder(currentFolder));
                        updateDB(mail, currentFolder);
                        if (mode == "REPLYMOVE")
                        {
                            Outlook.MailItem nMail = mail.ReplyAll();
                            // The typed text, passed through checkString, goes before the reply's
                            // existing body, separated by a line break.
                            nMail.HTMLBody = u.checkString(message.Text) + "<br>" + nMail.HTMLBody;
                            nMail.Send();
                        }
                    }
                }
            }
            // Setting DialogResult closes the modal dialog, including in REPLY mode, where only
            // currentFolder changes.
            DialogResult = DialogResult.OK;
        }

        public Outlook.Folder GetFolder(string path)
        {
            return findFolder(application.Session.Folders, path);
        }

        /// <summary>
        /// This is a depth-first, pre-order search using exact string equality; the first match
        /// wins and null means no folder matched. For a store \\a with the child \\a\Inbox, it
        /// checks \\a, then \\a\Inbox, then the children of Inbox, before it moves on to the next
        /// sibling.
        /// </summary>
        private Outlook.Folder findFolder(Outlook.Folders folders, string path)
        {
            foreach (Outlook.Folder folder in folders)
            {
                if (folder.FullFolderPath == path)
                {
                    return folder;
                }
                Outlook.Folder found = findFolder(folder.Folders, path);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// record a filed mail in the index, as the index build does
        /// </summary>
        public void updateDB(Outlook.MailItem mail, string folder)
        {
            string recipients = "";
            foreach (DataRow row in recip.Tables[0].Rows)
            {
                // Each row adds its value and a ";", so the rows x and y give "x;y;"; an empty
                // table gives "".
                recipients = recipients + row[0] + ";";
            }
            // A null subject becomes "". Apostrophes turn into spaces before the add-in's regex
            // removes its matches.
            string subject = ThisAddIn.s_CleanSubjectRegex.Replace((mail.Subject ?? "").Replace("'", " "), "");

            // Each call opens its own connection, and the using block closes it even when the
            // insert throws.
            using (SQLiteConnection connection = new SQLiteConnection(addIn.connString()))
            {
                connection.Open();
                SQLiteCommand cmd = new SQLiteCommand("INSERT INTO FOLDERS(FROMAD,FOLDER,RECEIVED,RECV,subject,recipients) VALUES(@from,@folder,@received,@recv,@subject,@recipients)", connection);
                cmd.Parameters.AddWithValue("@from", mail.SenderName.Replace("'", " "));
                cmd.Parameters.AddWithValue("@folder", folder);
                // The received time is stored twice: RECEIVED as text in the current culture's
                // format, for display, and RECV as ticks (100-nanosecond steps since year 1),
                // which sort in time order.
                cmd.Parameters.AddWithValue("@received", mail.ReceivedTime.ToString());
                cmd.Parameters.AddWithValue("@recv", mail.ReceivedTime.Ticks);
                cmd.Parameters.AddWithValue("@subject", subject);
                cmd.Parameters.AddWithValue("@recipients", recipients.Replace("'", " "));
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// picks the folder for Move and Reply; ThisAddIn moves, records and replies
    /// </summary>
    public class FormProcessReplyOnly : FormProcess
    {
    }

    /// <summary>
    /// picks the folder for Move and Reply with Message, with the message to reply
    /// </summary>
    public class FormProcessReply : FormProcess
    {
    }

    /// <summary>
    /// picks the folder to jump to; it moves no mail
    /// </summary>
    public class FormNavigate : FormProcess
    {
        public FormNavigate()
        {
            // setTitle, if called later, replaces this caption.
            Text = "Jump to folder";
        }

        /// <summary>
        /// Left empty, so a call to setMove leaves the mode unchanged and accept moves no mail
        /// unless setReplyMove was called.
        /// </summary>
        public override void setMove()
        {
        }
    }
}
