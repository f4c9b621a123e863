/*
 * Actions that an activity can be recorded against an object.
 */
namespace SelleLio.Infrastructure.Enums
{
    public enum DrataLorObjectAction
    {
        /// <summary>
        /// No explicit values are set, so View is 0 and each later member counts up by one.
        /// </summary>
        View,
        Edit,
        Delete,
        New,
        Print,
        LoggedIn,
        LoggedOut,
        MarkAsReview,
        ViewDetails,
        Open,
        Cancel,
        CancelMedication,
        Send,
        Fax,
        UpdatedAddendum,
        Email,
        ToggleProtection,
        Deactivate,
        Close,
        UpdateEmail,
        UpdateMobilePhone,
        Merge
    }
}
