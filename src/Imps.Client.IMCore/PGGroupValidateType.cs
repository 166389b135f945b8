/*
 * Lists how a group admits new members. ToPGGroup maps "free", "approve" and "forbidden" here, and
 * any other text, or a missing field, to DefaultType.
 */
namespace Imps.Client.IMCore
{
    /// <summary>
    /// 加入飞信群的验证方式（同一行的名字是同一个值）。
    /// </summary>
    public enum PGGroupValidateType
    {
        /// <summary>未知。</summary>
        DefaultType = 0,

        /// <summary>任何人可加入。</summary>
        Fetion_Group_ValidateType_Validate = 1,
        HaveNoValidateToNeed = Fetion_Group_ValidateType_Validate,
        Free = Fetion_Group_ValidateType_Validate,

        /// <summary>不允许加入。</summary>
        Fetion_Group_ValidateType_Forbidden = 2,

        /// <summary>需要审批。</summary>
        Fetion_Group_ValidateType_ApproveNeed = 3
    }
}
