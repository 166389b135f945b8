/*
 * Looks up public groups by uri for their names and invite status, and persists which groups have
 * message receiving turned off. SaveGroupMessageConfigFile writes one record for each group whose
 * IsInceptOrNoIncept is false, or deletes the file when no group qualifies.
 * _ReadGroupMessageConfigFile reads those records back from the end of the file and clears the
 * same flag on the first group whose Sid matches. Both depend on PGGroupManager's group table
 * already being loaded. The read keeps its stream and offset in static fields and closes the
 * stream when it finishes.
 */
#region

using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Utility;

#endregion

namespace Imps.Client.Mobile.Sp.Managers
{
    public class PGGroupsManager
    {
        /// <summary>
        /// Marker that opens every record; a record is the marker, CRLF, the sid, then CRLF.
        /// </summary>
        private const string LineConifgHead = "#*#";

        public PGGroupsManager()
        {
        }

        public static PGGroup GetPGGroupByUri(string uri)
        {
            PGGroup tempGroup = PGGroupManager._PGGroup.GetPGGroup(uri);
            if (tempGroup != null)
                return tempGroup;
            return null;
        }

        public static string GetGroupName(string uri)
        {
            // Fixed default name, returned for an empty uri or an unknown group.
            var tempGroupName = "临时群名称";
            if (uri == null || uri == string.Empty)
                return tempGroupName;
            PGGroup tempGroup = GetPGGroupByUri(uri);
            if (tempGroup != null)
                return tempGroup.Name;
            return tempGroupName;
        }

        public static void SetPGgroupStatusCode(string uri)
        {
            if (uri == null || uri == string.Empty)
                return;
            PGGroup tempGroup = GetPGGroupByUri(uri);
            if (tempGroup != null)
            {
                // Marks the group as both accepted and receiving, then refreshes the group menu
                // and tree so they reflect it.
                tempGroup.IsStatusCode200 = true;
                tempGroup.IsInceptOrNoIncept = true;
                GroupTreeViewManager.StatusChangeUpdateMenu();
                MainFormControlManager.GetPGGroupTreeView.Refresh();
            }
        }

        public static bool GetGroupInviteStatus(string uri)
        {
            if (uri == null || uri == string.Empty)
                return false;
            PGGroup tempGroup = GetPGGroupByUri(uri);
            // Unknown groups and empty uris count as not invited.
            if (tempGroup != null)
                return tempGroup.IsStatusCode200;
            return false;
        }

