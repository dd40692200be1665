/*
 * Names the exit codes of the hotfix program; each value is explicit and must stay equal to the
 * number that program returns.
 */
namespace Midalin.MW.Install.Business.Hotfix
{
    /// <summary>
    /// the exit codes of the Onsite Manager hotfix program
    /// </summary>
    public enum EOMHotfixExitCode
    {
        OMHotfixExitCode_Success = 0,
        OMHotfixExitCode_TargetVersionIsNotCorrect = 100,
        /// <summary>
        /// Within a hundred, a last digit of 0 marks a failed stop and 1 a failed start.
        /// </summary>
        OMHotfixExitCode_FailedToStopExpert = 200,
        OMHotfixExitCode_FailedToStartExpert = 201,
        OMHotfixExitCode_FailedToStopOMNetwork = 300,
        OMHotfixExitCode_FailedToStartOMNetwork = 301,
        OMHotfixExitCode_FailedToCopyDll = 500,
        OMHotfixExitCode_FailedToUpdatedDatabase = 600,
        OMHotfixExitCode_FailedToUpdatedConfigFile = 900,
        OMHotfixExitCode_UnexpectedError = 999
    }
}
