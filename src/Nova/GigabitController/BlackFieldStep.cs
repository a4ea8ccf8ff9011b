/*
 * Numbered steps that select which black-field parameter SetBlackFieldParameter writes.
 */
namespace Nova.GigabitController
{
    #region Common
    /// <summary>
    /// 更改发送卡黑场调节参数，分步处理
    /// </summary>
    public enum BlackFieldStep
    {
        StepOne = 0,
        StepTwo,
        StepThree,
        StepFour,
        StepFive
    }
    #endregion
}
