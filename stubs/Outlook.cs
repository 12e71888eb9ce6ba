// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook), not Outlook itself: only the
// types and members that InboxTool calls, working on the mailbox that the stand-in Outlook program loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMail, olAppointmentItem }

    // in the order of NameSpace.DefaultNames
    public enum OlDefaultFolders { olFolderDeletedItems, olFolderSentMail, olFolderInbox, olFolderCalendar, olFolderDrafts, olFolderConflicts, olFolderSyncIssues, olFolderServerFailures, olPublicFoldersAllPublicFolders }

    public enum OlAddressEntryUserType { olExchangeUserAddressEntry, olSmtpAddressEntry }

    public interface _Application
    {
        Explorer ActiveExplorer();
    }

    public class Application : _Application, IServiceProvider
    {
        public NameSpace Session = new NameSpace();
        internal Explorer explorer = new Explorer();

        public Explorer ActiveExplorer() { return explorer; }

        public object CreateItem(OlItemType ItemType)
        {
            if (ItemType == OlItemType.olAppointmentItem) return new AppointmentItem(Session);
            return new MailItem(Session);
        }

        // the host item that the add-in runtime hands to the add-in
        object IServiceProvider.GetService(Type serviceType) { return this; }
    }

    public class NameSpace
    {
        internal static readonly string[] DefaultNames = { "Deleted Items", "Sent Items", "Inbox", "Calendar", "Drafts", "Conflicts", "Sync Issues", "Server Failures", "All Public Folders" };

        public Folders Folders = new Folders();
        public Recipient CurrentUser;
        internal Dictionary<string, string> AddressBook = new Dictionary<string, string>();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            Folder folder = Folders[0].Folders.FirstOrDefault(f => f.Name == DefaultNames[(int)FolderType]);
            // Unlike Outlook, which finds a default folder by its type, this stub looks for an
            // English-named folder in the first store and throws a COMException when none exists.
            if (folder == null) throw new System.Runtime.InteropServices.COMException("The folder does not exist.");
            return folder;
        }
    }

    public class Folders : List<Folder> { }

    public class MAPIFolder
    {
        public string Name;
        public string FolderPath;
        public string FullFolderPath { get { return FolderPath; } }
        public OlItemType DefaultItemType;
        public Items Items = new Items();
        public Folders Folders = new Folders();
    }

    public class Folder : MAPIFolder { }

    public class Items : List<object>
    {
        public void Sort(string Property, bool Descending)
        {
            // The sort key is looked up as a public field; a property name in brackets, which
            // Outlook accepts, matches no field here, and the sort then fails.
            Sort((a, b) => (Descending ? -1 : 1) * Comparer.Default.Compare(a.GetType().GetField(Property).GetValue(a), b.GetType().GetField(Property).GetValue(b)));
        }
    }

    public class Explorer
    {
        public List<object> Selection = new List<object>();
        public Microsoft.Office.Core.CommandBars CommandBars = new Microsoft.Office.Core.CommandBars();
        public event Action FolderSwitch;
        private MAPIFolder currentFolder;

        public MAPIFolder CurrentFolder
        {
            get { return currentFolder; }
            set { currentFolder = value; if (FolderSwitch != null) FolderSwitch(); }
        }
    }

    public class Inspector { }

    public class AddressEntry
    {
        public OlAddressEntryUserType AddressEntryUserType = OlAddressEntryUserType.olSmtpAddressEntry;
    }

    public class Recipient
    {
        public string Name;
        public string Address;
        public AddressEntry AddressEntry = new AddressEntry();
    }

    public class Recipients
    {
        internal List<Recipient> list = new List<Recipient>();
        private NameSpace session;

        public Recipients(NameSpace session) { this.session = session; }

        public int Count { get { return list.Count; } }

        public Recipient this[int Index] { get { return list[Index - 1]; } }

        public Recipient Add(string Name)
        {
            Recipient recipient = new Recipient { Name = Name, Address = Name };
            list.Add(recipient);
            return recipient;
        }

        // a known address gets its display name
        public bool ResolveAll()
        {
            bool all = true;
            string name;
            foreach (Recipient recipient in list)
            {
                if (session.AddressBook.TryGetValue(recipient.Address, out name)) recipient.Name = name; else all = false;
            }
            return all;
        }

        public override string ToString() { return string.Join("; ", list.Select(r => r.Name)); }
    }

    public class MailItem
    {
        public NameSpace Session;
        public MAPIFolder Parent;
        public Recipients Recipients;
        public string SenderName = "";
        public string SenderEmailAddress = "";
        public string Subject = "";
        public string HTMLBody = "";
        public DateTime ReceivedTime;
        public bool UnRead;

        public MailItem(NameSpace session)
        {
            Session = session;
            Recipients = new Recipients(session);
        }

        /// <summary>
        /// This stub returns the same object it moved, while Outlook returns the item as it now
        /// exists in the destination folder.
        /// </summary>
        public object Move(MAPIFolder DestFldr)
        {
            if (Parent != null) Parent.Items.Remove(this);
            DestFldr.Items.Add(this);
            Parent = DestFldr;
            return this;
        }

        public void Delete() { Move(Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems)); }

        // to the sender and the other recipients, without the current user
        public MailItem ReplyAll()
        {
            MailItem reply = new MailItem(Session) { Subject = "RE: " + Subject, SenderName = Session.CurrentUser.Name, SenderEmailAddress = Session.CurrentUser.Address, HTMLBody = HTMLBody };
            IEnumerable<Recipient> to = new[] { new Recipient { Name = SenderName, Address = SenderEmailAddress } }.Concat(Recipients.list);
            foreach (Recipient recipient in to)
            {
                if (recipient.Address != Session.CurrentUser.Address && !reply.Recipients.list.Any(r => r.Address == recipient.Address))
                {
                    reply.Recipients.list.Add(new Recipient { Name = recipient.Name, Address = recipient.Address });
                }
            }
            return reply;
        }

        /// <summary>
        /// This stub delivers nothing: Send only stamps the time and files the mail in Sent Items.
        /// </summary>
        public void Send()
        {
            ReceivedTime = DateTime.Now;
            Move(Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail));
        }

        /// <summary>
        /// This stub writes a console line instead of opening an inspector window as Outlook does.
        /// </summary>
        public void Display(object Modal = null) { Console.WriteLine("Mail to " + Recipients + ": " + Subject); }
    }

    public class AppointmentItem
    {
        public Recipients Recipients;

        public AppointmentItem(NameSpace session) { Recipients = new Recipients(session); }

        public void Display(object Modal = null) { Console.WriteLine("Meeting with " + Recipients); }
    }
}