        public static void _ReadGroupMessageConfigFile()
        {
            // When the file is absent, every group keeps its current receiving flag.
            if (!File.Exists(_FetionGroupMessageConfigPath))
                return;
            if (_ConfigFile == null)
            {
                try
                {
                    var FetionGroupMessageConfigFi = new FileInfo(_FetionGroupMessageConfigPath);
                    Directory.CreateDirectory(FetionGroupMessageConfigFi.DirectoryName);
                    _ConfigFile = new FileStream(_FetionGroupMessageConfigPath, FileMode.Open);
                    // Reading starts at the last byte and moves toward the start of the file.
                    _lConfigFileOffset = _ConfigFile.Length - 1;
                    if (_lConfigFileOffset <= 0)
                        return;
                }
                catch (FileNotFoundException)
                {
                }
            }
            int itemCount = 0;
            int LineConifgHeadSize = LineConifgHead.Length;
            var ceBuffer = new byte[1];
            var bData = new ArrayList();
            try
            {
                // Reads at most twelve records, counted from the end of the file.
                while (itemCount < 12) // 最多讀取十二項
                {
                    // Post-decrement: the read uses the current offset, then the offset steps back
                    // one. Each byte is prepended, so bData always holds the file's tail from the
                    // current position and is decoded afresh at every step.
                    _ConfigFile.Seek(_lConfigFileOffset--, SeekOrigin.Begin);
                    if (_ConfigFile.Read(ceBuffer, 0, 1) <= 0)
                    {
                        break;
                    }
                    bData.Insert(0, ceBuffer[0]);
                    var ConfigLine = (byte[]) bData.ToArray(typeof (byte));
                    string strConfigLine = System.Text.Encoding.UTF8.GetString(ConfigLine, 0, ConfigLine.Length);
                    // A record is complete once the accumulated text begins with the marker plus
                    // CRLF. For a file holding "#*#\r\nabc\r\n", this first matches once the first
                    // '#' is read: iStart is 5, the rest is "abc\r\n" and the sid is "abc". The
                    // separator CRLF in front of a later record only adds text after the earlier
                    // record's sid, so the first CR still ends that sid.
                    if (strConfigLine.IndexOf(LineConifgHead + "\r\n") == 0)
                    {
                        int iStart = LineConifgHeadSize + 2; //+2: "LineConifgHead +"\r\n"
                        string Snid_Status_UserId = strConfigLine.Substring(iStart, strConfigLine.Length - iStart);
                        char[] tempCharArray = new[] {'\r', '\n'};
                        int tempIndex = Snid_Status_UserId.IndexOfAny(tempCharArray);
                        string tempStr = Snid_Status_UserId.Substring(0, tempIndex);
                        _sSid = Snid_Status_UserId.Substring(0, Snid_Status_UserId.IndexOfAny(tempCharArray));
                        if (_sSid != string.Empty)
                        {
                            // Only the first group with a matching Sid is marked as not receiving.
                            foreach (DictionaryEntry ey in PGGroupManager._PGGroup.GetPGGroupHash)
                            {
                                var tempgroup = ey.Value as PGGroup;
                                if (tempgroup != null && tempgroup.Sid == _sSid)
                                {
                                    tempgroup.IsInceptOrNoIncept = false;
                                    break;
                                }
                            }
                        }
                        // Clearing the buffer starts collecting the next, earlier record.
                        bData.Clear();
                        itemCount++;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Any exception, including a seek before the start of the file, ends reading
                // silently. The stream is then closed and nulled, so the next call reopens the
                // file.
                if (_ConfigFile != null)
                {
                    _ConfigFile.Close();
                    _ConfigFile = null;
                }
            }
        }

        public static void SaveGroupMessageConfigFile()
        {
            // 數據:"#*#" + "\r\n" + sid + "\r\n"
            bool bIsAddNewLine = false;
            var configStringBuilder = new System.Text.StringBuilder("");
            foreach (DictionaryEntry dictionaryEntry in PGGroupManager._PGGroup.GetPGGroupHash)
            {
                var tempgroup = dictionaryEntry.Value as PGGroup;
                // Only groups with receiving turned off are recorded. Every record after the first
                // is preceded by an extra CRLF.
                if (tempgroup != null && tempgroup.IsInceptOrNoIncept == false)
                {
                    string temStatusValue = string.Format("{0}", 0);
                    GetGroupMessageConfig(tempgroup.Sid, temStatusValue, bIsAddNewLine, configStringBuilder);
                    bIsAddNewLine = true;
                }
            }
            string configString = configStringBuilder.ToString();
            if (configString != null && configString.Length > 0)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_FetionGroupMessageConfigPath));
                // Overwrites any previous file instead of appending to it.
                var sr = new StreamWriter(_FetionGroupMessageConfigPath, false);
                sr.Write(configString);
                sr.Close();
            }
            else
            {
                try
                {
                    // With nothing to save, the file is removed, so a later read returns early and
                    // leaves every flag as it is.
                    File.Delete(_FetionGroupMessageConfigPath);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Appends one record. For example, sid "abc" with the flag set appends
        /// "\r\n#*#\r\nabc\r\n".
        /// </summary>
        private static void GetGroupMessageConfig(string sid, string statusValue, bool isAddNewLineFlag,
                                                  System.Text.StringBuilder sb)
        {
            if (isAddNewLineFlag)
                sb.Append("\r\n");
            sb.Append(LineConifgHead);
            sb.Append("\r\n");
            sb.Append(sid);
            sb.Append("\r\n");
        }

        /// <summary>
        /// Built from the folder that GetMyDocumentFetionPath returns plus a CaCheFile subfolder;
        /// both the save and the read use this path.
        /// </summary>
        private static string _FetionGroupMessageConfigPath = Path.Combine(Path.Combine(fg.GdiHelper.GetMyDocumentFetionPath(), "CaCheFile"), "GroupMessages_Confing.txt");
        /// <summary>
        /// Open only while _ReadGroupMessageConfigFile runs.
        /// </summary>
        private static FileStream _ConfigFile = null; //Document file
        /// <summary>
        /// Position of the next byte to read, moving backward.
        /// </summary>
        private static long _lConfigFileOffset = 0; //Document file offset 
        private static string _sStatusValue = string.Empty;
        /// <summary>
        /// Sid taken from the most recent record parsed.
        /// </summary>
        private static string _sSid = string.Empty;
    }
}
