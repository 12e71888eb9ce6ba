/*
 * Runs the add-in end to end under xUnit. Each test writes a text mailbox, loads it with
 * Program.Load and Program.Start, clicks toolbar controls by caption, then checks folder moves,
 * console output and rows in the SQLite database. A WinForms timer started in the constructor
 * polls every 50 ms for a newly shown modal form and hands it to the next queued answer, so a
 * dialog opened inside a click is handled while that click still runs. Parallel runs are off for
 * the assembly because tests change process-wide state: Console.Out, XDG_DATA_HOME and a static
 * add-in field.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using InboxTool;
using Microsoft.Office.Interop.Outlook;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InboxTool.Tests
{
    // The jobs as a user runs them: the stand-in Outlook loads and starts the add-in, a toolbar button is
    // clicked, and each dialog is answered while it is open (one that no answer awaits is closed).
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Prefix of every full folder path, as compared against FullFolderPath and the FOLDER
        /// column.
        /// </summary>
        const string Store = @"\\ann@example.com\";
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own directory and database.
        /// </summary>
        private string data = Path.Combine(Path.GetTempPath(), "InboxToolTests", Guid.NewGuid().ToString());
        /// <summary>
        /// One handler per upcoming dialog, in opening order; dialogs beyond the queue are closed
        /// unanswered, which acts as a cancel.
        /// </summary>
        private Queue<Action<Form>> answers = new Queue<Action<Form>>();
        /// <summary>
        /// Class name for forms from the add-in's assembly, otherwise the window text, as with the
        /// message box titled "InboxTool Error".
        /// </summary>
        private List<string> seen = new List<string>();
        /// <summary>
        /// Copied out by Pick so suggestion order can be checked after the dialog is gone.
        /// </summary>
        private List<string> listed = new List<string>();
        private Timer timer = new Timer { Interval = 50 };
        /// <summary>
        /// Catches what the add-in writes to the console, such as the "Mail to" and "Meeting with"
        /// lines the tests compare; console keeps the original writer for Dispose.
        /// </summary>
        private StringWriter output = new StringWriter();
        private TextWriter console = Console.Out;
        private Microsoft.Office.Interop.Outlook.Application app;
        private ThisAddIn addIn;

        public JobTests()
        {
            // Db resolves under this variable, so the database lands in data/InboxTool/IBT.sqlite.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            Console.SetOut(output);
            // A dialog stays visible while its handler runs; without this set it would be picked
            // again on the next tick and use up another answer.
            HashSet<Form> done = new HashSet<Form>();
            timer.Tick += delegate
            {
                // The last modal form is the newest, so a dialog opened over another one is
                // handled first.
                Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !done.Contains(f));
                if (form == null) return;
                done.Add(form);
                seen.Add(form.GetType().Assembly == typeof(ThisAddIn).Assembly ? form.GetType().Name : form.Text);
                if (answers.Count > 0) answers.Dequeue()(form); else form.Close();
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
            Console.SetOut(console);
            Directory.Delete(data, true);
        }

        /// <summary>
        /// Builds one mailbox line: "mail: Inbox | from | to | Budget | &lt;time one day before
        /// now&gt; | unread" for daysAgo 1, ending in a newline; every mail starts unread.
        /// </summary>
        private static string Mail(string folder, string from, string to, string subject, int daysAgo)
        {
            return string.Join(" | ", "mail: " + folder, from, to, subject, DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd HH:mm"), "unread") + "\n";
        }

        private string Bob = "Bob Stone <bob@example.com>", Carl = "Carl Diaz <carl@example.com>", Ann = "Ann Lee <ann@example.com>";

        /// <summary>
        /// Two Inbox mails one and two days old, one filed in Projects 20 days ago and one in
        /// Suppliers 5 days ago.
        /// </summary>
        private string Mailbox()
        {
            return Mail("Inbox", Bob, Ann + "; " + Carl, "RE: Budget", 1) + Mail("Inbox", Carl, Ann + "; Eve King <eve@example.com>", "Kick-off", 2)
                + Mail("Projects", Bob, Ann, "Budget", 20) + Mail("Suppliers", "Dora Fox <dora@example.com>", Ann, "Invoice", 5);
        }

        private string Db { get { return Path.Combine(data, "InboxTool", "IBT.sqlite"); } }

        /// <summary>
        /// Copies the template database from the test output directory only when none exists yet,
        /// so settings can be seeded before Start.
        /// </summary>
        private void Setting(string title, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Db));
            if (!File.Exists(Db)) File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IBT.sqlite"), Db);
            Sql("INSERT INTO SETTINGS(TITLE,CONTENT) VALUES(@p0,@p1)", title, content);
        }

        private List<string> Sql(string sql, params object[] values)
        {
            List<string> rows = new List<string>();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Db))
            {
                connection.Open();
                SQLiteCommand cmd = new SQLiteCommand(sql, connection);
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read()) rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
            }
            return rows;
        }

        private void Start(string mailbox)
        {
            // Resets the add-in's static field through reflection, so a second Start in one test
            // begins without the earlier instance.
            typeof(ThisAddIn).Assembly.GetType("InboxTool.Globals").GetField("_ThisAddIn", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            string file = Path.Combine(data, "mailbox.txt");
            Directory.CreateDirectory(data);
            // The first line names the mailbox user; mail lines follow.
            File.WriteAllText(file, "user: " + Ann + "\n" + mailbox);
            app = Program.Load(file);
            addIn = (ThisAddIn)Program.Start(app, typeof(ThisAddIn).Assembly.Location);
        }

        private MAPIFolder Folder(OlDefaultFolders folder) { return app.Session.GetDefaultFolder(folder); }

        private List<MailItem> Mails(OlDefaultFolders folder) { return Folder(folder).Items.Cast<MailItem>().ToList(); }

        /// <summary>
        /// First throws if no control has the caption. Execute runs the command synchronously while
        /// the timer answers its dialogs.
        /// </summary>
        private void Click(string caption, params MailItem[] selection)
        {
            app.ActiveExplorer().Selection = selection.Cast<object>().ToList();
            app.ActiveExplorer().CommandBars.SelectMany(b => b.Controls).First(c => c.Caption == caption).Execute();
        }

        /// <summary>
        /// A null folder records the list and closes the dialog as a cancel. Otherwise it selects
        /// the folder, fills the first text box when a message is given, and clicks the accept
        /// button.
        /// </summary>
        private Action<Form> Pick(string folder, string message = null)
        {
            return form =>
            {
                ListBox folders = form.Controls.OfType<ListBox>().First();
                listed = folders.Items.Cast<string>().ToList();
                if (folder == null)
                {
                    form.Close();
                    return;
                }
                folders.SelectedItem = folder;
                if (message != null) form.Controls.OfType<TextBox>().First().Text = message;
                form.AcceptButton.PerformClick();
            };
        }

        [Fact]
        public void StartCopiesTheDatabaseAsksForTheLicenceBuildsTheIndexAndAddsTheToolbar()
        {
            Start(Mailbox());

            // No answer is queued, so the settings dialog shown at start is closed.
            Assert.Equal(new[] { "FormSettings" }, seen);
            Assert.True(addIn.st);
            Assert.Equal(new[] { "Move to", "Move and Reply", "Move and Reply with Message", "Reply and Delete", "Jump", "Meeting", "Settings" },
                app.ActiveExplorer().CommandBars.Where(b => b.Visible).SelectMany(b => b.Controls).Select(c => c.Caption));
            Assert.Equal(new[] { "LastDate" }, Sql("SELECT TITLE FROM SETTINGS"));
            // Only Projects and Suppliers are indexed; Inbox is left out.
            Assert.Equal(2, Sql("SELECT * FROM FOLDERS").Count);
        }

        [Fact]
        public void IndexHasOneRowPerSenderFolderAndSubjectWithSubjectsOfTheLast180DaysOnly()
        {
            // The 200-day mail keeps a Projects row with empty subject and recipients. "FW:
            // Invoice" folds into the existing Invoice row, so it adds no row.
            Start(Mailbox() + Mail("Suppliers", "Dora Fox <dora@example.com>", Ann, "FW: Invoice", 8) + Mail("Projects", Bob, Ann, "Old plan", 200));

            Assert.Equal(new[] { "Bob Stone|" + Store + "Projects|Budget|Bob Stone", "Bob Stone|" + Store + "Projects||", "Dora Fox|" + Store + "Suppliers|Invoice|Dora Fox" },
                Sql("SELECT FROMAD, FOLDER, SUBJECT, RECIPIENTS FROM FOLDERS ORDER BY FOLDER, SUBJECT DESC"));
        }

        [Fact]
        public void IndexLeavesOutTheDefaultFoldersTheIgnoredFoldersAndNonMailFolders()
        {
            // Ignoring "Private" drops both Private and Work\Private. Of the nine folders only
            // Archive remains; the others are default or non-mail folders.
            Setting("IG", "Private");
            string mails = "";
            foreach (string folder in new[] { "Inbox", "Sent Items", "Deleted Items", "Drafts", "Calendar", "Conflicts", "Private", "Work\\Private", "Archive" })
            {
                mails += Mail(folder, Bob, Ann, "Budget", 3);
            }
            Start(mails);

            Assert.Equal(new[] { Store + "Archive" }, Sql("SELECT FOLDER FROM FOLDERS"));
        }

        [Fact]
        public void MoveToMovesTheSelectedMailsToThePickedFolderAndRecordsThem()
        {
            Start(Mailbox());
            // Cleared before moving; the licence tests below assert it is set when the add-in
            // refuses to run.
            addIn.st = false;
            MailItem mail = Mails(OlDefaultFolders.olFolderInbox)[0];
            answers.Enqueue(Pick(Store + "Suppliers"));
            Click("Move to", mail);

            Assert.Equal(new[] { "FormSettings", "FormProcess" }, seen);
            Assert.Equal(Store + "Suppliers", mail.Parent.FullFolderPath);
            Assert.False(mail.UnRead);
            // "RE: " is removed from the stored subject, and each recipient name is followed by
            // ";".
            Assert.Contains("Bob Stone|Budget|Ann Lee;Carl Diaz;", Sql("SELECT FROMAD, SUBJECT, RECIPIENTS FROM FOLDERS WHERE FOLDER=@p0", Store + "Suppliers"));
        }

        [Fact]
        public void SuggestionsComeBySubjectAndPeopleThenSubjectThenSenderElseAllIndexedFolders()
        {
            // The selected Budget mail matches People by subject and a shared person, Subject by
            // subject only ("RE: " removed) and Sender by sender only. That gives the expected
            // order.
            Start(Mail("Inbox", Bob, Ann, "Budget", 1) + Mail("Inbox", "Zed <zed@example.com>", Ann, "Hello", 1)
                + Mail("Sender", Bob, Ann, "Other", 3) + Mail("Subject", "Dora Fox <dora@example.com>", "Eve King <eve@example.com>", "RE: Budget", 2)
                + Mail("People", Carl, Ann + "; " + Bob, "Budget", 4));
            addIn.st = false;
            List<MailItem> inbox = Mails(OlDefaultFolders.olFolderInbox);
            answers.Enqueue(Pick(null));
            Click("Move to", inbox[0]);
            Assert.Equal(new[] { "People", "Subject", "Sender" }, listed.Take(3).Select(f => f.Substring(Store.Length)));

            answers.Enqueue(Pick(null));
            Click("Move to", inbox[1]);
            // The unknown sender matches nothing, so every indexed folder is offered, Inbox
            // included, in no checked order.
            Assert.Equal(new[] { "People", "Sender", "Subject" }, listed.Take(3).Select(f => f.Substring(Store.Length)).OrderBy(f => f));
            Assert.Contains(Store + "Inbox", listed);
            Assert.Equal(2, Mails(OlDefaultFolders.olFolderInbox).Count);
        }

        [Fact]
        public void MoveAndReplyMovesRecordsAndOpensAReplyAllButNotWhenCancelled()
        {
            Start(Mailbox());
            addIn.st = false;
            MailItem mail = Mails(OlDefaultFolders.olFolderInbox)[0];
            // With no answer queued the dialog is closed: nothing moves and no reply opens.
            Click("Move and Reply", mail);
            Assert.Equal("Inbox", mail.Parent.Name);
            Assert.Equal("", output.ToString());

            answers.Enqueue(Pick(Store + "Projects"));
            Click("Move and Reply", mail);

            Assert.Equal(new[] { "FormSettings", "FormProcessReplyOnly", "FormProcessReplyOnly" }, seen);
            Assert.Equal(Store + "Projects", mail.Parent.FullFolderPath);
            Assert.False(mail.UnRead);
            // Two rows: the one from the mail filed 20 days ago and the one recorded now.
            Assert.Equal(2, Sql("SELECT * FROM FOLDERS WHERE FOLDER=@p0 AND SUBJECT='Budget'", Store + "Projects").Count);
            // The reply adds "RE: " to the existing subject and goes to everyone except the user.
            Assert.Equal("Mail to Bob Stone; Carl Diaz: RE: RE: Budget", output.ToString().Trim());
        }

        [Fact]
        public void MoveAndReplyWithMessageMovesAndSendsTheMessageToAll()
        {
            Start(Mailbox());
            addIn.st = false;
            MailItem mail = Mails(OlDefaultFolders.olFolderInbox)[0];
            answers.Enqueue(Pick(Store + "Suppliers", "<b>Done</b>; 'thanks'"));
            Click("Move and Reply with Message", mail);

            Assert.Equal(Store + "Suppliers", mail.Parent.FullFolderPath);
            Assert.Single(Sql("SELECT * FROM FOLDERS WHERE FOLDER=@p0 AND FROMAD='Bob Stone'", Store + "Suppliers"));
            MailItem reply = Mails(OlDefaultFolders.olFolderSentMail).Single();
            Assert.Equal("Bob Stone; Carl Diaz", reply.Recipients.ToString());
            // Angle brackets, semicolons and single quotes are removed from the message, and a
            // line break follows it.
            Assert.StartsWith("bDone/b thanks<br>", reply.HTMLBody);
        }

        [Fact]
        public void ReplyAndDeleteOpensAReplyAllAndDeletesTheMail()
        {
            // The flag is not cleared here and this command still runs.
            Start(Mailbox());
            MailItem mail = Mails(OlDefaultFolders.olFolderInbox)[1];
            Click("Reply and Delete", mail);

            Assert.Equal("Mail to Carl Diaz; Eve King: RE: Kick-off", output.ToString().Trim());
            Assert.Equal(new[] { mail }, Mails(OlDefaultFolders.olFolderDeletedItems));
            Assert.False(mail.UnRead);
        }

        [Fact]
        public void JumpShowsThePickedFolderMostRecentlyFiledFirstAndMovesNoMail()
        {
            Start(Mailbox());
            answers.Enqueue(Pick(Store + "Projects"));
            Click("Jump", Mails(OlDefaultFolders.olFolderInbox)[0]);

            // Suppliers was filed 5 days ago and Projects 20, so the most recent comes first.
            Assert.Equal(new[] { Store + "Suppliers", Store + "Projects" }, listed.Take(2));
            Assert.Equal(Store + "Projects", app.ActiveExplorer().CurrentFolder.FullFolderPath);
            Assert.Equal(2, Mails(OlDefaultFolders.olFolderInbox).Count);
        }

        [Fact]
        public void MeetingInvitesTheSendersAndRecipientsWithoutTheUserOrRepeats()
        {
            Start(Mailbox());
            Click("Meeting", Mails(OlDefaultFolders.olFolderInbox).ToArray());

            // Senders and recipients of both selected mails, without the user and with each person
            // listed once.
            Assert.Equal("Meeting with Bob Stone; Carl Diaz; Eve King", output.ToString().Trim());
        }

        [Fact]
        public void SettingsAreSavedAndReadAtTheNextStart()
        {
            Start(Mailbox());
            answers.Enqueue(form =>
            {
                // Text boxes 0, 2 and 5 hold the EM, HM and IG settings, as the query after the
                // click confirms.
                TextBox[] fields = form.Controls.OfType<TextBox>().ToArray();
                fields[0].Text = "ann@example.com";
                fields[2].Text = "K";
                fields[5].Text = "Suppliers";
                form.AcceptButton.PerformClick();
            });
            Click("Settings");
            Assert.Equal(new[] { "EM|ann@example.com", "HM|K", "IG|Suppliers" }, Sql("SELECT TITLE, CONTENT FROM SETTINGS WHERE TITLE IN ('EM','HM','IG')"));

            Start(Mailbox());
            // The second Start reads the saved values back into the add-in's fields.
            Assert.Equal("K", addIn.ctrlM);
            Assert.Equal("Suppliers", addIn.ignoreFolders);
        }

        [Fact]
        public void AMadeUpLicenceCodeIsRefused()
        {
            Setting("EM", "ann@example.com");
            // An invalid code: the settings dialog opens again at start.
            Setting("L", "1234ABCDEF0123456789ABCDEF0000012345");
            Start(Mailbox());

            Assert.Equal(new[] { "FormSettings" }, seen);
            Assert.True(addIn.st);
        }

        [Fact]
        public void AnExpiredTrialEmptiesTheIndexAndMoveToShowsTheLicenceMessage()
        {
            Setting("EM", "TRAIL");
            // Seeded so the test can show that start empties the index.
            Sql("INSERT INTO FOLDERS(FROMAD,FOLDER,SUBJECT) VALUES('Bob Stone','x','Budget')");
            Start(Mailbox());
            Assert.Empty(Sql("SELECT * FROM FOLDERS"));
            Assert.True(addIn.st);

            Click("Move to", Mails(OlDefaultFolders.olFolderInbox)[0]);
            // One error box per entry in seen; Inbox keeps both mails.
            Assert.Equal(new[] { "InboxTool Error", "InboxTool Error" }, seen);
            Assert.Equal(2, Mails(OlDefaultFolders.olFolderInbox).Count);
        }

        [Fact]
        public void TheIndexIsRebuiltRefreshCountMonthsAfterTheLastBuildAndANonNumberMeansThree()
        {
            Setting("RC", "x");
            // Two months have passed, which is fewer than the three that "x" falls back to, so no
            // rebuild happens and the template's empty index stays.
            Setting("LastDate", DateTime.Now.AddMonths(-2).ToString());
            Start(Mailbox());
            Assert.Equal(3, addIn.refreshCount);
            Assert.Empty(Sql("SELECT * FROM FOLDERS"));
            // Reads the add-in's private connection to check it is closed once start is done.
            Assert.Equal(System.Data.ConnectionState.Closed, ((SQLiteConnection)typeof(ThisAddIn).GetField("objConnection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(addIn)).State);

            // With RC at 1, two months is past the limit, so the next start rebuilds the two
            // folder rows.
            Sql("UPDATE SETTINGS SET CONTENT='1' WHERE TITLE='RC'");
            Start(Mailbox());
            Assert.Equal(2, Sql("SELECT * FROM FOLDERS").Count);
        }
    }
}
