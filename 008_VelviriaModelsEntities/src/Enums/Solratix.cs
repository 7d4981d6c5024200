namespace Velviria.Models.Enums.Solratix
{
    public enum AkCategories
    {
        Visit = 0,
        Skin,
        Surgery,
        PostUp,
        Laser,
        Medical,
        Emergency,
        Internal,
        Others,
        SkinComing,
        SkinFollowup,
        LaserSkin,
        Main,
        Clinic,
        Tashkhisi = Visit,
        Examination = Visit,
        SkinHair = Skin,
        Health = Skin,
        SkinSection = Skin,
        Co = Surgery,
        Dr = Surgery,
        Consult = PostUp
    }

    public enum AkLogTypes
    {

    }

    public enum AkNationalities
    {
        Iranian = 0,
        NonIranian,
        Iran = Iranian,
        NotIranian = NonIranian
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
        Approved,
        Rejected,
        Pending = None,
        Sent = None,
        WaitingForManager = None,
        Accepted = Approved,
        Disapproved = Rejected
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
        Definded = 0,
        Waiting,
        NotSend = Definded,
        Unsent = Definded,
        Free = Definded,
        Normal = Definded,
        Counter = Waiting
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
        Header = 0,
        Skin,
        PostUp,
        Emergency,
        Internal,
        Coming = 6,
        FollowUp,
        Restorative,
        Treatment = Header,
        Visit = Header,
        Normal = Header,
        Clinic = Header,
        SkinMask = Skin,
        LaserDermatology = Skin,
        Surgery = PostUp,
        Surgicial = PostUp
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
        Friday = 0,
        Calendar,
        Clinic,
        Doctor,
        PublicHoliday = Calendar,
        Nationally = Calendar,
        Public = Calendar,
        Group = Clinic,
        Manual = Clinic,
        Org = Clinic,
        ClinicHoliday = Clinic,
        DoctorVacation = Doctor,
        DoctorLeave = Doctor,
        DoctorAbsence = Doctor
    }

    public enum PreSurgeryTaskStatuses
    {
        UnDone = 0,
        Done = 1,
        Unknown = UnDone,
        NotPaid = UnDone,
        Paid = Done,
        Confirmed = Done
    }

    public enum PreSurgeryTaskTypes
    {
        Photography = 0,
        Laboratory = 1,
        Pledge,
        FinalPayment,
        Photogaraphy = Photography,
        Azmayesh = Laboratory,
        Payment = Pledge
    }

    public enum SurgeryReceiveTypes
    {
        Instant,
        FromPatientAccount,
        Return,
        Cash,
        CardToCard,
        PartnerDiscount,
        Prepayment,
        Pledge,
        Deposit,
        ToPatientAccount = Return,
        BinaePishPardakht = Return,
        Discount = Return,
        Cast = Deposit
    }

    public enum SurgeryServiceStatus
    {
        None = 0,
        Done,
        Failed,
        NotDone = None,
        Pending = None,
        New = None,
        NotDoneYet = None,
        Waiting = None
    }

    public enum SurgeryStatuses
    {
        Waiting = 0,
        Done = 1,
        Ready = 3,
        Confirm = Ready,
        Plan = Ready,
        FinalPatient = Done,
        Closed = Done
    }

}
