/*
 * Subclasses the SMS detail form to supply reply and forward actions for the message selected in
 * its tree. Both actions first read the tree selection and do nothing unless a non-group item is
 * selected. Both then hand the outgoing message to ChatManager.SendMessageByLocalSms. Forward also
 * asks through a popup whether to use a typed number or to pick a contact from the address list.
 */
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Sms;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.ControlsEx;

namespace Imps.Client.Mobile.Sms
{
    public class FormSmsDetailFinal : Imps.Client.Mobile.ControlsEx.FormSmsDetail
    {
        public FormSmsDetailFinal(SmsContact sc) : base(sc)
        {
        }

        protected override void ReplySMS()
        {
            ItemIndex index = m_tree.GetSelectedIndex();
            if(index.IsNull() || index.IsGroup())
                return;

            SmsTreeNode node = (SmsTreeNode)m_tree.GetSelectedItem();

            // The reply goes to the phone number and name of the contact the form was built with
            // (m_sc), whichever message is selected.
            ChatManager.SendMessageByLocalSms(this.m_sc.PhoneNumber, this.m_sc.Name);
        }
        
        protected override void Forward()
        {
            ItemIndex index = m_tree.GetSelectedIndex();
            if(index.IsNull() || index.IsGroup())
                return;

            SmsTreeNode node = (SmsTreeNode)m_tree.GetSelectedItem();

            string phoneName = string.Empty;
            string  phoneNumber = string.Empty;

            //forward pop form.
            Imps.Client.Mobile.ControlsEx.FormSmsForwardPopup fs = new FormSmsForwardPopup();
            // The dialog result chooses the path: Cancel stops, Yes opens the address list, and
            // any other result uses the typed number. PhoneNumber is read before Dispose so the
            // value is taken while the popup still exists.
            System.Windows.Forms.DialogResult dr = fs.ShowDialog();
            string strPhoneNumber = fs.PhoneNumber;
			fs.Dispose();

            //cancel:
            if(dr == System.Windows.Forms.DialogResult.Cancel)
            {
                return ;
            }

            //addressbook:
            if(dr == System.Windows.Forms.DialogResult.Yes)
            {
                Imps.Client.Mobile.Sp.AddressList.frmSelectAddressList fsab = new Imps.Client.Mobile.Sp.AddressList.frmSelectAddressList();
                // If the address list is closed with anything but OK, no message is sent.
                if(System.Windows.Forms.DialogResult.OK != fsab.ShowDialog())
                {
					fsab.Dispose();
                    return;
                }

                phoneName = fsab.phoneName;
                phoneNumber = fsab.phoneNumber;
                fsab.Dispose();
            }

            //isphoneNumber:
            else
            {
                // On this branch phoneName stays empty, so only the number identifies the
                // recipient.
                phoneNumber = strPhoneNumber;
            }

            //SMS SEND
            ChatManager.SendMessageByLocalSms(phoneNumber, phoneName, node.m_info.Subject);
        }
    }
}
