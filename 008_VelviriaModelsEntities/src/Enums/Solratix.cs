namespace Velviria.Models.Enums.Solratix
{
    public enum AkCategories
    {
        Tashkhisi,
        Visit,
        Emergency,
        Internal,
        Others,
        SkinHair,
        Medical,
        Examination,
        Consult,
        Health,
        PostUp,
        Co,
        Surgery,
        SkinComing,
        SkinFollowup,
        Skin,
        LaserSkin,
        Main,
        Clinic,
        Laser,
        SkinSection,
        Dr
    }

    public enum AkLogTypes
    {

    }

    public enum AkNationalities
    {
        Iran,
        Iranian,
        NonIranian,
        NotIranian
    }

    public enum AkOperations
    {

    }

    [Flags]
    public enum AkPermissions : long
    {
        TURN_LIST = 1L << 0,
        SURGERY_LIST = 1L << 1,
        POSTUP_LIST = 1L << 2,
        SKINTURN_LIST = 1L << 3,
        POSTUP_CHECK_LIST = 1L << 4,
        ADD_POSTUP = 1L << 5,
        ADD_SKINTURN = 1L << 6,
        PATIENT_PROFILE = 1L << 7,
        SEND_COUNTER = 1L << 8,
        SURGERY_CHECK_LIST = 1L << 9,
        SURGERY_CONFIRM = 1L << 10,
        SURGERY_RECEIVE = 1L << 11,
        SURGERY_PRESURGERY = 1L << 12,
        SURGERY_SENDCOUNTER = 1L << 13,
        ADD_SURGERY = 1L << 14,
        SURGERY_PROFILE = 1L << 15,
        TurnAdd = 1L << 16,
        InternalTurnAdd = 1L << 17,
        EmergencyTurnAdd = 1L << 18,
        OtherWorksRecordAdd = 1L << 19,
        Visit = 1L << 20,
        AkTReceivePermission = 1L << 21,
        AkSkinTurnPermission = 1L << 22,
        AkSkinTurnChangeStatusPermission = 1L << 23,
        AkSkinFollowupPermission = 1L << 24,
        AkSkinFollowupChangeStatusPermission = 1L << 25,
        AkSkinPermission = 1L << 26,
        AkSkinChangeStatusPermission = 1L << 27,
        AkLaserPermission = 1L << 28,
        FollowSkinTurns = 1L << 29,
        ArrangingClinicTurn = 1L << 30,
        FollowSurgeryTurn = 1L << 31,
        LaserTurnRegistration = 1L << 32,
        EditCheckList = 1L << 33,
        EditReceives = 1L << 34,
        BoardOfDirectors = 1L << 35
    }

    [Flags]
    public enum AkPostUpDrugs
    {

    }

    [Flags]
    public enum AkPostUpRiskDescs
    {

    }

    [Flags]
    public enum AkPostupActions
    {

    }

    public enum AkPostupCheckListSatisfications
    {
        Good,
        Average,
        Poor
    }

    public enum AkPostupCheckListTypes
    {
        Phone,
        InPerson
    }

    [Flags]
    public enum AkPostupSpecials
    {

    }

    public enum AkReportStatuses
    {
        None = 0,
        Accepted,
        Rejected,
        Pending,
        Approved,
        Sent,
        Disapproved,
        WaitingForManager
    }

    public enum AkRoles
    {
        Unknown = 0
    }

    [Flags]
    public enum AkSurgeryResults
    {

    }

    public enum AkTurnModes
    {
        Definded,
        Normal,
        Counter,
        Free,
        NotSend,
        Unsent,
        Waiting
    }

    public enum AkTurnStatuses
    {
        None = 0,
        NoAnswer,
        Confirmed,
        Done,
        Paid,
        Canceled,
        Called,
        Returned,
        InService,
        Removed,
        Reserved,
        ReserveCanceled,
        Expired,
        Default = None,
        Waiting = None,
        WaitForConfirm = None,
        InWaiting = None,
        NoResponce = NoAnswer,
        Present = Done,
        Approved = Paid,
        Cancel = Canceled
    }

    public enum AkTurnTypes
    {
        Header,
        Normal,
        Emergency,
        Internal,
        LaserDermatology,
        Treatment,
        PostUp,
        SkinMask,
        Surgery,
        Visit,
        Coming,
        FollowUp,
        Skin,
        Clinic,
        Surgicial,
        Restorative
    }

    public enum AkUnits
    {
        Reception,
        Clinic,
        Surgery,
        Skin
    }

    public enum CheckoutTypes
    {
        Cash = 0,
        Pos,
        CardToCard,
        Wallet,
        Outside,
        Cheque,
        Anesthetist,
        SpecificDoctor,
        Assistant,
        DoctorCommission,
        Realy,
        Cost,
        CashBox = Cash,
        Credit = Pos,
        CardTransfer = CardToCard,
        PhoneCash = Wallet
    }

    public enum HolidayTypes
    {
        PublicHoliday,
        Group,
        DoctorVacation,
        Nationally,
        Manual,
        DoctorLeave,
        Public,
        Org,
        Doctor,
        Clinic,
        Friday,
        Calendar,
        ClinicHoliday,
        DoctorAbsence
    }

    public enum PreSurgeryTaskStatuses
    {
        Unknown = 0,
        Done,
        UnDone,
        Paid,
        NotPaid,
        Confirmed
    }

    public enum PreSurgeryTaskTypes
    {
        Azmayesh,
        Photogaraphy,
        Photography,
        Pledge,
        Payment,
        Laboratory,
        FinalPayment
    }

    public enum SurgeryReceiveTypes
    {
        Instant,
        FromPatientAccount,
        ToPatientAccount,
        Cash,
        CardToCard,
        PartnerDiscount,
        Prepayment,
        Pledge,
        Cast,
        Return,
        Deposit,
        BinaePishPardakht,
        Discount
    }

    public enum SurgeryServiceStatus
    {
        None = 0,
        NotDone,
        Pending,
        Done,
        New,
        NotDoneYet,
        Waiting,
        Failed
    }

    public enum SurgeryStatuses
    {
        Confirm,
        Done,
        Waiting,
        Ready,
        FinalPatient,
        Plan,
        Closed
    }

}
