/*
 * Handles HTTP replies for general info requests, such as service terms and fee text, by pushing
 * the returned text into whichever related forms are shown. UpdateGeneralInfoUI ignores replies
 * while the login form is shown and dispatches a 200 status by request type. Any other status goes
 * to FeeTip with a failure flag. A service-terms reply fills the fee confirmation form's agreement
 * text, then issues a follow-up GetFeeInfo request for the same service.
 */
using System;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor
{
    /// <summary>
    /// 用于处理服务条款和费用说明的Http回应
    /// </summary>
    public class HttpGeneralInfoHandler
    {
        /// <summary>
        /// Holds no state; each reply is handled through static form and HTTP managers.
        /// </summary>
        public HttpGeneralInfoHandler()
        { }

        public void UpdateGeneralInfoUI(object sender, EventArgs e)
        {
            GeneralEventArgsEx myGeneralEventArgEx = e as GeneralEventArgsEx;
            if (null == myGeneralEventArgEx) return;
            
            // While the login form is shown, every general info reply is dropped.
            NewLoginfrm myNewLoginfrm = ShowFormManager.CheckUpShowedForm(NewLoginfrm.GetKeyToString()) as NewLoginfrm;
            if (null != myNewLoginfrm)
                return;

            // Only exactly 200 counts as success; any other status, including other 2xx codes,
            // goes to the failure path.
            if ((int)myGeneralEventArgEx.MyGeneralInfoArgs.Status == 200)
            {
                // The three type checks are separate ifs; a type matching none of them does
                // nothing.
                if (myGeneralEventArgEx.MyGeneralInfoArgs.Type == GeneralGetInfoType.GetSvcClause)
                    ServiceAgreeIntroduce(myGeneralEventArgEx.MyGeneralInfoArgs);
                if (myGeneralEventArgEx.MyGeneralInfoArgs.Type == GeneralGetInfoType.GetFeeInfo)
                    ServiceFeeIntroduce(myGeneralEventArgEx.MyGeneralInfoArgs);
                if (myGeneralEventArgEx.MyGeneralInfoArgs.Type == GeneralGetInfoType.GeneralFeeText)
                {
                    // Fee text reaches the help list form only if that form is shown.
                    Help.HelpListForm myHelpListForm = ShowFormManager.CheckUpShowedForm(Help.HelpListForm.GetKeyToString()) as Help.HelpListForm;
                    if (myHelpListForm != null)
                        myHelpListForm.AsyncHelpListFeeText(myGeneralEventArgEx.MyGeneralInfoArgs.values);
                }
            }
            else
            {
                GetGeneralInfoFailed(myGeneralEventArgEx.MyGeneralInfoArgs);
            }
        }

        /// <summary>
        /// 获取GeneralInfo失败
        /// </summary>
        /// <param name="p_GeneralInfoArgs"></param>
        private void GetGeneralInfoFailed(GeneralInfoArgs p_GeneralInfoArgs)
        {
            // Failure reuses the fee tip path with the success flag false, so the same forms
            // receive the reply's values.
            FeeTip(p_GeneralInfoArgs, false);
        }

        /// <summary>
        /// 显示费用说明
        /// </summary>
        /// <param name="p_GeneralInfoArgs"></param>
        private void ServiceFeeIntroduce(GeneralInfoArgs p_GeneralInfoArgs)
        {
            FeeTip(p_GeneralInfoArgs, true);
        }

        /// <summary>
        /// 提示费用信息
        /// </summary>
        /// <param name="p_GeneralInfoArgs"></param>
        /// <param name="isGetFeeInfoSuccess"></param>
        private void FeeTip(GeneralInfoArgs p_GeneralInfoArgs, bool isGetFeeInfoSuccess)
        {
            ConfirmFeeInfoFrm newConfirmFeeInfoFrm = ShowFormManager.CheckUpShowedForm(ConfirmFeeInfoFrm.GetKeyToString()) as ConfirmFeeInfoFrm;
            // Each form is updated only if it is shown and the reply carries values; the help form
            // gets no success flag.
            if (newConfirmFeeInfoFrm != null && p_GeneralInfoArgs.values != null)
                newConfirmFeeInfoFrm.AsyncUpdateServiceFeeStatement(p_GeneralInfoArgs.values, isGetFeeInfoSuccess);

            HelpFeeInfoFrm newHelpFeeInfoFrm = ShowFormManager.CheckUpShowedForm(HelpFeeInfoFrm.GetKeyToString()) as HelpFeeInfoFrm;
            if (newHelpFeeInfoFrm != null && p_GeneralInfoArgs.values != null)
                newHelpFeeInfoFrm.AysncUpdateFeeInfo(p_GeneralInfoArgs.values);
        }

        /// <summary>
        /// 显示服务条款
        /// </summary>
        /// <param name="p_GeneralInfoArgs"></param>
        private void ServiceAgreeIntroduce(GeneralInfoArgs p_GeneralInfoArgs)
        {
            ConfirmFeeInfoFrm newConfirmFeeInfoFrm = ShowFormManager.CheckUpShowedForm(ConfirmFeeInfoFrm.GetKeyToString()) as ConfirmFeeInfoFrm;
            if (newConfirmFeeInfoFrm != null)
            {
                // Missing or whitespace-only terms fall back to a fixed title: BuddyMatching gets
                // its own, every other service type gets the address book one.
                if (p_GeneralInfoArgs.values != null && p_GeneralInfoArgs.values.Trim().Length > 0)
                    newConfirmFeeInfoFrm.MyServiceAgreeMsg = p_GeneralInfoArgs.values;
                else
                {
                    if (p_GeneralInfoArgs.Svc_type == svc_code_value.BuddyMatching)
                        newConfirmFeeInfoFrm.MyServiceAgreeMsg = "移动速配交友服务信息介绍";
                    else
                        newConfirmFeeInfoFrm.MyServiceAgreeMsg = "同步通讯录服务信息介绍";
                }
            }

            // The fee info request is sent even when the confirmation form is not shown;
            // BuddyMatching asks for its own fee info, any other service type asks for
            // AddressBook's.
            if (p_GeneralInfoArgs.Svc_type == svc_code_value.BuddyMatching)
                GetBuddyMatchingServiceFeeStatement();
            else
                GetAddressBookServiceFeeStatement();
        }

        /// <summary>
        /// 获取BuddyMatching的服务条款
        /// </summary>
        private void GetBuddyMatchingServiceFeeStatement()
        {
            Common.GetHttpManagerInstance().GeneralGetInfo(GeneralGetInfoType.GetFeeInfo, svc_code_value.BuddyMatching, Size_value_type.Default);
        }

        /// <summary>
        /// 获取AddressBook的服务条款
        /// </summary>
        private void GetAddressBookServiceFeeStatement()
        {
            Common.GetHttpManagerInstance().GeneralGetInfo(GeneralGetInfoType.GetFeeInfo, svc_code_value.AddressBook, Size_value_type.Default);
        }
    }
}
