/*
 * Gender codes with alias names for male and female. IOManager.LoadDefaultPortrait treats every
 * value other than Male and Female, including Unlimited, as unknown.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 性别。
    /// </summary>
    public enum GenderType
    {
        /// <summary>未知</summary>
        unknown = 0,
        /// <summary>男</summary>
        Male = 1,
        BOY = Male,
        Boy = Male,
        GenderMale = Male,
        male = Male,
        /// <summary>女</summary>
        Female = 2,
        GIRL = Female,
        Girl = Female,
        GenderFemale = Female,
        /// <summary>搜索时：不限</summary>
        Unlimited = 3
    }
}
