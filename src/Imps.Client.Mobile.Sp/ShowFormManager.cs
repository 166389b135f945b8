/*
 * Keeps a process-wide list of open forms, in the order they were added, so they can be found by
 * key, told about reconnect state and brought back to the front when one closes. Forms enter
 * through AddShowedForm and leave through CloseShowedForm, which removes the form and then brings
 * the newest remaining entry to the front. ReConnectProcess walks the same list and passes the
 * connection state to each form according to its type. Every access locks the list's SyncRoot.
 */
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Refactoring;

namespace Imps.Client.Mobile.Sp
{
    public class ShowFormManager
    {
        /// <summary>
        /// The synchronized wrapper guards single calls, but enumeration is not covered, so each
        /// method still locks SyncRoot around loops and index reads.
        /// </summary>
        private static ArrayList _myShowedFormList = ArrayList.Synchronized(new ArrayList());
        /// <summary>
        /// Matches on the form's ToString() result and returns the first match in insertion order,
        /// or null when nothing matches.
        /// </summary>
        public static Form CheckUpShowedForm(string key)
        {
            lock(_myShowedFormList.SyncRoot)
            {
                foreach (Form showedForm in _myShowedFormList)
                {
                    if (showedForm.ToString() == key)
                        return showedForm;
                }

                return null;
            }
        }

        /// <summary>
        /// Skips the main form. The type checks run in order and the first match wins, so a form
        /// matching several types is handled only by the earliest check; forms of none of these
        /// types get no call.
        /// </summary>
        public static void ReConnectProcess(bool isReConnectedSuccess)
        {
        
            lock (_myShowedFormList.SyncRoot)
            {
                foreach (Form showedForm in _myShowedFormList)
                {
                    if (showedForm == MainFormControlManager.MyMainForm)
                    {
                        continue;
                      } 
                    //reconnect successful or reconnecting
                    frmScollingFormBase frmScollingBase = showedForm as frmScollingFormBase;
                    if (frmScollingBase != null)
                    {
                        if (isReConnectedSuccess)
                        {
                            frmScollingBase.SetReConnectSuccessControls();
                        }
                        else
                        {
                            frmScollingBase.SetReConnecttingControls();
                        }
                    } 
                    else if(showedForm is ChatFrm)
                    {
                        if (isReConnectedSuccess)
                        {
                            ((ChatFrm) showedForm).SetReConnectSuccessControls();
                        }
                        else
                        {
                            ((ChatFrm)showedForm).SetReConnecttingControls();
                        }
                     }
                    else if (showedForm is FormBase)
                    {
                        ((FormBase)showedForm).OnReConnectProcess(isReConnectedSuccess);
                    }
                    else if (showedForm is History.frmHistory)
                    {
                        if (isReConnectedSuccess)
                            ((History.frmHistory)showedForm).SetReConnectSuccessControls();
                        else
                            ((History.frmHistory)showedForm).SetReConnecttingControls();
                    }
                   
                }
            }
        }

        /// <summary>
        /// Appends without checking for duplicates, so a form added twice appears twice and needs
        /// two closes to leave the list.
        /// </summary>
        public static void AddShowedForm(Form showedForm)
        {
            lock(_myShowedFormList.SyncRoot)
            {
                _myShowedFormList.Add(showedForm);
            }
        }

        /// <summary>
        /// For example, with the list [A, B, C], closing B leaves [A, C] and brings C to the front;
        /// closing the only remaining form empties the list and brings nothing forward.
        /// </summary>
        public static void CloseShowedForm(Form showedForm)
        {
            if (CheckShowedListIsNull())
            {
                return;
            }
            RemoveShowedForm(showedForm);
            BringShowFormFront();
        }
        
        
        public static void BringLastFormFront()
        {
            Form lastForm = GetLastShowedForm();
            if (lastForm != null)
            {
                MainFormManager.BringShowFormFront(lastForm);
            }
        }
        private static void BringShowFormFront()
        {
            if (!CheckShowedListIsNull())
            {
                BringLastFormFront();
            }
        }


        /// <summary>
        /// Reads the newest entry at Count - 1, so the list must be non-empty; BringShowFormFront
        /// checks this before going through BringLastFormFront.
        /// </summary>
        private static Form GetLastShowedForm()
        {
            
            lock (_myShowedFormList.SyncRoot)
            {
                return _myShowedFormList[_myShowedFormList.Count - 1] as Form;
            }
        }

        private static bool CheckShowedListIsNull()
        {
            lock (_myShowedFormList.SyncRoot)
            {
                if (_myShowedFormList.Count == 0)
                {
                    return true;
                }
                return false;
            }
        }

        private static void RemoveShowedForm(Form showedForm)
        {
           
            lock (_myShowedFormList.SyncRoot)
            {
                // Breaks right after Remove because changing an ArrayList while its foreach
                // enumerator is still live makes the next step throw. The match here is by
                // reference.
                foreach (Form form in _myShowedFormList)
                {
                    if (form == showedForm)
                    {
                        _myShowedFormList.Remove(showedForm);
                        break;
                    }
                }
          
            }
        }
        
    }
}
