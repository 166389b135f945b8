/*
 * Routes permission query results to the open authorization form. The operation flag stored for
 * the call ID decides which form gets the first auth entry. A non-2xx status shows an error
 * description instead.
 */
using System;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor
{
    public class PermissionChangedHandler
    {
        public PermissionChangedHandler()
        { }

        /// <summary>
        /// Only a null e is rejected up front.
        /// </summary>
        public void UpdatePermissionChangedUI(object sender, EventArgs e)
        {
            if (e == null)
            {
                return;
            }
            PermissionChangeEventArgs mea = e as PermissionChangeEventArgs;
            // The flag is taken and removed before the status check, so a failed call also clears
            // it.
            string operatorFlag = NetCallBackCommon.GetOperatorFlagBySessionId(mea.MyIMPermissionEventArgs.CallID.ToString());
            // A status in the range 200 to 299 is success. For example, 200 dispatches by flag,
            // while 403 shows its description.
            if (mea.MyIMPermissionEventArgs.status >= 200 && mea.MyIMPermissionEventArgs.status < 300)
            {
                // An unknown flag, or the "" returned when no flag was stored, takes no action.
                switch (operatorFlag)
                {
                    case "GetSingleContactPermission":
                        PersonalAuthorization(mea.MyIMPermissionEventArgs);
                        break;
                    case "GetGlobalAuthorization":
                        GlobalAuthorization(mea.MyIMPermissionEventArgs);
                        break;
                    default: break;
                }
            }
            else
                NetCallBackCommon.ShowErrorMessage(EventDescription.GetDescription(mea.MyIMPermissionEventArgs.status));

        }

        private void GlobalAuthorization(IMCore.IMPermissionEventArgs p_p_imPermissionEventArgs)
        {
            frmGlobalAuthorization frm = ShowFormManager.CheckUpShowedForm(frmGlobalAuthorization.GetKeyToString()) as frmGlobalAuthorization;
            // A result for a form that is no longer shown is dropped, and only authInfo[0] is
            // used.
            if (frm != null)
                frm.Assign(p_p_imPermissionEventArgs.authInfo[0]);
        }

        private void PersonalAuthorization(IMCore.IMPermissionEventArgs p_imPermissionEventArgs)
        {
            PersonalAuthorizationFrm pafrm = ShowFormManager.CheckUpShowedForm(PersonalAuthorizationFrm.GetKeyToString()) as PersonalAuthorizationFrm;
            // Same rules as the global case: a form that is not shown drops the result, and only
            // the first entry is passed on.
            if (pafrm != null)
                pafrm.AsnycUpdate(p_imPermissionEventArgs.authInfo[0]);
        }

    }
}
