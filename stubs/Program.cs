// The stand-in Outlook program, not Outlook: it reads a mailbox from a text file (see README.md), loads
// InboxTool.dll as Outlook loads an add-in, shows a plain explorer window and writes the mailbox back on exit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.Office.Interop.Outlook
{
    public static class Program
    {
        const string DateFormat = "yyyy-MM-dd HH:mm";

        [STAThread]
        static void Main(string[] args)
        {
            Application app = Load(args[0]);
            IEntryPoint addIn = Start(app, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InboxTool.dll"));
            System.Windows.Forms.Application.Run(new ExplorerWindow(app));
            addIn.OnShutdown();
            Save(app, args[0]);
        }

        // as Outlook loads an add-in: the class marked StartupObjectAttribute, through its entry point
        public static IEntryPoint Start(Application app, string addInPath)
        {
            // Outlook finds the add-in's entry class through the add-in's registration and
            // deployment manifest, not by scanning the assembly for this attribute.
            Type type = Assembly.LoadFrom(addInPath).GetTypes().First(t => t.IsDefined(typeof(StartupObjectAttribute), false));
            IEntryPoint addIn = (IEntryPoint)Activator.CreateInstance(type);
            addIn.Initialize(app);
            addIn.InitializeDataBindings();
            addIn.FinishInitialization();
            return addIn;
        }

        public static Application Load(string path)
        {
            Application app = new Application();
            NameSpace session = app.Session;
            string[] lines = File.ReadAllLines(path);
            session.CurrentUser = Person(session, lines.First(l => l.StartsWith("user:")).Substring(5));
            Folder store = new Folder { Name = session.CurrentUser.Address, FolderPath = @"\\" + session.CurrentUser.Address };
            session.Folders.Add(store);
            foreach (string name in NameSpace.DefaultNames.Take(6)) GetFolder(store, name).DefaultItemType = name == "Calendar" ? OlItemType.olAppointmentItem : OlItemType.olMail;
            app.explorer.CurrentFolder = GetFolder(store, "Inbox");
            foreach (string line in lines.Where(l => l.StartsWith("folder:"))) GetFolder(store, line.Substring(7).Trim());
            foreach (string line in lines.Where(l => l.StartsWith("mail:")))
            {
                string[] field = line.Substring(5).Split('|').Select(f => f.Trim()).ToArray();
                Recipient from = Person(session, field[1]);
                MailItem mail = new MailItem(session) { SenderName = from.Name, SenderEmailAddress = from.Address, Subject = field[3], UnRead = field[5] == "unread", HTMLBody = field.Length > 6 ? field[6] : "" };
                mail.ReceivedTime = DateTime.ParseExact(field[4], DateFormat, CultureInfo.InvariantCulture);
                foreach (string to in field[2].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) mail.Recipients.list.Add(Person(session, to));
                mail.Move(GetFolder(store, field[0]));
            }
            return app;
        }

        public static void Save(Application app, string path)
        {
            Recipient user = app.Session.CurrentUser;
            List<string> lines = new List<string> { "user: " + Person(user.Name, user.Address) };
            Save(app.Session.Folders[0], "", lines);
            File.WriteAllLines(path, lines);
        }

        private static void Save(MAPIFolder parent, string path, List<string> lines)
        {
            foreach (Folder folder in parent.Folders)
            {
                string name = path + folder.Name;
                if (path != "" || !NameSpace.DefaultNames.Contains(name)) lines.Add("folder: " + name);
                foreach (MailItem mail in folder.Items.OfType<MailItem>())
                {
                    string to = string.Join("; ", mail.Recipients.list.Select(r => Person(r.Name, r.Address)));
                    lines.Add(string.Join(" | ", "mail: " + name, Person(mail.SenderName, mail.SenderEmailAddress), to, mail.Subject, mail.ReceivedTime.ToString(DateFormat, CultureInfo.InvariantCulture), mail.UnRead ? "unread" : "read", mail.HTMLBody));
                }
                Save(folder, name + @"\", lines);
            }
        }

        // "Name <address>" or a bare address; the address book learns each name
        private static Recipient Person(NameSpace session, string text)
        {
            Match m = Regex.Match(text.Trim(), @"^(.*?)\s*<(.*)>$");
            Recipient person = m.Success ? new Recipient { Name = m.Groups[1].Value, Address = m.Groups[2].Value } : new Recipient { Name = text.Trim(), Address = text.Trim() };
            session.AddressBook[person.Address] = person.Name;
            return person;
        }

        private static string Person(string name, string address) { return name == address ? address : name + " <" + address + ">"; }

        // the folder at a path of names below parent, made where it is missing
        private static Folder GetFolder(MAPIFolder parent, string path)
        {
            foreach (string name in path.Split('\\'))
            {
                Folder folder = parent.Folders.FirstOrDefault(f => f.Name == name);
                if (folder == null)
                {
                    folder = new Folder { Name = name, FolderPath = parent.FolderPath + @"\" + name };
                    parent.Folders.Add(folder);
                }
                parent = folder;
            }
            return (Folder)parent;
        }
    }

    // the folders, the mails of the current folder (their selection is Explorer.Selection) and the add-in's toolbar
    public class ExplorerWindow : Form
    {
        private Explorer explorer;
        private TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 260, HideSelection = false };
        private ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };

        public ExplorerWindow(Application app)
        {
            explorer = app.ActiveExplorer();
            Text = "Outlook (stand-in) - " + app.Session.CurrentUser.Name;
            Size = new System.Drawing.Size(900, 500);
            list.Columns.Add("From", 160);
            list.Columns.Add("Subject", 300);
            list.Columns.Add("Received", 140);
            list.Columns.Add("To", 200);
            ToolStrip bar = new ToolStrip();
            foreach (Microsoft.Office.Core.CommandBarButton button in explorer.CommandBars.Where(b => b.Visible).SelectMany(b => b.Controls))
            {
                Microsoft.Office.Core.CommandBarButton command = button;
                bar.Items.Add(command.Caption, null, (s, e) => { command.Execute(); ShowMails(); });
            }
            Controls.Add(list);
            Controls.Add(tree);
            Controls.Add(bar);
            AddFolders(tree.Nodes, app.Session.Folders);
            tree.ExpandAll();
            tree.AfterSelect += (s, e) => { if (explorer.CurrentFolder != e.Node.Tag) explorer.CurrentFolder = (MAPIFolder)e.Node.Tag; };
            list.SelectedIndexChanged += (s, e) => explorer.Selection = list.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToList();
            explorer.FolderSwitch += ShowFolder;
            Activated += (s, e) => ShowMails();
            ShowFolder();
        }

        private void AddFolders(TreeNodeCollection nodes, Folders folders)
        {
            foreach (Folder folder in folders)
            {
                TreeNode node = nodes.Add(folder.Name);
                node.Tag = folder;
                AddFolders(node.Nodes, folder.Folders);
            }
        }

        private IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }

        private void ShowFolder()
        {
            tree.SelectedNode = Nodes(tree.Nodes).FirstOrDefault(n => n.Tag == explorer.CurrentFolder);
            explorer.Selection = new List<object>();
            ShowMails();
        }

        // lists the current folder again, keeping the selection of the mails that are still there
        private void ShowMails()
        {
            List<object> selection = explorer.Selection;
            list.BeginUpdate();
            list.Items.Clear();
            // Only MailItem objects are listed, while Outlook's explorer also shows the other
            // kinds of item that a folder holds.
            foreach (MailItem mail in explorer.CurrentFolder.Items.OfType<MailItem>().OrderByDescending(m => m.ReceivedTime))
            {
                ListViewItem item = list.Items.Add(new ListViewItem(new[] { mail.SenderName, mail.Subject, mail.ReceivedTime.ToString("g"), mail.Recipients.ToString() }));
                item.Tag = mail;
                if (mail.UnRead) item.Font = new System.Drawing.Font(list.Font, System.Drawing.FontStyle.Bold);
                item.Selected = selection.Contains(mail);
            }
            list.EndUpdate();
            explorer.Selection = list.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToList();
        }
    }
}
