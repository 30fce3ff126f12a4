using LMSShared.Classes;

namespace LMSShared.Model
{
    // Codes the mobile screens compare with the server's answers. Where Enums or ReturnCode
    // already holds a code, the member takes that value, so app and server agree on one number.

    public enum LMSMobileMessages
    {
        MessageOK = ReturnCode.OK,
        DOCKET_ALREADY_EXISTS = ReturnCode.DELIVERYDOCKET_DUPLICATE,
        DOCKET_ALREADY_CONFIRMED = ReturnCode.DELIVERYDOCKET_ALREADY_DISPATCHED
    }

    public enum ErrorCode
    {
        SUCCESS = ReturnCode.OK,
        CONTAINERARRIVED = ReturnCode.CONTAINER_NUMBER_DUPLICATE
    }

    public enum TransportMode
    {
        Road = Enums.DOCKET_TRANSPORTMODE.Road
    }

    /// <summary>
    /// Docket statuses; Picked and OnHold follow Dispatched, the last of Enums.DOCKET_STATUS.
    /// </summary>
    public enum DocketStatus
    {
        Ready = Enums.DOCKET_STATUS.Ready,
        Processing = Enums.DOCKET_STATUS.Processing,
        Complete = Enums.DOCKET_STATUS.Complete,
        Dispatched = Enums.DOCKET_STATUS.Dispatched,
        Picked,
        OnHold
    }

    public enum DocketStatusEnum
    {
        OnYardAtLoc = Enums.DOCKET_STATUS.Arrived
    }

    /// <summary>
    /// MERCH_CONFIRM is a docket status; the others are log statuses that follow
    /// Enums.LOG_STATUS.Rejected.
    /// </summary>
    public enum STATUSENUM
    {
        MERCH_CONFIRM = Enums.DOCKET_STATUS.Complete,
        REJECT_RECVD = Enums.LOG_STATUS.Rejected,
        BIN_ALLOCATED,
        CHECKED_INTO_PROCESS,
        SET_ASIDE_RECVD
    }

    public enum ClassUOM
    {
        Centemeter = Enums.LOGSPEC_UOM.JAS
    }

    public enum TaskTypes
    {
        Pull_Out_Back_Tally = Enums.TASK_TYPE.BackTally
    }

    /// <summary>
    /// TaskModel.ChangeTypeID: 8 starts a task (sent as a number by the back-tally screens).
    /// </summary>
    public enum TaskChangeType
    {
        CloseTask = 9,
        Update_After_Scanning
    }

    public enum ContainerStatus
    {
        LOCKED = Enums.CONTAINER_STATUS.Sealed
    }

    public enum CompanyType
    {
        RailCarrier = Enums.COMPANY_TYPE.Rail_Operator
    }

    public static class CompanyTypeExtensions
    {
        public static int ToValue(this CompanyType type)
        {
            return (int)type;
        }
    }
}
