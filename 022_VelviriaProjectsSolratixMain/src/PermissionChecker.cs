/*
 * Keeps the signed-in user's permission flags in static state and answers whether a view type or a
 * single flag is allowed. SetPermissions has to run first; the module calls it after loading the
 * personnel record. Until then the field holds the zero value, so a non-super-admin fails checks
 * for any non-zero flag, while views missing from the switch still pass.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Projects.Solratix.Main
{
    public static class PermissionChecker
    {
        static AkPermissions permissions;
        public static void SetPermissions(AkPersonels person)
        {
            // A null person or a null Permissions value resets the field to the zero value, which
            // also clears any flags from an earlier call.
            permissions = person?.Permissions ?? default;
        }

        public static bool HasPermission(System.Type view)
        {
            // Super admins bypass the stored flags entirely, even before SetPermissions has run.
            if (ConstValues.User.IsSuperAdmin)
                return true;
            // Matches on the short type name only, so the namespace is ignored and each case
            // string must equal the class name exactly.
            switch (view.Name)
            {
                case "TurnListView":
                    return permissions.HasFlag(AkPermissions.TURN_LIST);
                case "SurgeryListView":
                    return permissions.HasFlag(AkPermissions.SURGERY_LIST);
                case "PostUpListView":
                    return permissions.HasFlag(AkPermissions.POSTUP_LIST);
                case "SkinTurnListView":
                    return permissions.HasFlag(AkPermissions.SKINTURN_LIST);
                case "PostUpCheckListDView":
                    return permissions.HasFlag(AkPermissions.POSTUP_CHECK_LIST);
                case "AddPostUpDView":
                    return permissions.HasFlag(AkPermissions.ADD_POSTUP);
                case "AddSkinTurnDView":
                    return permissions.HasFlag(AkPermissions.ADD_SKINTURN);
                case "PatientProfileDView":
                    return permissions.HasFlag(AkPermissions.PATIENT_PROFILE);
                case "SendCounterDView":
                    return permissions.HasFlag(AkPermissions.SEND_COUNTER);
                case "SurgeryCheckListDView":
                    return permissions.HasFlag(AkPermissions.SURGERY_CHECK_LIST);
                case "SurgeryConfirmDView":
                    return permissions.HasFlag(AkPermissions.SURGERY_CONFIRM);
                case "SurgeryReceiveDView":
                    return permissions.HasFlag(AkPermissions.SURGERY_RECEIVE);
                case "PreSurgeryDView":
                    return permissions.HasFlag(AkPermissions.SURGERY_PRESURGERY);
                case "SendSurgeryCounterDView":
                    return permissions.HasFlag(AkPermissions.SURGERY_SENDCOUNTER);
                case "AddSurgeryDView":
                    return permissions.HasFlag(AkPermissions.ADD_SURGERY);
                case "SurgeryProfileDView":
                    return permissions.HasFlag(AkPermissions.SURGERY_PROFILE);
                // Several screens share one flag: the personnel counter list and its edit dialog
                // reuse SEND_COUNTER, and both surgery counter screens reuse SURGERY_SENDCOUNTER.
                case "PersonelCounterListView":
                    return permissions.HasFlag(AkPermissions.SEND_COUNTER);
                case "PersonelEditCounterDView":
                    return permissions.HasFlag(AkPermissions.SEND_COUNTER);
                case "SurgeryCounterDView":
                    return permissions.HasFlag(AkPermissions.SURGERY_SENDCOUNTER);
                case "SurgeryCounterListView":
                    return permissions.HasFlag(AkPermissions.SURGERY_SENDCOUNTER);
                // Any view not named above, such as ClinicListView or DoctorListView, is allowed
                // for everyone.
                default:
                    return true;
            }
        }
        /// <summary>
        /// Applies the same super-admin bypass, then Enum.HasFlag, which requires every bit of
        /// permission to be set; a combined value like A | B passes only if both A and B are held.
        /// </summary>
        public static bool HasPermission(AkPermissions permission)
        {
            if (ConstValues.User.IsSuperAdmin)
                return true;
            return permissions.HasFlag(permission);
        }
    }
}
