/*
 * Indexes the user's Outlook mail folders into a local SQLite file and uses that index to suggest
 * where selected messages should be moved. At startup, checkDB puts the database under local
 * application data. BuildIndex then reads settings and licence values and, once the refresh period
 * has passed, rebuilds the FOLDERS table through loopFolders and LoopItems. Three keyboard hooks
 * and a seven-button command bar are registered after that. ShowProcessDialog and Jump refill the
 * shared DataSets through getFolders and pass them to modal forms. The connection, command and
 * reader fields are shared, so each method that opens a connection replaces them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using System.Data;


using System.Data.SQLite;
using System.Reflection;
using Microsoft.Win32;
using System.Security;
using System.IO;
using System.Text.RegularExpressions;





namespace InboxTool
{
    public partial class ThisAddIn
    {
        /// <summary>
        /// Version label that every form title gets after myEmailLic, e.g. "someone V1.5".
        /// </summary>
        public string lisV = "V1.5";

        /// <summary>
        /// Shared database objects that setDb, getFolders and BuildIndex replace each time they
        /// run. LoopItems opens nothing itself and issues its queries through the objCmd that
        /// BuildIndex left bound to an open connection, so it must only run inside BuildIndex's
        /// walk.
        /// </summary>
        private System.Data.SQLite.SQLiteConnection objConnection = null;
        private System.Data.SQLite.SQLiteCommand objCmd = null;
        private System.Data.SQLite.SQLiteDataReader objReader = null;

        /// <summary>
        /// The hooks are created in ThisAddIn_Startup with the key letters in ctrlM, ctrlI and
        /// ctrlJ, which BuildIndex reads from SETTINGS first. A changed key setting therefore takes
        /// effect only on the next startup.
        /// </summary>
        private HookLibrary.KeyboardHook ctrlMHook;
        private HookLibrary.KeyboardHook ctrlIHook;
        private HookLibrary.KeyboardHook ctrlJHook;

        /// <summary>
        /// BuildIndex fills myEmailLic from the EM setting, and every dialog title shows it. alT
        /// becomes true only when the IK setting decrypts to a date, which is stored in alTD. st is
        /// set to true when the licence check fails or the trial period has run out, and
        /// ShowProcessDialog then shows an error instead of the move forms.
        /// </summary>
        public string myEmailLic = "";
        public bool alT = false;
        public System.DateTime alTD;
        public bool cont = false;
        public bool st = false;


        /// <summary>
        /// reply picks the form ShowProcessDialog opens when no button is passed: false opens
        /// FormProcess, true opens FormProcessReplyOnly. The hook handlers set it just before each
        /// call.
        /// </summary>
        public bool reply = false;
        public Outlook.MailItem myMail = null;
        /// <summary>
        /// Default hotkey letters and rebuild interval in months. BuildIndex resets each one to
        /// these values and then overrides it from the HM, HI, HJ and RC settings.
        /// </summary>
        public string ctrlM = "M";
        public string ctrlI = "S";
        public string ctrlJ = "J";
        public int refreshCount = 3;

        /// <summary>
        /// Semicolon-separated folder names that isFolderOk tests for. BuildIndex replaces the list
        /// with the IG setting when that setting exists.
        /// </summary>
        public string ignoreFolders = "Archive;Public Folders;Conversation History;SharePoint";

        /// <summary>
        /// The bar and its buttons are kept in fields so the COM button objects stay referenced. A
        /// button held only in a local variable can be collected, and its Click handler then stops
        /// firing.
        /// </summary>
        private Office.CommandBar oldBar = null;
        private Outlook._Application m_objApp = null;
        private Outlook.Explorer explorer = null;
        private Office.CommandBarButton moveButton = null;
        private Office.CommandBarButton moveReplyButton = null;
        private Office.CommandBarButton moveReplyMessageButton = null;
        private Office.CommandBarButton replyDeleteButton = null;
        private Office.CommandBarButton jumpButton = null;
        private Office.CommandBarButton meetingButton = null;
        private Office.CommandBarButton settingsButton = null;

        /// <summary>
        /// Names both the subfolder of local application data that holds IBT.sqlite and the command
        /// bar created at startup.
        /// </summary>
        const string searchTag = "InboxTool";
        /// <summary>
        /// set holds candidate folders in the columns Folder and Date, and recip holds recipient
        /// names. ShowProcessDialog and Jump rebuild both from scratch before each dialog, so no
        /// rows carry over between uses.
        /// </summary>
        private DataSet set=new DataSet("my");
        private DataSet recip = new DataSet("myrec");
    
        /// <summary>
        /// Ensures the per-user copy of IBT.sqlite exists before BuildIndex opens it. An existing
        /// copy is never overwritten, so the index and settings survive restarts. If the template
        /// file is absent next to the assembly, File.Copy throws.
        /// </summary>
        private void checkDB()
        {
            
                //If the database does not exist in the user's folder,
                //copy it there from the folder of the add-in

            string userLocation = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string folder = System.IO.Path.Combine(userLocation, searchTag);

            //Get root path
            Assembly exe = Assembly.GetExecutingAssembly();

            // get the base folder path and 
            // append the name of the .sqlite file
            Uri ub1 = new Uri(exe.CodeBase);
            string sourcePath = Path.Combine(Path.GetDirectoryName(ub1.LocalPath), "IBT.sqlite");
            if (!System.IO.Directory.Exists(folder))
            {
                // CreateDirectory is only reached on first run, or after the folder was removed.
                System.IO.Directory.CreateDirectory(folder);
            }


            string target = System.IO.Path.Combine(folder, "IBT.sqlite");

            // The copy happens only when no database exists yet, which keeps the user's index and
            // settings.
            if (!System.IO.File.Exists(target))
                System.IO.File.Copy(sourcePath, target);


           


            
        }
        /// <summary>
        /// Fetches the active explorer on each key press, so the selection read later belongs to
        /// the window the user is in now. Passing a null button is how ShowProcessDialog tells a
        /// hotkey call from a toolbar click. With reply false, this key opens FormProcess.
        /// </summary>
        void ctrlMHook_KeyPressed(object sender, HookLibrary.KeyboardHookEventArgs e)
        {
          

            explorer = m_objApp.ActiveExplorer();

           
                bool CancelDefault = false;
                reply = false;
                
               ShowProcessDialog(null, ref CancelDefault);
           
           
        }
        /// <summary>
        /// Same path as the move hotkey, but with reply true, so ShowProcessDialog opens
        /// FormProcessReplyOnly and replies to the moved messages.
        /// </summary>
        void ctrlIHook_KeyPressed(object sender, HookLibrary.KeyboardHookEventArgs e)
        {
            explorer = m_objApp.ActiveExplorer();

           
                bool CancelDefault = false;
                reply = true;
               
                ShowProcessDialog(null, ref CancelDefault);
           
        }

        /// <summary>
        /// Opens the navigation form. Jump does not read the reply flag that is set here.
        /// </summary>
        void ctrlJHook_KeyPressed(object sender, HookLibrary.KeyboardHookEventArgs e)
        {
            explorer = m_objApp.ActiveExplorer();

          
                bool CancelDefault = false;
                reply = true;
              
                Jump(null, ref CancelDefault);
          
        }
        /// <summary>
        /// Returns false when any ignored name, preceded by a backslash, occurs after the first
        /// character of the path. Outlook full paths begin with two backslashes, so a store root
        /// such as "\\Public Folders" still matches at index 1. The test is a substring match:
        /// "Archive" also excludes "\\Mailbox\\Archives\\Old".
        /// </summary>
        public bool isFolderOk(string foldername)
        {
            bool ret=true;
            string [] folder=ignoreFolders.Split(';');
            foreach(string fol in folder)
            {
                if (foldername.IndexOf("\\" + fol) > 0)
                {
                    ret = false;
                }
            }
            return ret;
        }
        /// <summary>
        /// Depth-first walk that collects the full path of each mail folder that is not ignored.
        /// When a folder is excluded, its whole subtree is skipped. The inner catch lets one
        /// unreadable folder fail without ending the walk over its siblings.
        /// </summary>
        private void getAllFolders(System.Collections.Generic.List<String> all, Outlook.Folders folders, string folderStart)
        {
            bool exclude;
            try
            {


                foreach (Outlook.Folder folder in folders)
                {
                    try
                    {
                        //SYNC ISSUES
                        exclude = !isFolderOk(folder.FullFolderPath);
                       
                        if (folder.DefaultItemType != Outlook.OlItemType.olMail)
                        {
                            exclude = true;

                        }




                        if (!exclude)
                        {
                            all.Add(folder.FullFolderPath);
                            getAllFolders(all, folder.Folders, folderStart);
                        }
                    }
                    catch
                    {
                    }

                }
            }
            catch
            { 
            
            }

        }

        /// <summary>
        /// Starts the walk at every store in the session and sorts the paths with culture-sensitive
        /// string comparison, so parents come before their subfolders.
        /// </summary>
        public System.Collections.Generic.List<String> getAll()
        {
            System.Collections.Generic.List<String> all = new System.Collections.Generic.List<string>();
            getAllFolders(all, this.Application.Session.Folders, "");
            all.Sort(delegate(string p1, string p2) { return p1.CompareTo(p2); });
            return all;
        
        }
        /// <summary>
        /// Mirrors getAllFolders, but indexes each accepted folder through LoopItems, and it only
        /// descends when recursive is true. The label text is set and Update() is called before
        /// each folder because indexing runs on the UI thread and the form would not repaint
        /// otherwise.
        /// </summary>
        private void loopFolders(Label progress,Outlook.Folders folders, string folderStart,bool recursive)
        {
            bool exclude;
            try
            {


                foreach (Outlook.Folder folder in folders)
                {
                    try
                    {





                        progress.Text = folder.FullFolderPath;
                        progress.Update();
                        //SYNC ISSUES
                        exclude = !isFolderOk(folder.FullFolderPath);



                        if (folder.DefaultItemType != Outlook.OlItemType.olMail)
                        {
                            exclude = true;

                        }




                        if (!exclude)
                        {
                            LoopItems(folder.FullFolderPath, folder, folder.Items,progress);
                            if (recursive)
                            {
                                loopFolders(progress, folder.Folders, folderStart, recursive);


                            }
                        }
                    }
                    catch
                    {
                    }

                }
            }
            catch
            { 
            
            }

        }

        /// <summary>
        /// Indexes one folder into FOLDERS, one row per sender, folder and cleaned subject. The
        /// folder parameter holds the full path that loopFolders passes in. It is compared with
        /// each default folder's FolderPath, so the Inbox, Calendar, Drafts, Sent Items, Deleted
        /// Items and similar folders are never indexed.
        /// </summary>
        private void LoopItems(string folder,Outlook.Folder myfolder, Outlook.Items Items,Label progress)
        {
            try
            {
                DateTime received = DateTime.Now;
                long id = 0;
                // IndexOf must be above 0, so the sync issues name is only caught after the
                // leading characters of the path.
                if (folder.ToUpper().IndexOf("SYNC ISSUES") > 0)
                {
                    return;
                }
                if (this.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).FolderPath == folder)
                {
                    return;
                }
                if (this.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar).FolderPath == folder)
                {
                    return;
                }
                if (this.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderConflicts).FolderPath == folder)
                {
                    return;
                }
                if (this.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDrafts).FolderPath == folder)
                {
                    return;
                }

                // GetDefaultFolder can throw for folder types a store lacks, such as public
                // folders. Because one catch covers all three checks, a throw on the first one
                // also skips the public folder and sync issues checks.
                try
                {
                    if (this.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderServerFailures).FolderPath == folder)
                    {
                        return;
                    }
                    
                     if (this.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olPublicFoldersAllPublicFolders).FolderPath == folder)
                    {
                        return;
                    }
                     if (this.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSyncIssues).FolderPath == folder)
                    {
                        return;
                    }
                    

                }
                catch
                {
                }
                if (this.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDeletedItems).FolderPath == folder)
                {
                    return;
                }
                if (this.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).FolderPath == folder) 
                {
                    return;
                }
                
                int count = 0;


                string mail = "";
                string recipients = "";
                string subject = "";
                bool bail = false;

                // Collects senders whose messages are 180 to 350 days old. Only the keys are used
                // after the loop.
                System.Collections.Hashtable hash = new System.Collections.Hashtable();
                // Sorts newest first. The age checks below depend on this order: once one message
                // is old, every later one is at least as old.
                Items.Sort("ReceivedTime", true);
                Outlook.MailItem oMail = null;



                // The current user's display name is left out of each recipient list.
                string us = this.Application.Session.CurrentUser.Name;
                foreach (object item in Items)
                {
                    count++;
                    if (item is Outlook.MailItem)
                    {
                        oMail = item as Outlook.MailItem;
                        try
                        {

                            recipients = "";
                            // Recipients is a 1-based COM collection. Both branches append the
                            // name, so each recipient other than the current user is added,
                            // followed by ';'.
                            for (int i2 = 1; i2 <= oMail.Recipients.Count; i2++)
                            {

                                if ((oMail.Recipients[i2].Name != us))
                                {
                                    if (oMail.Recipients[i2].AddressEntry.AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry)
                                    {
                                        recipients = recipients + oMail.Recipients[i2].Name + ";";
                                    }
                                    else
                                    {
                                        recipients = recipients + oMail.Recipients[i2].Name + ";";
                                    }
                                }
                            }
                            // A message addressed only to the current user stores the sender name
                            // in place of the recipient list.
                            if (recipients.Trim() == "")
                            {
                                recipients = oMail.SenderName;
                            }

                            mail = oMail.SenderName;

                            // Single quotes become spaces because sender, recipients and subject
                            // go straight into SQL literals. The folder path instead goes through
                            // sqlText, which doubles its quotes.
                            mail = mail.Replace("'", " ");
                            recipients = recipients.Replace("'", " ");

                            if (oMail.Subject == null)
                            {
                                subject = "";
                            }
                            else
                            {
                                subject = oMail.Subject;
                            }
                            subject = subject.Replace("'", " ");

                            //Clean any prefixes ( FWD, REPLY, etc from subject)
                            subject = s_CleanSubjectRegex.Replace(subject, "");




                            if (mail != "")
                            {


                                //Index subject for ONLY last 6 months
                                if (oMail.ReceivedTime < DateTime.Now.AddDays(-(180)))
                                {
                                    // For a message older than 180 days, bail is set and is never
                                    // reset in this loop. Because of the newest-first sort, no
                                    // later message in this folder gets a subject row either. Its
                                    // sender is only put in hash, unless the message is older than
                                    // 350 days, in which case the loop stops.
                                    subject = "";
                                    bail = true;

                                    if (oMail.ReceivedTime < DateTime.Now.AddDays(-(350)))
                                    {
                                        break;
                                    }

                                    hash[mail] = DateTime.Now.AddDays(-(180));
                                }

                                if (!bail)
                                {
                                    //Select based on subject first
                                    objCmd.CommandText = "SELECT * FROM FOLDERS WHERE recipients like '%" + mail + "%' and Folder='" + sqlText(folder) + "' and subject='" + subject + "'";

                                    // Looks for an existing row for this folder and cleaned
                                    // subject whose recipients text contains the sender name. Only
                                    // the first row returned is read.
                                    objReader = objCmd.ExecuteReader();
                                    bool found = false;
                                    if (objReader.Read())
                                    {
                                        received = objReader.GetDateTime(objReader.GetOrdinal("RECEIVED"));
                                        id = objReader.GetInt32(objReader.GetOrdinal("ID"));

                                        found = true;

                                    }
                                    objReader.Close();


                                    // RECEIVED holds the time as culture-formatted text, and RECV
                                    // holds the same time in ticks. getFolders sorts on RECV
                                    // because the text form does not sort by time. The row is only
                                    // moved forward when this message is newer.
                                    if (found && oMail.ReceivedTime > received)
                                    {
                                        objCmd.CommandText = "UPDATE FOLDERS SET RECEIVED='" + oMail.ReceivedTime + "', RECV=" + oMail.ReceivedTime.Ticks + " WHERE ID=" + id;
                                        objCmd.ExecuteNonQuery();
                                    }
                                    if (!found)
                                    {
                                        objReader.Close();

                                        objCmd.CommandText =
                                            "INSERT INTO FOLDERS(FROMAD,FOLDER,RECEIVED,RECV,subject,recipients) VALUES('" + mail + "','" + sqlText(folder) + "','" +
                                                  oMail.ReceivedTime + "'," +
                                                  oMail.ReceivedTime.Ticks +
                                                  ",'" + subject + "','" + recipients + "')";
                                        objCmd.ExecuteNonQuery();

                                    }
                                }

                            }

                           

                        }
                        catch (Exception e)
                        {
                            // Closes the shared reader after a failure on one message, so the next
                            // ExecuteReader on objCmd can run, and moves on to the next item.
                            objReader.Close();
                        }

                        
                       
                        oMail = null;
                    }
                }
                try
                {
                    objReader.Close();
                    // Each older sender gets a row with an empty subject, dated 320 days back.
                    // Example: a message from "Ann Lee" 200 days old gives a row that getFolders
                    // can only match by sender, and that sorts after every row of the last six
                    // months.
                    foreach (string val in hash.Keys)
                    {
                        try
                        {




                            objCmd.CommandText =
                                "INSERT INTO FOLDERS(FROMAD,FOLDER,RECEIVED,RECV,subject,recipients) VALUES('" + val + "','" +
                                      sqlText(folder) + "','" + DateTime.Now.AddDays(-(320)) + "'," + DateTime.Now.AddDays(-(320)).Ticks +",'','')";
                           
                            objCmd.ExecuteNonQuery();
                        }
                        catch
                        { 
                            
                        }
                      
                    }
                }
                catch (Exception e)
                {
                    objReader.Close();
                }


            }
            catch
            {
            
            }

        }

        /// <summary>
        /// Adds the folder and this item's received time to set once for each selected mail that
        /// has the same sender address as item.
        /// </summary>
        private void HandleMailItem(String folder, Outlook.MailItem item)
        {


            foreach (object itm in explorer.Selection)
            {
                if (itm is Outlook.MailItem)
                {
                    if ((itm as Outlook.MailItem).SenderEmailAddress == item.SenderEmailAddress )
                    {
                        object [] row=new object []{folder,item.ReceivedTime};
                        set.Tables[0].Rows.Add(row);
                    }
                }
            }
        }

        public void search(string address)
        {







        }

       
        /// <summary>
        /// Linear scan of the Folder column. getFolders calls it before each add so a folder is
        /// listed only once, at its first, highest-ranked position.
        /// </summary>
        private bool folderExists(string folder)
        {
            bool ret=false;
            for (int i = 0; i <= set.Tables[0].Rows.Count - 1; i++)
            {
                if (set.Tables[0].Rows[i][0].ToString() == folder)
                {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Points at the per-user copy of IBT.sqlite that checkDB prepares, not at the template
        /// beside the assembly.
        /// </summary>
        public string connString()
        {
            string returnValue = "";

            // get the base folder path and 
            // append the name of the .sqlite file
            string userLocation = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            string sourcePath = Path.Combine(userLocation, searchTag, "IBT.sqlite");


            returnValue = "Version=3;New=False;Compress=True;";
            returnValue = returnValue + "Data Source=" + sourcePath ;

            return returnValue;
        }

        /// <summary>
        /// Escapes text for a single-quoted SQL literal by doubling each quote, e.g. O'Neil becomes
        /// O''Neil. Null comes back unchanged, and string concatenation then adds nothing.
        /// </summary>
        private static string sqlText(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Opens a connection and rebinds the shared objCmd to it. Callers then issue their queries
        /// through objCmd and own the connection, which only getFolders and BuildIndex close
        /// themselves.
        /// </summary>
        public void setDb()
        {
            string connectionString = this.connString();
            objConnection = new System.Data.SQLite.SQLiteConnection(connectionString);         

            objConnection.Open();

           
            string strSQL = "";
            objCmd = new System.Data.SQLite.SQLiteCommand(strSQL, objConnection);
        }
        /// <summary>
        /// Fills set with candidate folders. With "" the ranking comes from each selected mail,
        /// with "LATEST" every indexed row is listed newest first, and with "ALL" each distinct
        /// folder is listed once. The connection it opens is closed at the end.
        /// </summary>
        private void getFolders(string what)
        {

            string connectionString = this.connString();
            objConnection = new System.Data.SQLite.SQLiteConnection(connectionString);         

            objConnection.Open();

            string address = "";
            string subject = "";
            string strSQL = "";
            objCmd = new System.Data.SQLite.SQLiteCommand(strSQL, objConnection);
            
            
            if (what == "")
            {
                
                // For each selected mail, three queries run in priority order. Because
                // folderExists blocks repeats, earlier queries decide the final order of the list.
                foreach (object itm in explorer.Selection)
                {
                    if (itm is Outlook.MailItem)
                    {
                        try
                        {
                            for (int i = 1; i <= (itm as Outlook.MailItem).Recipients.Count; i++)
                            {
                                    // Every recipient name goes into recip, whatever the address
                                    // type, so the forms can use the names in matching.
                                    if ((itm as Outlook.MailItem).Recipients[i].AddressEntry.AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry)
                                    {
                                        address = (itm as Outlook.MailItem).Recipients[i].Name;
                                        recip.Tables[0].Rows.Add(new object[] { address });//add recipeint name to list of potential match for subject match
                                    }
                                    else
                                    {
                                        address = (itm as Outlook.MailItem).Recipients[i].Name;
                                        recip.Tables[0].Rows.Add(new object[] { address });//add recipeint name to list of potential match for subject match

                                    }
                            }


                            address = (itm as Outlook.MailItem).SenderName;
                            // The sender name is cleaned the same way LoopItems cleaned it at
                            // index time. Without that, the stored values would not match.
                            address = address.Replace("'", " ");
                                                      

                            if ((itm as Outlook.MailItem).Subject == null)
                            {
                                subject = "";
                            }
                            else
                            {
                                subject = (itm as Outlook.MailItem).Subject;
                            }

                            subject = subject.Replace("'", " ");

                            //Clean any prefixes ( FWD, REPLY, etc from subject)
                            subject = s_CleanSubjectRegex.Replace(subject, "");

         
                            //CHECK subject and recipient first
                            objCmd.CommandText = "SELECT * FROM FOLDERS WHERE ((recipients like '%" + address + "%') or FROMAD='" + address + "') and subject='" + subject + "' order by RECV DESC";
                            // First tier: folders where this sender sent or received a message
                            // with the same cleaned subject. Example: "RE: Budget" from Ann Lee is
                            // looked up as subject "Budget" with Ann Lee as FROMAD or inside
                            // recipients.
                            objReader = objCmd.ExecuteReader();
                      

                            while (objReader.Read())
                            {
                                string[] row ={objReader.GetString(objReader.GetOrdinal("FOLDER")),null};
                                if (!folderExists(objReader.GetString(objReader.GetOrdinal("FOLDER"))))
                                {
                                    set.Tables[0].Rows.Add(row);
                                }
                            }
                            objReader.Close();

                            //CHECK by subject only
                            objCmd.CommandText = "SELECT * FROM FOLDERS WHERE  " ;
                            objCmd.CommandText = objCmd.CommandText + "  (subject='" + subject + "' ) order by RECV DESC ";
                            // Second tier: any folder holding the same cleaned subject, whoever
                            // sent it.
                            objReader = objCmd.ExecuteReader();


                            while (objReader.Read())
                            {
                                string[] row ={objReader.GetString(objReader.GetOrdinal("FOLDER")),null};
                                if (!folderExists(objReader.GetString(objReader.GetOrdinal("FOLDER"))))
                                {
                                    set.Tables[0].Rows.Add(row);
                                }
                            }
                            objReader.Close();


                            //CHECK by sender only
                            objCmd.CommandText = "SELECT * FROM FOLDERS WHERE FROMAD='" + address + "'   order by RECV DESC  limit 20";
                            // Third tier: the 20 most recent rows for this sender, whatever the
                            // subject.
                            objReader = objCmd.ExecuteReader();


                            while (objReader.Read())
                            {
                                    string[] row ={objReader.GetString(objReader.GetOrdinal("FOLDER")),null};
                                    if (!folderExists(objReader.GetString(objReader.GetOrdinal("FOLDER"))))
                                    {
                                        set.Tables[0].Rows.Add(row);
                                    }
                                } 
                            
                            objReader.Close();


                        }
                        catch (Exception e)
                        {
                            // A failure on one mail skips its remaining tiers. Only the message
                            // goes to the console, and the loop moves on to the next selected
                            // item.
                            Console.Write(e.Message);
                        }
                    }
                }

               
                
            }

            if (what == "LATEST")
            {

                objCmd.CommandText = "select folder from folders order by RECV DESC";
                // No folderExists check here, so a folder appears once for each of its indexed
                // rows, newest first.
                objReader = objCmd.ExecuteReader();

                

                while (objReader.Read())
                {
                    string[] row ={objReader.GetString(objReader.GetOrdinal("FOLDER")),null};
                    set.Tables[0].Rows.Add(row);
                   
                   
                }

                objReader.Close();


            }
            if (what == "ALL")
            {

                objCmd.CommandText = "select distinct folder from folders";
                objReader = objCmd.ExecuteReader();

                
                while (objReader.Read())
                {
                    string[] row ={objReader.GetString(objReader.GetOrdinal("FOLDER")),null};
                    set.Tables[0].Rows.Add(row);
                }

                objReader.Close();


            }

            // Closes the connection opened at the top. objCmd stays bound to it until the next
            // method replaces it.
            objConnection.Close();
        }

        /// <summary>
        /// Shared Click handler for the four move and reply buttons and for the move hotkeys. It
        /// first rebuilds set and recip and ranks folders for the selection. When nothing matches,
        /// the list falls back to every indexed folder. It then picks a form from the button
        /// caption, or from reply when Ctrl is null.
        /// </summary>
        private void ShowProcessDialog(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {

            set.Tables.Clear();
            set.Tables.Add("my");
            set.Tables[0].Columns.Add("Folder");
            set.Tables[0].Columns.Add("Date",typeof(DateTime) );


            recip.Tables.Clear();
            recip.Tables.Add("myt");
            recip.Tables[0].Columns.Add("Name");

            getFolders("");
            if (set.Tables[0].Rows.Count == 0)
            {
                getFolders("ALL");
            }



            cont = false;


            // With a null Ctrl, the reply flag chooses the form. Each branch stops at an error box
            // when st is set.
            if (Ctrl == null && reply == false)
            {
                
                if (st)
                {
                    System.Windows.Forms.MessageBox.Show("Your Trail license is no longer valid. Visit www.license-store.example to purchase a license.", "InboxTool Error", MessageBoxButtons.OK);
                }
                else
                {

                    FormProcess process;

                    process = new FormProcess();

                    process.setFolders(set,recip);
                    process.setAddIn(this);
                    process.setTitle(myEmailLic + " " + lisV);
                    process.setMove();
                    process.setExplorer(explorer, Application);
                    process.BringToFront();
                    process.ShowDialog();
                    CancelDefault = false;
                    process.Dispose();
                    process = null;
                }

                

                
            }
            else if (Ctrl == null && reply == true)
             {

                 if (st)
                 {
                     System.Windows.Forms.MessageBox.Show("Your Trail license is no longer valid. Visit www.license-store.example to purchase a license.", "InboxTool Error", MessageBoxButtons.OK);
                 }
                 else
                 {
                     FormProcessReplyOnly process;


                     process = new FormProcessReplyOnly();
                     process.setFolders(set,recip);
                     process.setTitle(myEmailLic + " " + lisV);
                     process.setAddIn(this);
                     process.setReply();

                     process.setExplorer(explorer, Application);
                     process.BringToFront();
                     process.ShowDialog();
                     CancelDefault = false;

                     // currentFolder stays empty when the user closes the form without choosing,
                     // and then nothing is moved. Otherwise each selected mail is marked read and
                     // moved, the index is updated with the moved item, and a reply-all window is
                     // opened.
                     if (process.currentFolder != "")
                     {

                         foreach (object itm in explorer.Selection)
                         {
                             //if it's an email message            
                             var mailItem = itm;
                             if (mailItem is Outlook.MailItem)
                             {
                                 var destinationFolder = process.GetFolder(process.currentFolder);

                                 ((Outlook.MailItem)mailItem).UnRead = false;
                                 // Move returns the item in its new folder. That returned object
                                 // is the one given to updateDB and used for the reply.
                                 mailItem = ((Outlook.MailItem)mailItem).Move(destinationFolder);
                                 process.updateDB((Outlook.MailItem)mailItem, process.currentFolder);
                                 Outlook.MailItem nMail = ((Outlook.MailItem)mailItem).ReplyAll();
                                 // Display(false) opens the reply without blocking, so the loop
                                 // goes on with the rest of the selection.
                                 nMail.Display(false);
                             }
                         }
                        
                    }
                    process.Dispose();
                    process = null;
                }
             }
             else
             {

                // These captions must match the strings passed to addButton exactly, or a click
                // falls through every branch.
                if (Ctrl.Caption == "Move to")
                {
                    if (st)
                    {
                        System.Windows.Forms.MessageBox.Show("Your Trail license is no longer valid. Visit www.license-store.example to purchase a license.", "InboxTool Error", MessageBoxButtons.OK);
                        return;

                    }
                    FormProcess process;

                    process = new FormProcess();

                    process.setFolders(set,recip);
                    process.setTitle(myEmailLic + " " + lisV);
                    process.setAddIn(this);
                    process.setMove();

                    process.setExplorer(explorer, Application);
                    process.BringToFront();
                    process.ShowDialog();



                    CancelDefault = false;
                    process.Dispose();
                    process = null;
                }
                if (Ctrl.Caption == "Move and Reply with Message")
                {
                    if (st)
                    {
                        System.Windows.Forms.MessageBox.Show("Your Trail license is no longer valid. Visit www.license-store.example to purchase a license.", "InboxTool Error", MessageBoxButtons.OK);
                        return;

                    }
                    FormProcessReply process;

                    process = new FormProcessReply();

                    process.setFolders(set,recip);
                    process.setTitle(myEmailLic + " " + lisV);
                    process.setAddIn(this);
                    process.setReplyMove();

                    process.setExplorer(explorer, Application);
                    process.BringToFront();
                    process.ShowDialog();



                    CancelDefault = false;
                    process.Dispose();
                    process = null;
                }
                // The reply-all window opens before the original is marked read and deleted. This
                // branch has no st check, and the folder list built above is not used.
                if (Ctrl.Caption == "Reply and Delete")
                {
                    foreach (object itm in explorer.Selection)
                    {
                        //if it's an email message            
                        var mailItem = itm;
                        if (mailItem is Outlook.MailItem)
                        {
                            Outlook.MailItem nMail = ((Outlook.MailItem)mailItem).ReplyAll();
                            nMail.Display(false);
                            ((Outlook.MailItem)mailItem).UnRead = false;
                            ((Outlook.MailItem)mailItem).Delete();


                        }
                    }
                }
               // Same flow as the reply hotkey: FormProcessReplyOnly, then move, index update and
               // reply-all for each selected mail.
               if (Ctrl.Caption == "Move and Reply")
                {

                    if (st)
                    {
                        System.Windows.Forms.MessageBox.Show("Your Trail license is no longer valid. Visit www.license-store.example to purchase a license.", "InboxTool Error", MessageBoxButtons.OK);
                    }
                    else
                    {
                        FormProcessReplyOnly process;

                        process = new FormProcessReplyOnly();
                        process.setFolders(set, recip);
                        process.setAddIn(this);
                        process.setTitle(myEmailLic + " " + lisV);
                        process.setReply();

                        process.setExplorer(explorer, Application);
                        process.BringToFront();
                        process.ShowDialog();
                        CancelDefault = false;

                        if (process.currentFolder != "")
                        {

                            foreach (object itm in explorer.Selection)
                            {
                                //if it's an email message            
                                var mailItem = itm;
                                if (mailItem is Outlook.MailItem)
                                {
                                    var destinationFolder = process.GetFolder(process.currentFolder);

                                    ((Outlook.MailItem)mailItem).UnRead = false;
                                    mailItem = ((Outlook.MailItem)mailItem).Move(destinationFolder);
                                    process.updateDB((Outlook.MailItem)mailItem, process.currentFolder);

                                    Outlook.MailItem nMail = ((Outlook.MailItem)mailItem).ReplyAll();
                                    nMail.Display(false);

                                   


                                }
                            }



                        }
                        process.Dispose();
                        process = null;
                    }


                 }





                
            }
        }
        /// <summary>
        /// Builds a new appointment whose attendees are the senders and recipients of the selected
        /// mails, leaving out the current user. A name already among the attendees is not added
        /// again. Example: two selected mails from Ann Lee add her only once. The appointment is
        /// shown unsaved for the user to finish.
        /// </summary>
        private void CreateMeeting(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            bool pass = false;

            Outlook.AppointmentItem oAppt = (Outlook.AppointmentItem)(Application.CreateItem(Outlook.OlItemType.olAppointmentItem));

            foreach (object itm in explorer.Selection)
            {
                if (itm is Outlook.MailItem)
                {

                    //Add sender to cc
                    if ((itm as Outlook.MailItem).SenderName != this.Application.Session.CurrentUser.Name)
                    {


                        pass = true;

                        // Duplicates are found by comparing display names, so this runs after
                        // ResolveAll has turned earlier addresses into resolved names.
                        if (oAppt.Recipients.Count > 0)
                        {
                            for (int i = 1; i <= oAppt.Recipients.Count; i++)
                            {
                                if (oAppt.Recipients[i].Name == (itm as Outlook.MailItem).SenderName)
                                {
                                    pass = false;
                                }
                            }
                        }

                        if (pass)
                        {
                                // The sender is added by SMTP or Exchange address and resolved at
                                // once, so the name checks that follow can see it.
                                oAppt.Recipients.Add((itm as Outlook.MailItem).SenderEmailAddress);
                            oAppt.Recipients.ResolveAll();
                        }




                    }
                    //add to cc
                    for (int i2 = 1; i2 <= (itm as Outlook.MailItem).Recipients.Count; i2++)
                    {

                        // pass is reset for each recipient of the mail. A name found among the
                        // existing attendees blocks the add.
                        pass = true;

                        if (oAppt.Recipients.Count > 0)
                        {
                            for (int i = 1; i <= oAppt.Recipients.Count; i++)
                            {
                                if (oAppt.Recipients[i].Name == (itm as Outlook.MailItem).Recipients[i2].Name)
                                {
                                    pass = false;
                                }
                            }
                        }

                        if (pass)
                        {
                            if ((itm as Outlook.MailItem).Recipients[i2].Name != this.Application.Session.CurrentUser.Name)
                            {
                                oAppt.Recipients.Add((itm as Outlook.MailItem).Recipients[i2].Address);
                                oAppt.Recipients.ResolveAll();
                            }

                        }





                    }
                }
            }
            oAppt.Display(false);


        }

        /// <summary>
        /// Rebuilds set and recip and lists indexed folders newest first, falling back to every
        /// distinct folder when the index is empty. If the user picks one, the explorer switches to
        /// it. Because "LATEST" does not remove repeats, a folder can be listed more than once.
        /// </summary>
        private void Jump(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            set.Tables.Clear();
            set.Tables.Add("my");
            set.Tables[0].Columns.Add("Folder");
            set.Tables[0].Columns.Add("Date", typeof(DateTime));

            recip.Tables.Clear();
            recip.Tables.Add("myt");
            recip.Tables[0].Columns.Add("Name");


            getFolders("LATEST");
            if (set.Tables[0].Rows.Count == 0)
            {
                getFolders("ALL");
            }


            FormNavigate process;

            process = new FormNavigate();

            process.setFolders(set,recip);
            process.setAddIn(this);

            process.setMove();
            process.setExplorer(explorer, Application);
            process.BringToFront();
            process.ShowDialog();

            if (process.currentFolder != "")
            {
                
                // GetFolder turns the chosen path into the folder object the explorer needs. An
                // empty choice leaves the current folder unchanged.
                explorer.CurrentFolder = process.GetFolder(process.currentFolder);

            }
                
                
                
            CancelDefault = false;
            process.Dispose();
            process = null;
                    
            



        }

        /// <summary>
        /// Runs once at startup on the UI thread. It reads every setting from SETTINGS, checks the
        /// licence and trial dates, and rebuilds FOLDERS when the refresh period has passed. The
        /// label passed in shows which folder is being indexed.
        /// </summary>
        private void BuildIndex(Label progress)
        {

            DateTime lastrun=DateTime.Now;
    

            bool newRun = false;
            
            
            string connectionString=this.connString();
    

            objConnection = new System.Data.SQLite.SQLiteConnection(connectionString);


            

            objConnection.Open();
            

            string strSQL = "";
            

            // A missing RC row keeps 3 months, and non-numeric content falls back to 3. Content
            // "0" makes every start rebuild, because Now is always at least lastrun plus zero
            // months.
            refreshCount = 3;

            objCmd = new System.Data.SQLite.SQLiteCommand(strSQL, objConnection);
            objCmd.CommandText = "SELECT * FROM SETTINGS WHERE TITLE='RC'";

           

            objReader = objCmd.ExecuteReader();
            if (objReader.Read())
            {
                try
                {
                    refreshCount = Convert.ToInt32(objReader.GetString(objReader.GetOrdinal("Content")));
                }
                catch
                {
                    refreshCount = 3;
                }
            }
            objReader.Close();


            // Decides newRun. Example: with RC 3, a LastDate ten weeks old skips the rebuild and
            // one four months old triggers it. A missing row, or text that Convert.ToDateTime
            // cannot parse, also forces a rebuild.
            objCmd = new System.Data.SQLite.SQLiteCommand(strSQL, objConnection);
            objCmd.CommandText = "SELECT * FROM SETTINGS WHERE TITLE='LastDate'";

            objReader = objCmd.ExecuteReader();
            if (objReader.Read())
            {
                try
                {
                    lastrun = Convert.ToDateTime(objReader.GetString(objReader.GetOrdinal("Content")));

                    if (System.DateTime.Now >= lastrun.AddMonths(refreshCount))
                    {
                        newRun = true;
                       
                    }
                }
                catch
                { 
                
                
                    newRun = true;
                }
            }
            else newRun = true;
            objReader.Close();
            
            
                

             
                //This is to check for valid Email and License 
                
                bool valid = false;
                // eml and lic stay empty when their rows are missing, and are passed to
                // checkLicense like that.
                string lic="";
                string eml="";
                
                
                strSQL = "";
                objCmd = new System.Data.SQLite.SQLiteCommand(strSQL, objConnection);
                objCmd.CommandText = "SELECT * FROM SETTINGS WHERE TITLE='EM'";
                
               
                objReader = objCmd.ExecuteReader();
                if (objReader.Read())
                {
                    try
                    {
                       
                        eml =objReader.GetString(objReader.GetOrdinal("Content"));
                        myEmailLic = eml;
                    }
                    catch
                    {
                        eml = "";
                    }
                }
                objReader.Close();

                objCmd = new System.Data.SQLite.SQLiteCommand(strSQL, objConnection);
                objCmd.CommandText = "SELECT * FROM SETTINGS WHERE TITLE='L'";


                objReader = objCmd.ExecuteReader();
                if (objReader.Read())
                {
                    try
                    {
                        lic = objReader.GetString(objReader.GetOrdinal("Content"));
                    }
                    catch
                    {
                        lic = "";
                    }
                }
                objReader.Close();

                // Each hotkey letter is reset to its default before lookup, so deleting a key
                // setting returns to M, S or J on the next start.
                ctrlM = "M";
                objCmd = new System.Data.SQLite.SQLiteCommand(strSQL, objConnection);
                objCmd.CommandText = "SELECT * FROM SETTINGS WHERE TITLE='HM'";


                objReader = objCmd.ExecuteReader();
                if (objReader.Read())
                {
                    try
                    {
                        ctrlM = objReader.GetString(objReader.GetOrdinal("Content"));
                    }
                    catch
                    {
                        ctrlM = "M";
                    }
                }
                objReader.Close();


                ctrlI = "S";
                objCmd = new System.Data.SQLite.SQLiteCommand(strSQL, objConnection);
                objCmd.CommandText = "SELECT * FROM SETTINGS WHERE TITLE='HI'";


                objReader = objCmd.ExecuteReader();
                if (objReader.Read())
                {
                    try
                    {
                        ctrlI = objReader.GetString(objReader.GetOrdinal("Content"));
                    }
                    catch
                    {
                        ctrlI = "S";
                    }
                }
                objReader.Close();


                ctrlJ = "J";
                objCmd = new System.Data.SQLite.SQLiteCommand(strSQL, objConnection);
                objCmd.CommandText = "SELECT * FROM SETTINGS WHERE TITLE='HJ'";


                objReader = objCmd.ExecuteReader();
                if (objReader.Read())
                {
                    try
                    {
                        ctrlJ = objReader.GetString(objReader.GetOrdinal("Content"));
                    }
                    catch
                    {
                        ctrlJ = "J";
                    }
                }
                objReader.Close();

                objCmd = new System.Data.SQLite.SQLiteCommand(strSQL, objConnection);
                objCmd.CommandText = "SELECT * FROM SETTINGS WHERE TITLE='IG'";


                objReader = objCmd.ExecuteReader();
                if (objReader.Read())
                {
                    try
                    {
                        // A missing or unreadable IG row leaves the current ignore list in place.
                        ignoreFolders = objReader.GetString(objReader.GetOrdinal("Content"));
                    }
                    catch
                    {

                    }
                }
                objReader.Close();




                Utils u=new Utils();




               

                // alTD is only set when IK exists and decrypts to a parseable date. Otherwise it
                // keeps its default value, far in the past.
                alT=false;
                objCmd = new System.Data.SQLite.SQLiteCommand(strSQL, objConnection);
                objCmd.CommandText = "SELECT * FROM SETTINGS WHERE TITLE='IK'";


                objReader = objCmd.ExecuteReader();
                if (objReader.Read())
                {
                    try
                    {
                       alTD = Convert.ToDateTime(u.decrypt(objReader.GetString(objReader.GetOrdinal("Content")),"<DECRYPTION_KEY>"));
                        alT = true;
                    }
                    catch
                    {
                    }
                }
                objReader.Close();


                // valid comes only from Utils.checkLicense, and its result decides whether the
                // settings dialog is forced open below.
                valid = u.checkLicense(lic, eml,"T");




                
                // Applies only when the stored EM value trims and upper-cases to "TRAIL". After
                // more than 14 days since alTD, FOLDERS is emptied, st is set and the method
                // returns before any rebuild. Between 8 and 14 days only a warning is shown.
                if (eml.Trim().ToUpper() == "TRAIL")
                {
                    if ((System.DateTime.Now - alTD).Days > 14)
                    {
                        System.Windows.Forms.MessageBox.Show("Your Trail license is no longer valid. Visit www.license-store.example to purchase a license.", "InboxTool Error", MessageBoxButtons.OK);
                        objCmd.CommandText = "DELETE FROM FOLDERS";
                        objCmd.ExecuteNonQuery();

                        st = true;
                        return;
                    }
                    else
                    {
                        if ((System.DateTime.Now - alTD).Days > 7)
                        {
                            System.Windows.Forms.MessageBox.Show("Your Trail license is about to expire. Visit www.license-store.example to purchase a license.", "InboxTool Error", MessageBoxButtons.OK);
                        }
                    }
                }


                // st is set before the settings dialog opens. The dialog gets this add-in through
                // setAddin, and indexing goes on after it closes.
                if (!valid)
                {
                    st = true;
                    FormSettings settings;

                    settings = new FormSettings();
                    settings.setAddin(this);
                    settings.setTitle(myEmailLic + " " + lisV);
                   
                    settings.load();

                    settings.BringToFront();
                    settings.ShowDialog();

                    settings.Dispose();
                    settings = null;
                }
                
                // LastDate is deleted before the walk and written again only after loopFolders
                // returns. If a run stops part way, no date is left, so the next start rebuilds
                // again.
                if (newRun)
                {
                    objCmd.CommandText = "DELETE FROM FOLDERS";
                    objCmd.ExecuteNonQuery();
                    objCmd.CommandText = "DELETE FROM SETTINGS WHERE TITLE='LastDate'";
                    objCmd.ExecuteNonQuery();



                    loopFolders(progress,this.Application.Session.Folders, "",true);

                    // DateTime.Now is written in the current culture's format, which is what
                    // Convert.ToDateTime reads back on later starts.
                    objCmd.CommandText = "INSERT into SETTINGS(TITLE,CONTENT) VALUES('LastDate','" + DateTime.Now +"')";
                    objCmd.ExecuteNonQuery();

                    
                }
                objConnection.Close();


        }

        /// <summary>
        /// Shows the progress form without blocking. Refresh and Update paint it before BuildIndex
        /// holds the UI thread for the whole walk.
        /// </summary>
        private void StartBuildIndex()
        {
            formIndex frm = new formIndex();
            frm.Show();
            frm.Refresh();
            frm.Update();

            BuildIndex(frm.myLabel());

            frm.Close();
            frm.Dispose();
            frm = null;
        }

        /// <summary>
        /// Opens the settings form modally from the toolbar. Setting values changed there are read
        /// again by BuildIndex on the next start.
        /// </summary>
        private void ShowSettingsDialog(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {

            FormSettings settings;

            settings = new FormSettings();
            settings.setAddin(this);
            settings.setTitle(myEmailLic + " " + lisV);
            settings.load();

            settings.BringToFront();
            settings.ShowDialog();
            settings.Dispose();
            settings = null;
            CancelDefault = false;

        }

        /// <summary>
        /// The order matters: the database must exist before BuildIndex opens it, and BuildIndex
        /// must read the hotkey letters before the hooks are created.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            m_objApp = this.Application;
            explorer = this.Application.ActiveExplorer();

            checkDB();
            StartBuildIndex();

            ctrlMHook = new HookLibrary.KeyboardHook(ctrlM);
            ctrlMHook.KeyPressed += new EventHandler<HookLibrary.KeyboardHookEventArgs>(ctrlMHook_KeyPressed);
            ctrlIHook = new HookLibrary.KeyboardHook(ctrlI);
            ctrlIHook.KeyPressed += new EventHandler<HookLibrary.KeyboardHookEventArgs>(ctrlIHook_KeyPressed);
            ctrlJHook = new HookLibrary.KeyboardHook(ctrlJ);
            ctrlJHook.KeyPressed += new EventHandler<HookLibrary.KeyboardHookEventArgs>(ctrlJHook_KeyPressed);

            // The last argument makes the bar temporary, so Outlook does not keep it after closing
            // and it is created again on each startup.
            oldBar = explorer.CommandBars.Add(searchTag, missing, missing, true);
            moveButton = addButton("Move to", ShowProcessDialog);
            moveReplyButton = addButton("Move and Reply", ShowProcessDialog);
            moveReplyMessageButton = addButton("Move and Reply with Message", ShowProcessDialog);
            replyDeleteButton = addButton("Reply and Delete", ShowProcessDialog);
            jumpButton = addButton("Jump", Jump);
            meetingButton = addButton("Meeting", CreateMeeting);
            settingsButton = addButton("Settings", ShowSettingsDialog);
            oldBar.Visible = true;
        }

        /// <summary>
        /// Adds a temporary button to the InboxTool bar and attaches the handler. The returned
        /// object must be stored in a field so the Click event keeps firing.
        /// </summary>
        private Office.CommandBarButton addButton(string caption, Office._CommandBarButtonEvents_ClickEventHandler click)
        {
            Office.CommandBarButton button = (Office.CommandBarButton)oldBar.Controls.Add(Office.MsoControlType.msoControlButton, missing, missing, missing, true);
            button.Caption = caption;
            button.Click += click;
            return button;
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
        }

        #region VSTO Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            // FinishInitialization calls this before OnStartup, so ThisAddIn_Startup is attached
            // before Startup is raised.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion

        /// <summary>
        /// Removes any two-letter word followed by a colon, or lower-case "fwd:", plus the spaces
        /// after it. "RE: FW: Budget" becomes "Budget". The match is not limited to the start of
        /// the subject: "Call at 10:30" becomes "Call at 30", and upper-case "FWD:" is kept because
        /// only the lower-case three-letter form is listed.
        /// </summary>
        internal static Regex s_CleanSubjectRegex =
            new Regex(@"\b(\w{2}|fwd):\s*", RegexOptions.Compiled);
    }
}
