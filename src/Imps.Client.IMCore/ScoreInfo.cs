/*
 * Holds the user's own score and level as two public integers, with no range checks.
 */
namespace Imps.Client.IMCore
{
    /// <summary>
    /// 自己的积分与等级。
    /// </summary>
    public class ScoreInfo
    {
        public int score_level;
        public int score_value;
    }
}
